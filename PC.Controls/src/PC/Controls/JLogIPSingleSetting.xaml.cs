/*
 * Dialog that adds one IP address to a server's whitelist or blacklist. On first load it writes
 * the prompt, builds the list view model from the server's machine id, switches the visible
 * description box to match the selected radio button, and wires the buttons. Submit needs both
 * Server and the view model. An address that fails the four-dotted-numbers pattern just closes the
 * dialog. Otherwise AddToList shows a mask, sends a single IpScopeEx asynchronously and closes
 * when the callback arrives.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PC.Controls
{
    public partial class JLogIPSingleSetting : UserControl
    {
        #region 初始化

        /// <summary>
        /// Stays null when Server was unset at load, which makes Submit a no-op.
        /// </summary>
        IPBlackWhiteListViewModel tmp_ip_vm;

        public String IPAddress { get; set; }

        public MachineInfo Server { get; set; }

        public JLogIPSingleSetting()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(JLogIPSingleSetting_Loaded);
        }

        bool isLoadedUI = false;

        void JLogIPSingleSetting_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoadedUI)
                return;
            isLoadedUI = true;

            if (String.IsNullOrEmpty(IPAddress))
                lblMsg.Text = "选择需要进行的操作：";
            else
                lblMsg.Text = "选择需要对 " + IPAddress + " 进行的操作：";

            // Server must be assigned before the control loads; setting it afterwards never
            // creates the view model.
            if (Server != null)
                tmp_ip_vm = IPBlackWhiteListViewModel.CreateInstance(Server.newMachineId);

            rdoWhiteList.Checked += (s, args) =>
            {
                txtWhiteListDesc.Visibility = Visibility.Visible;
                txtBlackListDesc.Visibility = Visibility.Collapsed;
            };

            rdoBlackList.Checked += (s, args) =>
            {
                txtWhiteListDesc.Visibility = Visibility.Collapsed;
                txtBlackListDesc.Visibility = Visibility.Visible;
            };

            // Removing before adding leaves exactly one Click subscription for this handler.
            btnSubmit.Click -= btnSubmit_Click;
            btnSubmit.Click += btnSubmit_Click;
            btnCancel.Click += (s, args) => JElementHelper.Close(this);
        }

        #endregion

        #region 保存

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (this.Server == null || tmp_ip_vm == null)
                return;
            if (!IsMatch())
            {
                JElementHelper.Close(this);
                return;
            }
            // With neither option checked, neither branch runs and the dialog stays open.
            if (rdoWhiteList.IsChecked.Value)
                AddToList(false);
            else if (rdoBlackList.IsChecked.Value)
                AddToList(true);
        }

        private void AddToList(bool isBlackList)
        {

            if (tmp_ip_vm == null)
            {
                JElementHelper.Close(this);
                return;
            }

            this.jMask1.ShowMask = true;

            if (isBlackList)
            {
                var desc = new IpScopeEx()
                {
                    IPAddress = this.IPAddress,
                    Desc = txtBlackListDesc.Text
                };
                // The callback's result is not inspected; the mask is cleared and the dialog
                // closed whatever the outcome, marshalled back to the UI thread through the
                // dispatcher.
                tmp_ip_vm.call_add_ip_black_list_async(new List<IpScopeEx>() { desc }, (tmp_result) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.jMask1.ShowMask = false;
                        JElementHelper.Close(this);
                    }));
                });
            }
            else
            {
                var desc = new IpScopeEx()
                {
                    IPAddress = this.IPAddress,
                    Desc = txtWhiteListDesc.Text
                };

                var lstData = new List<IpScopeEx>();
                lstData.Add(desc);

                // Same flow as the blacklist branch, using the whitelist call and its description
                // text.
                tmp_ip_vm.call_add_ip_white_list_async(lstData, (tmp_result) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.jMask1.ShowMask = false;
                        JElementHelper.Close(this);
                    }));
                });
            }
        }

        /// <summary>
        /// Pattern check only; a null IPAddress does not match.
        /// </summary>
        private bool IsMatch()
        {
            var regex = new Regex(@"^(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})$");

            var result = this.IPAddress != null && regex.IsMatch(this.IPAddress);
            return result;
        }

        #endregion
    }
}
