/*
 * Shows a list of IP entries for one machine and lets the user filter it by text, check entries,
 * and send the checked ones to the whitelist or blacklist service, or clear the temporary
 * blacklist. The constructor stores the incoming list in _tempBlackList, and every view of it is
 * built through JsonHelper.JsonCopy. The search box rebuilds the shown list from _tempBlackList on
 * each keystroke. The other actions work on whatever list is shown at that moment. Service calls
 * answer in callbacks that hide the busy mask and report errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using PC.Common;
using MessageBox = PC.Common.MessageBox;

namespace DormeDor.Log
{
    public partial class IPListUI : UserControl
    {
        /// <summary>
        /// Full list handed in by the caller; each search filters against this list rather than the
        /// shown one.
        /// </summary>
        private List<IpScopeEx> _tempBlackList;
        /// <summary>
        /// Passed to IPBlackWhiteListViewModel.CreateInstance by every service call here.
        /// </summary>
        private string _machineId;
        public IPListUI(List<IpScopeEx> ips,string machineId)
        {
            InitializeComponent();
            _machineId = machineId;
            _tempBlackList = ips;
            lst1.ItemsSource = JsonHelper.JsonCopy<List<IpScopeEx>>(_tempBlackList);

            txtSearch.TextChanged += new TextChangedEventHandler(txtSearch_TextChanged);
        }

        void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSearch.Text))
            {
                lst1.ItemsSource = JsonHelper.JsonCopy<List<IpScopeEx>>(_tempBlackList);
                return;
            }
            List<IpScopeEx> lst=new List<IpScopeEx>();
            foreach(var bl in this._tempBlackList)
            {
                if(bl.IPAddress.Contains(txtSearch.Text.Trim()))
                {
                    lst.Add(JsonHelper.JsonCopy<IpScopeEx>(bl));
                }
            }
            lst1.ItemsSource = lst;

        }

        private void chkAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.lst1.ItemsSource == null)
            {
                return;
            }
            bool b;
            // The button's own caption holds the toggle state: one caption checks all shown items
            // and changes the caption, the other unchecks them and changes it back.
            if (this.chkAll.Content.ToString() == "全选")
            {
                this.chkAll.Content = "取消全选";
                b = true;
            }
            else
            {
                this.chkAll.Content = "全选";
                b = false;
            }
            // Acts only on the shown list, so after a search only the matching entries change.
            foreach (var master in this.lst1.ItemsSource as List<IpScopeEx>)
            {
                master.IsChecked = b;
            }
        }

        private void btnAddToWhite_Click(object sender, RoutedEventArgs e)
        {
            // Only the checked entries of the shown list are sent; with none checked nothing is
            // called and no mask appears.
            List<IpScopeEx> lst = (this.lst1.ItemsSource as List<IpScopeEx>).Where(a => a.IsChecked == true).ToList();
            if(lst.Count==0)
            {
                return;
            }
            jMask1.ShowMask = true;
            IPBlackWhiteListViewModel.CreateInstance(this._machineId).call_add_ip_white_list_async(lst, (r) =>
            {
                // The callback may run off the UI thread, so the mask and the error are shown through
                // the dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    jMask1.ShowMask = false;
                    // An errorcode of "0" means success; any other code shows errormeg. The mask
                    // is hidden either way.
                    if (r.errorcode != "0")
                    {
                        MessageBox.Show(Resource.GetWindow(this), "添加到白名单失败！" + r.errormeg);
                    }
                }));
            });

        }

        private void btnAddToBlack_Click(object sender, RoutedEventArgs e)
        {
            List<IpScopeEx> lst = (this.lst1.ItemsSource as List<IpScopeEx>).Where(a => a.IsChecked == true).ToList();
            if (lst.Count == 0)
            {
                return;
            }
            jMask1.ShowMask = true;
            // Same flow as the whitelist handler, but calls the blacklist service.
            IPBlackWhiteListViewModel.CreateInstance(this._machineId).call_add_ip_black_list_async(lst, (r) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    jMask1.ShowMask = false;
                    if (r.errorcode != "0")
                    {
                        MessageBox.Show(Resource.GetWindow(this), "添加到黑名单失败！" + r.errormeg);
                    }
                }));
            });
        }

        private void btnClearTempBlack_Click(object sender, RoutedEventArgs e)
        {
            jMask1.ShowMask = true;
            IPBlackWhiteListViewModel.CreateInstance(this._machineId).call_clear_ip_temp_blacklist_async((r) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    jMask1.ShowMask = false;
                    // Here the callback gets a plain string: "0" closes this control, and anything
                    // else is shown to the user.
                    if (r == "0")
                    {
                        JElementHelper.Close(this);
                    }
                    else
                    {
                        MessageBox.Show(Resource.GetWindow(this),"清空临时黑名单IP列表失败！"+r);
                    }
                }));

            });

        }
    }
}
