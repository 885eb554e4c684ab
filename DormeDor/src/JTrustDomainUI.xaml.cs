/*
 * Maintains a list of trusted domains for the window's `hids`, kept in sync through asynchronous
 * `WebScan` list, add and delete calls. The Loaded handler wires the controls, binds `LstSource`
 * to the list box and fetches the current domains. Each call shows the loading mask first, and its
 * end event hides it through the Dispatcher. After a successful add or delete, the matching
 * `CheckKeyValue` entries are added to or removed from `LstSource`, and the item-count and
 * checked-count labels are refreshed. An edit mode swaps the add panel for the delete panel and
 * switches the item template so rows can be ticked for bulk deletion.
 */
namespace DormeDor
{
    using JRpc.WebScan;
    using PC.Common;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class JTrustDomainUI : UserControl
    {
        /// <summary>
        /// Guards the Loaded setup so it runs once; WPF can raise Loaded again when the control
        /// re-enters the visual tree, which would otherwise attach duplicate handlers and reload
        /// the list.
        /// </summary>
        private bool isInit;
        private BaseWindow baseWin;
        private ObservableCollection<CheckKeyValue> lstSource;

        public JTrustDomainUI()
        {
            this.InitializeComponent();
            base.Loaded += new RoutedEventHandler(this.JTrustDomainUI_Loaded);
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's Tag carries its row's entry; anything else in Tag gives null and
            // the click does nothing.
            CheckKeyValue tag = (sender as FrameworkElement).Tag as CheckKeyValue;
            if (tag != null)
            {
                List<CheckKeyValue> param = new List<CheckKeyValue> {
                    tag
                };
                this.call_del_white_domain_async(param, null);
            }
        }

        private void btnDelAll_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing unless at least one entry is ticked, so the confirmation never reports
            // zero items.
            if ((this.LstSource.Count != 0) && (Enumerable.Count<CheckKeyValue>(Enumerable.Where<CheckKeyValue>((IEnumerable<CheckKeyValue>) this.LstSource, A => A.IsChecked)) != 0))
            {
                List<CheckKeyValue> list = this.LstSource.Where(A => A.IsChecked).ToList();
                MessageBoxResult result = PC.Common.MessageBox.Show(this.baseWin, string.Format("当前已选中{0}项，是否确认删除？", list.Count), MessageBoxButton.OKCancel);
                if (result != MessageBoxResult.Cancel)
                {
                    // The callback ignores its flag, so edit mode ends whether the server delete
                    // succeeded or failed; it is marshalled to the UI thread because it touches
                    // controls.
                    this.call_del_white_domain_async(list, call_back_action => base.Dispatcher.BeginInvoke(new Action(delegate {
                        this.cancelEditMode();
                    }), new object[0]));
                }
            }
        }

        private void call_add_white_domain_async()
        {
            if (!string.IsNullOrEmpty(this.txtDomain.Text.Trim()))
            {
                string tmp_domain = this.txtDomain.Text.Trim();
                // Rejects an entry already in the list, ignoring case: with "example.com" listed,
                // typing "Example.COM" sends no request.
                if (Enumerable.FirstOrDefault<CheckKeyValue>(Enumerable.Where<CheckKeyValue>((IEnumerable<CheckKeyValue>) this.LstSource, A => A.Key.ToLower() == tmp_domain.ToLower())) == null)
                {
                    this.ShowMask();
                    WebScan scan = new WebScan();
                    // The end event may come from a non-UI thread, so the list and text box are
                    // updated through the Dispatcher; on failure only the mask is removed and the
                    // typed text stays.
                    scan.add_white_domain_end += (ec, user_param) => base.Dispatcher.BeginInvoke(new Action(delegate {
                        this.RemoveMask();
                        if ((bool) ec)
                        {
                            // A fresh Guid in Value gives each entry an identity, which the delete
                            // path uses to find it again.
                            this.LstSource.Add(new CheckKeyValue { 
                                Key = tmp_domain,
                                Value = PC.Common.Guid.NewGuid(),
                                IsChecked = false
                            });
                            this.setItemCountText();
                            this.setCheckedText();
                            this.txtDomain.Text = string.Empty;
                            this.txtDomain.Focus();
                            this.txtDomain.SelectionStart = 0;
                        }
                    }), new object[0]);
                    // Handlers are attached before the call starts, so an end event raised early
                    // is not missed.
                    scan.call_add_white_domain_async(this.baseWin.hids, new string[] { tmp_domain }, null);
                }
            }
        }

        private void call_del_white_domain_async(List<CheckKeyValue> param, Action<bool> call_back_action = null)
        {
            this.ShowMask();
            WebScan scan = new WebScan();
            scan.del_white_domain_end += (ec, user_param) => base.Dispatcher.BeginInvoke(new Action(delegate {
                this.RemoveMask();
                if ((bool) ec)
                {
                    // Entries are found by their Guid Value rather than by Key; if none matches,
                    // Remove gets null and the collection is left unchanged.
                    param.ForEach(A => this.LstSource.Remove(Enumerable.FirstOrDefault<CheckKeyValue>((IEnumerable<CheckKeyValue>) this.LstSource, U => U.Value == A.Value)));
                    this.setItemCountText();
                    this.setCheckedText();
                    if (call_back_action != null)
                    {
                        // The callback runs inside the Dispatcher action, so it is already on the
                        // UI thread when it is called.
                        call_back_action(true);
                    }
                }
                else if (call_back_action != null)
                {
                    call_back_action(false);
                }
            }), new object[0]);
            // Only the domain strings go to the server; the local entries in `param` are kept for
            // the removal step above.
            scan.call_del_white_domain_async(this.baseWin.hids, Enumerable.ToArray<string>(Enumerable.Select<CheckKeyValue, string>(param, A => A.Key)), null);
        }

        private void call_ls_white_domain_async()
        {
            this.ShowMask();
            WebScan scan = new WebScan();
            scan.ls_white_domain += (domains, ec, user_param) => {
                // Each batch event queues its own Dispatcher action that appends its domains in
                // order; empty or null batches are skipped.
                if ((domains != null) && (domains.Length != 0))
                {
                    base.Dispatcher.BeginInvoke(new Action(delegate {
                        Enumerable.ToList<string>(domains).ForEach(delegate (string A) {
                            this.LstSource.Add(new CheckKeyValue { 
                                Key = A,
                                Value = PC.Common.Guid.NewGuid(),
                                IsChecked = false
                            });
                        });
                    }), new object[0]);
                }
            };
            // The count label is set when the list call ends; it includes the batches only if
            // their Dispatcher actions were queued before this one.
            scan.ls_white_domain_end += (ec, user_param) => base.Dispatcher.BeginInvoke(new Action(delegate {
                this.RemoveMask();
                this.setItemCountText();
            }), new object[0]);
            scan.call_ls_white_domain_async(this.baseWin.hids, null);
        }

        /// <summary>
        /// Restores normal mode: the add panel and the Edit button reappear, and rows use the
        /// template without checkboxes. The entries' checked flags are not cleared.
        /// </summary>
        private void cancelEditMode()
        {
            this.btnEdit.Visibility = Visibility.Visible;
            this.btnCancel.Visibility = Visibility.Collapsed;
            this.panelAdd.Visibility = Visibility.Visible;
            this.panelEdit.Visibility = Visibility.Collapsed;
            this.lstbox.ItemTemplate = this.Resources["TrustDomainListTemplate1"] as DataTemplate;
        }

        private void chkAll_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked is the three-state box's indeterminate state; in that branch no
            // item flags change and bulk delete stays enabled.
            if (this.chkAll.IsChecked.HasValue)
            {
                this.btnDelAll.IsEnabled = this.chkAll.IsChecked.Value;
                // Copies the collection with ToList so every entry takes the header box's value,
                // then the checked-count label is recomputed.
                this.LstSource.ToList().ForEach(delegate (CheckKeyValue A) {
                    A.IsChecked = this.chkAll.IsChecked.Value;
                });
                this.setCheckedText();
            }
            else
            {
                this.btnDelAll.IsEnabled = true;
                this.setCheckedText();
            }
        }

        private void chkItem_Click(object sender, RoutedEventArgs e)
        {
            // Recounts the ticked items after each row click to set the header box: none gives
            // false, all gives true, and a mix gives null. For example, 2 of 5 ticked leaves the
            // header indeterminate.
            if (Enumerable.Count<CheckKeyValue>(Enumerable.Where<CheckKeyValue>((IEnumerable<CheckKeyValue>) this.LstSource, A => A.IsChecked)) == 0)
            {
                this.btnDelAll.IsEnabled = false;
                this.chkAll.IsChecked = false;
                this.setCheckedText();
            }
            else if (Enumerable.Count<CheckKeyValue>(Enumerable.Where<CheckKeyValue>((IEnumerable<CheckKeyValue>) this.LstSource, A => A.IsChecked)) == this.LstSource.Count)
            {
                this.btnDelAll.IsEnabled = true;
                this.chkAll.IsChecked = true;
                this.setCheckedText();
            }
            else
            {
                this.btnDelAll.IsEnabled = true;
                this.chkAll.IsChecked = null;
                this.setCheckedText();
            }
        }

        private void JTrustDomainUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.isInit)
            {
                this.isInit = true;
                // The parent window is looked up here rather than in the constructor, since the
                // control is only in a window's tree once it has loaded.
                this.baseWin = PC.Common.Resource.GetBaseWindow(this);
                this.txtDomain.Watermark = "新增信任域名，只需输入根域名即可，例如www.baidu.com";
                this.btnEdit.Click += delegate (object s, RoutedEventArgs args) {
                    this.btnEdit.Visibility = Visibility.Collapsed;
                    this.btnCancel.Visibility = Visibility.Visible;
                    this.panelAdd.Visibility = Visibility.Collapsed;
                    this.panelEdit.Visibility = Visibility.Visible;
                    this.lstbox.ItemTemplate = this.Resources["TrustDomainListTemplate2"] as DataTemplate;
                };
                this.btnCancel.Click += delegate (object s, RoutedEventArgs args) {
                    this.cancelEditMode();
                };
                this.txtDomain.KeyDown += delegate (object s, KeyEventArgs args) {
                    if (args.Key == Key.Return)
                    {
                        this.call_add_white_domain_async();
                    }
                };
                this.btnAdd.Click += delegate (object s, RoutedEventArgs args) {
                    this.call_add_white_domain_async();
                };
                this.btnDelAll.Click += new RoutedEventHandler(this.btnDelAll_Click);
                // The collection is created before it is bound, so the list call's callbacks
                // always have a target to add to.
                this.LstSource = new ObservableCollection<CheckKeyValue>();
                this.lstbox.ItemsSource = this.LstSource;
                this.call_ls_white_domain_async();
            }
        }

        private void RemoveMask()
        {
            this.jLoading.ShowMask = false;
        }

        private void setCheckedText()
        {
            // Counts ticked entries on each call; an empty list or zero ticks clears the label
            // instead of showing a count.
            int checkedCount = Enumerable.Count<CheckKeyValue>(Enumerable.Where<CheckKeyValue>((IEnumerable<CheckKeyValue>) this.LstSource, A => A.IsChecked));
            if (checkedCount == 0)
            {
                this.txtCheckedCount.Text = string.Empty;
            }
            else
            {
                this.txtCheckedCount.Text = "(已选择" + checkedCount + "项)";
            }
        }

        private void setItemCountText()
        {
            // Shows the total number of entries, ticked or not.
            this.txtCount.Text = "(共" + this.LstSource.Count + "项)";
        }

        private void ShowMask()
        {
            this.jLoading.ShowMask = true;
        }

        public ObservableCollection<CheckKeyValue> LstSource
        {
            get
            {
                return this.lstSource;
            }
            set
            {
                // Assigns only when the reference changes and raises no change notification, so
                // the list box keeps whatever collection was bound at load.
                if (this.lstSource != value)
                {
                    this.lstSource = value;
                }
            }
        }
    }
}
