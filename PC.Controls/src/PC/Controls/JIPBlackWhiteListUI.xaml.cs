using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// IP黑白名单 of one server: its black and white lists (IPBlackWhiteListViewModel), adding an
    /// address or range through the batch editor's dialog, deleting the ticked entries, clearing a
    /// list and importing a text file. The button's Tag names the list.
    /// </summary>
    public partial class JIPBlackWhiteListUI : UserControl
    {
        private IPBlackWhiteListViewModel vm;

        public JIPBlackWhiteListUI(string machineId)
        {
            InitializeComponent();
            this.vm = IPBlackWhiteListViewModel.CreateInstance(machineId);
            this.DataContext = this.vm;
            // This runs on every Loaded, so both lists are queried again each time the control
            // returns to the tree.
            this.Loaded += (s, e) =>
            {
                this.vm.call_query_ip_black_list_async((r, l) => this.ShowResult(r));
                this.vm.call_query_ip_white_list_async((r, l) => this.ShowResult(r));
            };
        }

        private static bool IsBlack(object sender)
        {
            // The button's Tag must hold an eIPListType; any other Tag makes this cast throw.
            return (eIPListType)(sender as FrameworkElement).Tag == eIPListType.BlackList;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var tmp_add_ui = new JMultiIPListUISetting();
            // Nothing happens unless the dialog returns true with a non-null Content.
            if (DialogHelper.ShowSubDialog(tmp_add_ui, "新增IP地址(或范围)", null, false) != true || tmp_add_ui.Content == null)
            {
                return;
            }
            var tmp_items = new List<IpScopeEx> { tmp_add_ui.Content };
            // The dialog's operation may also ask to delete the address.
            if (tmp_add_ui.Content.OperateType != (int)eIpScopeEx2OperateType.Add)
            {
                this.Delete(IsBlack(sender), tmp_items);
            }
            else if (IsBlack(sender))
            {
                this.vm.call_add_ip_black_list_async(tmp_items, this.ShowResult);
            }
            else
            {
                this.vm.call_add_ip_white_list_async(tmp_items, this.ShowResult);
            }
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // Only the ticked entries of the list named by the Tag are sent. When none are ticked,
            // no request is made.
            var tmp_items = (IsBlack(sender) ? this.vm.IPBlackList : this.vm.IPWhiteList).Where(A => A.IsChecked).ToList();
            if (tmp_items.Count > 0)
            {
                this.Delete(IsBlack(sender), tmp_items);
            }
        }

        private void Delete(bool isBlack, List<IpScopeEx> items)
        {
            if (isBlack)
            {
                this.vm.call_delete_ip_black_list_async(items, this.ShowResult);
            }
            else
            {
                this.vm.call_delete_ip_white_list_async(items, this.ShowResult);
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            if (IsBlack(sender))
            {
                this.vm.call_clear_ip_black_list_async(this.ShowResult);
            }
            else
            {
                this.vm.call_clear_ip_white_list_async(this.ShowResult);
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // The chosen file name is passed as is to the view model.
            OpenFileDialog tmp_dialog = new OpenFileDialog { Filter = "文本文件(*.txt)|*.txt" };
            if (tmp_dialog.ShowDialog() != true)
            {
                return;
            }
            // The import reports its counts also when it succeeds.
            Action<HttpsResult> tmp_end = r => this.ShowMessage(r.errormeg);
            if (IsBlack(sender))
            {
                this.vm.call_import_ip_black_list_async(tmp_dialog.FileName, tmp_end);
            }
            else
            {
                this.vm.call_import_ip_white_list_async(tmp_dialog.FileName, tmp_end);
            }
        }

        private void ShowResult(HttpsResult result)
        {
            // Only errors are shown: an errorcode of "0" stays silent, unlike the import.
            if (result.errorcode != "0")
            {
                this.ShowMessage(result.errormeg);
            }
        }

        /// <summary>
        /// The view model answers on the UI thread or, for an import, on a worker thread.
        /// </summary>
        private void ShowMessage(string message)
        {
            // The message box is owned by the window that holds this control, as given by
            // Resource.GetWindow.
            this.Dispatcher.BeginInvoke(new Action(() => PC.Common.MessageBox.Show(Resource.GetWindow(this), message)));
        }
    }
}
