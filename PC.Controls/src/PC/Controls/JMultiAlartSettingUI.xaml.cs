/*
 * Shows a two-level, checkable list of alert notification types for one or more machines, and
 * closes with true on Save or false on Close. On first load it wires the buttons and chooses the
 * list. Several machines, or a single machine with no view model, get the default items. Otherwise
 * the items are fetched asynchronously behind a mask, with a fallback to the defaults on an error
 * code, missing data or an empty list. Parent and child checkbox clicks keep the three-state
 * IsChecked values consistent in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 告警设置界面. ( 多选服务器告警设置 )
    /// </summary>
    public partial class JMultiAlartSettingUI : UserControl
    {
        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree, so this flag
        /// keeps the handlers below from being subscribed twice.
        /// </summary>
        private Boolean isInit;

        private Window baseWin;

        /// <summary>
        /// Must hold at least one id: the single-machine path reads MachineIds[0] without a count
        /// check.
        /// </summary>
        private List<String> MachineIds { get; set; }

        /// <summary>
        /// The list currently bound to lstNotifyType, and the only place the user's choices remain
        /// after the control closes.
        /// </summary>
        public List<AlertNotifyVO> ItemsSource { get; private set; }

        public JMultiAlartSettingUI(List<String> param_machineIds)
        {
            InitializeComponent();

            this.MachineIds = param_machineIds;

            this.Loaded += new RoutedEventHandler(JMultiAlartSettingUI_Loaded);
        }

        private void JMultiAlartSettingUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            isInit = true;

            this.baseWin = Resource.GetWindow(this);

            this.btnSave.Click += this.btnSave_Click;
            this.btnClose.Click += (@do, @as) =>
            {
                JElementHelper.Close(this, false);
            };

            // Settings for several machines cannot come from one server's menu, so the built-in
            // default items are used.
            if (this.MachineIds.Count > 1)
            {
                setNormalItems();
                return;
            }

            var tmp_notify_vm = ServerNotifyViewModel.CreateInstance(this.MachineIds[0]);
            if (tmp_notify_vm == null)
            {
                setNormalItems();
                return;
            }

            //从监控服务端获取菜单数据
            jMask1.ShowMask = true;
            // The mask stays up until the callback runs, and every branch of the callback hides it
            // before choosing the items.
            tmp_notify_vm.getNotifyMeunItemsAsync((tmp_call_back) =>
            {
                // The callback may arrive off the UI thread, so all work on the mask and the list
                // is marshalled through the dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    jMask1.ShowMask = false;

                    // Only errorcode "0" with non-null data counts as success; anything else falls
                    // back to the default menu.
                    if (tmp_call_back.errorcode != "0" || tmp_call_back.data == null)
                    {
                        setNormalItems();
                        return;
                    }

                    var tmp_data_list = JsonHelper.FromJsonString<List<AlertNotifyVO>>(tmp_call_back.data.ToString());
                    if (tmp_data_list == null || tmp_data_list.Count == 0)
                    {
                        setNormalItems();
                        return;
                    }
                    this.ItemsSource = tmp_data_list;
                    // Clearing the source first makes the list drop its old containers and rebind
                    // fully to the new items.
                    this.lstNotifyType.ItemsSource = null;
                    this.lstNotifyType.ItemsSource = this.ItemsSource;
                }));
            });
        }

        /// <summary>
        /// 设置为默认的菜单数据.
        /// </summary>
        private void setNormalItems()
        {
            // Used as the fallback on every failure path and as the only source when several
            // machines are selected.
            this.ItemsSource = ServerNotifyViewModel.getNotifysMeuns();
            this.lstNotifyType.ItemsSource = null;
            this.lstNotifyType.ItemsSource = this.ItemsSource;
        }

        /// <summary>
        /// 选中父节点任务时.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkParentItem_Click(object sender, RoutedEventArgs e)
        {
            var tmp_notify_vo = (sender as FrameworkElement).Tag as AlertNotifyVO;
            if (tmp_notify_vo == null) return;
            if (tmp_notify_vo.IsChecked == null) return; //不做选中或非选中的控制.
            // Pushes the parent's definite state to every child, e.g. checking a parent with three
            // children sets all three to true.
            tmp_notify_vo.SubItems.ForEach(A =>
            {
                A.IsChecked = tmp_notify_vo.IsChecked.Value;
            });
        }

        /// <summary>
        /// 选择子节点数据时.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSubItem_Click(object sender, RoutedEventArgs e)
        {
            // If the bound source is not a List<AlertNotifyVO>, the cast yields null and nothing
            // is recomputed.
            var tmp_list = lstNotifyType.ItemsSource as List<AlertNotifyVO>;
            if (tmp_list == null || tmp_list.Count == 0) return;

            // The handler does not know which parent the clicked child belongs to, so every parent
            // is recomputed from its children.
            foreach (var tmp_item in tmp_list)
            {
                if (tmp_item.SubItems == null || tmp_item.SubItems.Count == 0) continue;

                // With three children: all true gives true, all false gives false, and two true
                // plus one false gives null (indeterminate); a child whose own value is null is
                // counted by neither test, so it also forces null.
                if (tmp_item.SubItems.Where(A => A.IsChecked != null && A.IsChecked.Value).Count() == tmp_item.SubItems.Count)
                    tmp_item.IsChecked = true;
                else if (tmp_item.SubItems.Where(A => A.IsChecked != null && !A.IsChecked.Value).Count() == tmp_item.SubItems.Count)
                    tmp_item.IsChecked = false;
                else
                    tmp_item.IsChecked = null;
            }
        }

        /// <summary>
        /// 保存服务器监控设置.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving only closes with a true result; the checked state stays in ItemsSource.
            JElementHelper.Close(this, true);
        }
    }
}
