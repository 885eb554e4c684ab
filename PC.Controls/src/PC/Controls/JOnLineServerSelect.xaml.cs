/*
 * Lets the user tick online servers in a list, using each TreeItemExt's IsExpanded flag as its
 * tick state. Both constructors run the same setup and keep existItems as the servers already
 * chosen. On first load it lists the online servers from MainCloudViewModel, pre-ticks those whose
 * newMachineId appears in existItems, and sets the select-all box to true, false or indeterminate.
 * chkAll_Click and chkItem_Click keep the select-all box, the item ticks and the count text in
 * step; OK closes with true, Cancel with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using PC.Common;

namespace PC.Controls
{
    public partial class JOnLineServerSelect : UserControl
    {
        private List<PC.Common.MachineInfo> existItems { get; set; }

        public ObservableCollection<TreeItemExt> ItemSource { get; private set; }

        private bool isInit = false;

        private string DefaultDesc = "请勾选您需要操作的服务器(仅显示在线服务器).";

        public JOnLineServerSelect()
        {
            JOnLineServerSelectEx(null);
        }

        public JOnLineServerSelect(List<MachineInfo> param)
        {
            JOnLineServerSelectEx(param);
        }

        private void JOnLineServerSelectEx(List<MachineInfo> param)
        {
            InitializeComponent();
            if (param == null)
            {
                param = new List<MachineInfo>();
            }
            // A null list becomes empty first, so the lookups in Loaded never run on null; the
            // stored list is the JsonCopy result, not the passed list.
            this.existItems = JsonHelper.JsonCopy<List<MachineInfo>>(param);
            this.ItemSource = new ObservableCollection<TreeItemExt>();

            this.Loaded += new RoutedEventHandler(this.JOnLineServerSelect_Loaded);
        }

        private void JOnLineServerSelect_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is filled and handlers are attached only once, so a second load neither
            // duplicates servers nor double-attaches clicks.
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;

            this.txtDesc.Text = this.DefaultDesc;
            this.chkAll.Click += new RoutedEventHandler(this.chkAll_Click);
            this.btnOK.Click += (A, U) =>
            {
                JElementHelper.Close(this, true);
            };
            this.btnCancel.Click += (A, U) =>
            {
                JElementHelper.Close(this, null);
            };

            // Only servers currently online are listed, so an entry in existItems for an offline
            // server does not appear at all.
            List<PC.Common.MachineInfo> tmp_onLineServerList = MainCloudViewModel.CreateInstance().getAllServers().Where(A => A.onlineStatus == (int)eOnLineStatus.Online).ToList();
            tmp_onLineServerList.ForEach((A) =>
                {
                    TreeItemExt tmp_TreeItemExt = new TreeItemExt() { DisplayName = A.name, Key = A.newMachineId, IsExpanded = false, Tag = A };
                    // An item is ticked when existItems has an entry with the same newMachineId.
                    tmp_TreeItemExt.IsExpanded = !(this.existItems.FirstOrDefault(U => U.newMachineId == A.newMachineId) == null);
                    this.ItemSource.Add(tmp_TreeItemExt);
                });

            this.lstServer.ItemsSource = this.ItemSource;

            //检测是否全选
            if (this.ItemSource.Where(A => A.IsExpanded).Count() == 0)
            {
                // Reached when nothing is ticked, including when no server is online. For example,
                // 3 items with none ticked gives false, all 3 gives true, and 1 of 3 gives null
                // (indeterminate).
                this.chkAll.IsChecked = false;
            }
            else if (this.ItemSource.Where(A => A.IsExpanded).Count() == this.ItemSource.Count)
            {
                this.chkAll.IsChecked = true;
            }
            else
            {
                this.chkAll.IsChecked = null;
            }
        }

        private void chkAll_Click(object sender, RoutedEventArgs e)
        {
            // If the box ends the click indeterminate, the item ticks and the text are left as
            // they are.
            if (!this.chkAll.IsChecked.HasValue)
            {
                return;
            }
            foreach (var tmp_item in this.ItemSource)
            {
                tmp_item.IsExpanded = this.chkAll.IsChecked.Value;
            }
            if (!this.chkAll.IsChecked.Value)
            {
                this.txtDesc.Text = this.DefaultDesc;
            }
            else
            {
                // When every item is ticked, the count shown is the total number of items.
                this.txtDesc.Text = string.Format("当前选中{0}台服务器.", this.ItemSource.Count);
            }
        }

        private void chkItem_Click(object sender, RoutedEventArgs e)
        {
            // Recomputes the select-all state from the ticks. With 5 items: all 5 ticked gives
            // true, none gives false, and 2 gives null with the text reporting 2. An empty list
            // matches the first branch, so the box becomes checked with a count of 0.
            if (this.ItemSource.Where(A => A.IsExpanded).Count() == this.ItemSource.Count)
            {
                this.txtDesc.Text = string.Format("当前选中{0}台服务器.", this.ItemSource.Count);
                this.chkAll.IsChecked = true;
            }
            else if (this.ItemSource.Where(A => !A.IsExpanded).Count() == this.ItemSource.Count)
            {
                this.txtDesc.Text = this.DefaultDesc;
                this.chkAll.IsChecked = false;
            }
            else
            {
                this.chkAll.IsChecked = null;
                this.txtDesc.Text = string.Format("当前选中{0}台服务器.", this.ItemSource.Where(A => A.IsExpanded).Count());
            }
        }

    }
}
