/*
 * Lets the user add one IPv4 address to a server's IP white list or black list, for the single
 * `Server` or for several servers picked in a dialog. The host sets `IPAddress` and `Server`
 * before the control loads. The Loaded handler then wires the radio buttons, the multi-server
 * checkbox and both buttons. Checking the box fills `contains_newmachine_lst` through a picker
 * dialog. Submit checks the address and then routes to a single-server or multi-server add. Each
 * add shows a mask while the request runs and closes the control once every request has answered.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using PC.Common;
using System.Text.RegularExpressions;

namespace PC.Controls
{
    public partial class JLogIPMultiSetting : UserControl
    {
        /// <summary>
        /// Address shown in the prompt, checked by IsMatch and sent as the list entry; if it is
        /// null or empty, the prompt omits it and submit only closes.
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// Machine whose id is used for single-server adds; it is also put into the picker's
        /// starting list when the multi-server box is checked.
        /// </summary>
        public MachineInfo Server { get; set; }

        /// <summary>
        /// Servers chosen for a multi-server add; null until the box is first checked, and emptied
        /// when it is unchecked.
        /// </summary>
        List<MachineInfo> contains_newmachine_lst = null;


        public JLogIPMultiSetting()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(JLogIPMultiSetting_Loaded);
        }

        /// <summary>
        /// Owner window for the server picker dialog, captured once on first load.
        /// </summary>
        Window baseWin = null;
        bool isLoadedUI = false;
        /// <summary>
        /// Loaded can fire again when the control is re-parented, so the flag keeps handlers from
        /// being attached twice.
        /// </summary>
        private void JLogIPMultiSetting_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isLoadedUI)
            {
                return;
            }
            this.isLoadedUI = true;

            baseWin = Resource.GetBaseWindow(this);

            if (string.IsNullOrEmpty(this.IPAddress))
            {
                this.lblMsg.Text = "选择需要进行的操作：";
            }
            else
            {
                this.lblMsg.Text = "选择需要对 " + IPAddress + " 进行的操作：";
            }

            // Only the description box of the chosen list is visible, and its text becomes the
            // Desc of the entry that is sent.
            this.rdoWhiteList.Checked += new RoutedEventHandler((object tmp_sender, RoutedEventArgs tmp_e) =>
            {
                this.txtWhiteListDesc.Visibility = Visibility.Visible;
                this.txtBlackListDesc.Visibility = Visibility.Collapsed;
            });

            this.rdoBlackList.Checked += new RoutedEventHandler((object tmp_sender, RoutedEventArgs tmp_e) =>
            {
                this.txtWhiteListDesc.Visibility = Visibility.Collapsed;
                this.txtBlackListDesc.Visibility = Visibility.Visible;
            });

            this.chkMulti.Checked += new RoutedEventHandler(chkMulti_Checked);
            // Unchecking drops the selection so a later submit cannot reach servers picked
            // earlier.
            this.chkMulti.Unchecked += new RoutedEventHandler((object tmp_sender, RoutedEventArgs tmp_e) =>
            {
                if (contains_newmachine_lst == null)
                    return;

                contains_newmachine_lst.Clear();
                this.txtDesc.Text = string.Empty;
            });

            // Removing before adding leaves exactly one Click subscription.
            this.btnSubmit.Click-=new RoutedEventHandler(btnSubmit_Click);
            this.btnSubmit.Click += new RoutedEventHandler(btnSubmit_Click);

            this.btnCancel.Click += new RoutedEventHandler((object tmp_sender, RoutedEventArgs tmp_e) =>
            {
                this.Close();
            });
        }

        /// <summary>
        /// Opens the server picker seeded with the current list plus `Server`; cancelling or
        /// choosing nothing unchecks the box again, so multi mode is on only with a non-empty
        /// selection.
        /// </summary>
        private void chkMulti_Checked(object sender, RoutedEventArgs e)
        {
            var tmp_base_win=Resource.GetBaseWindow(this);
            if(tmp_base_win==null)
            {
                return;
            }

            if(this.contains_newmachine_lst==null)
            {
                this.contains_newmachine_lst = new List<MachineInfo>();
            }
            if (this.Server != null)
            {
                this.contains_newmachine_lst.Add(this.Server);
            }

            // The picker gets the current list, so servers picked before can start out selected.
            var tmp_ui=new JOnLineServerSelect(this.contains_newmachine_lst);            
            bool? result = DialogHelper.ShowSubDialog(tmp_ui, "服务器选择", this.baseWin, false);
            if (result == null || result == false)
            {
                //点击取消或者钉叉
                this.chkMulti.IsChecked = false;
                this.txtDesc.Text = string.Empty;
                return;
            }

            // Selected servers are the picker items whose IsExpanded is true, mapped back to the
            // MachineInfo held in their Tag.
            this.contains_newmachine_lst = tmp_ui.ItemSource.Where(A => A.IsExpanded).Select(A => A.Tag as MachineInfo).ToList();

            if (this.contains_newmachine_lst == null || this.contains_newmachine_lst.Count == 0)
            {
                //未选择任何服务器
                this.chkMulti.IsChecked = false;
                this.txtDesc.Text = string.Empty;
                return;
            }

            // For example, three expanded items give the count 3 in this text.
            this.txtDesc.Text = string.Format("已选择 {0} 台服务器", this.contains_newmachine_lst.Count);
        }

        /// <summary>
        /// Multi mode wins over single mode; within each mode white list is tried before black
        /// list, and if neither radio is checked nothing is sent.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // An address that fails the format check closes the control without sending anything.
            if (!IsMatch())
            {
                this.Close();
                return;
            }

            if (this.chkMulti.IsChecked.Value)
            {
                if (this.rdoWhiteList.IsChecked.Value)
                {
                    AddToWhiteListEx();
                    return;
                }

                if (this.rdoBlackList.IsChecked.Value)
                {
                    AddToBlackListEx();
                }
           
                return;
            }

            if (this.rdoWhiteList.IsChecked.Value)
            {
                AddToWhiteList();
                return;
            }

            if (this.rdoBlackList.IsChecked.Value)
            {
                AddToBlackList();
            }
        }

        //加入黑名单
        void AddToBlackList()
        {
            // Without a view model for the server, the control closes and nothing is sent.
            var tmp_vm = IPBlackWhiteListViewModel.CreateInstance(this.Server.newMachineId);
            if (tmp_vm == null)
            {
                //关闭
                this.Close();
                return;
            }

            // The mask stays until the callback below clears it.
            this.jMask1.ShowMask = true;

            var tmp_black_item = new IpScopeEx()
            {
                IPAddress = this.IPAddress,
                Desc = this.txtBlackListDesc.Text
            };

            // The result is not inspected; the callback only moves back to the UI thread to drop
            // the mask and close, whether or not the add succeeded.
            tmp_vm.call_add_ip_black_list_async(new List<IpScopeEx> { tmp_black_item }, (tmp_result) =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.jMask1.ShowMask = false;
                    this.Close();
                }));
            });
        }

        void AddToBlackListEx()
        {
            // No selection means no work and no mask, and the control stays open.
            if (contains_newmachine_lst == null || contains_newmachine_lst.Count == 0)
                return;

            // Pending-reply counter shared by the loop and every callback; the control closes when
            // it reaches zero.
            var tmp_count = this.contains_newmachine_lst.Count;
            this.jMask1.ShowMask = true;

            var tmp_black_item = new IpScopeEx()
            {
                IPAddress = this.IPAddress,
                Desc = this.txtBlackListDesc.Text
            };

            // If no server gets a view model, tmp_count reaches 0 without any callback running, so
            // the check after the loop removes the mask and closes the control.
            contains_newmachine_lst.ForEach(A =>
            {
                var tmp_vm = IPBlackWhiteListViewModel.CreateInstance(A.newMachineId);
                if (tmp_vm == null)
                {
                    tmp_count--;
                    return;
                }

                // The same entry object is sent to every server.
                tmp_vm.call_add_ip_black_list_async(new List<IpScopeEx> { tmp_black_item }, (tmp_result) =>
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        tmp_count--;
                        if (tmp_count <= 0)
                        {
                            this.jMask1.ShowMask = false;
                            this.Close();
                        }                            
                    }));
                });
            });
            if (tmp_count <= 0)
            {
                this.jMask1.ShowMask = false;
                this.Close();
            }
        }
        void AddToWhiteList()
        {
            // Same flow as AddToBlackList, but sends the white-list description to the white-list
            // call.
            var tmp_vm = IPBlackWhiteListViewModel.CreateInstance(this.Server.newMachineId);
            if (tmp_vm == null)
            {
                //关闭
                this.Close();
                return;
            }

            this.jMask1.ShowMask = true;

            var tmp_white_item = new IpScopeEx()
            {
                IPAddress = this.IPAddress,
                Desc = this.txtWhiteListDesc.Text
            };

            tmp_vm.call_add_ip_white_list_async(new List<IpScopeEx> { tmp_white_item }, (tmp_result) =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.jMask1.ShowMask = false;
                    this.Close();
                }));
            });
        }

        void AddToWhiteListEx()
        {
            if (contains_newmachine_lst == null || contains_newmachine_lst.Count == 0)
                return;

            var tmp_count = this.contains_newmachine_lst.Count;
            this.jMask1.ShowMask = true;

            var tmp_white_item = new IpScopeEx()
            {
                IPAddress = this.IPAddress,
                Desc = this.txtWhiteListDesc.Text
            };

            // Example with three servers, one without a view model: the loop takes the count from
            // 3 to 2, and the two callbacks take it to 1 and then 0, so the second reply closes
            // the control.
            contains_newmachine_lst.ForEach(A =>
            {
                var tmp_vm = IPBlackWhiteListViewModel.CreateInstance(A.newMachineId);
                if (tmp_vm == null)
                {
                    tmp_count--;
                    return;
                }

                tmp_vm.call_add_ip_white_list_async(new List<IpScopeEx> { tmp_white_item }, (tmp_result) =>
                {
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        tmp_count--;
                        if (tmp_count <= 0)
                        {
                            this.jMask1.ShowMask = false;
                            this.Close();
                        }

                    }));
                });
            });
            // Covers the case where every server lacked a view model, so no callback will ever
            // close the control.
            if (tmp_count <= 0)
            {
                this.jMask1.ShowMask = false;
                this.Close();
            }
        }

        private bool IsMatch()
        {
            if (string.IsNullOrEmpty(this.IPAddress))
            {
                return false;
            }

            Regex regex = new Regex(@"^(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})$");

            var match_val = regex.IsMatch(this.IPAddress);

            return match_val;
        }
    }
}
