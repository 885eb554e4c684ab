using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 添加服务器 (云端): registers the server with the cloud centre in the chosen group, loads the
    /// groups again and raises OnAddServerCompleted before the dialog closes with true.
    /// </summary>
    public partial class JServerView : UserControl
    {
        /// <summary>
        /// 服务器添加成功
        /// </summary>
        public event EventHandlerEx2 OnAddServerCompleted;

        private bool isInit;

        private MainCloudViewModel tmp_cloud_main_vm;

        private Window tmp_base_win;

        public JServerView()
        {
            InitializeComponent();

            this.tmp_cloud_main_vm = MainCloudViewModel.CreateInstance();
            this.Loaded += new RoutedEventHandler(JServerView_Loaded);
        }

        private void JServerView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, so the flag stops
            // the port and group list from being reset after the first load.
            if (isInit) return;
            isInit = true;

            // The host window is looked up once here, and setMask does nothing while it is null.
            this.tmp_base_win = Resource.GetWindow(this);
            this.txtPort.Text = Resource.DefaultPort.ToString();

            // The "all servers" entry is not a group a server can be put in.
            List<ServerGroup> tmp_groups = this.tmp_cloud_main_vm.ItemSource.Where(A => A.id != MainCloudViewModel.AllGroupId).ToList();
            this.cmbGroup.ItemsSource = tmp_groups;
            ServerGroup tmp_select = this.tmp_cloud_main_vm.SelectGroup;
            // The view model's current group is kept only if a server can be put in it. Otherwise
            // the first real group is used, or null when there is none, which submit then rejects.
            this.cmbGroup.SelectedItem = tmp_groups.Contains(tmp_select) ? tmp_select : tmp_groups.FirstOrDefault();
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            ServerGroup tmp_group = this.cmbGroup.SelectedItem as ServerGroup;
            string tmp_name = this.txtName.Text.Trim();
            // Only the first failing check shows its message. A blank name is not an error and
            // falls back to the IP.
            if (string.IsNullOrEmpty(this.txtIP.IPAddress))
            {
                this.jError1.Text = "请输入服务器IP";
                return;
            }
            if (tmp_group == null)
            {
                this.jError1.Text = "请选择分组";
                return;
            }
            if (string.IsNullOrEmpty(tmp_name))
            {
                tmp_name = this.txtIP.IPAddress;
            }

            // The last error is cleared before the mask goes up, so an old message does not stay
            // shown during the request.
            this.jError1.Text = string.Empty;
            setMask(true, "数据提交中...");
            var tmp_paras = new List<HttpsPostParam>
            {
                new HttpsPostParam { Key = "ip", Value = this.txtIP.IPAddress },
                new HttpsPostParam { Key = "port", Value = this.txtPort.Text },
                new HttpsPostParam { Key = "name", Value = tmp_name },
                new HttpsPostParam { Key = "groupId", Value = tmp_group.id },
            };
            CloudAPIHelper.ExecAPI(eCloudAPIType.machine_register, tmp_paras, true, true, false, false, httpResult =>
            {
                // Any error code but "0" shows the server message and keeps the dialog open.
                if (httpResult.errorcode != "0")
                {
                    this.jError1.Text = httpResult.errormeg;
                    setMask(false);
                    return;
                }

                // Raising the event and closing wait for the ReferGroup callback, so both happen
                // after the group reload, and the mask stays up until then.
                this.tmp_cloud_main_vm.ReferGroup(tmp_refer_result =>
                {
                    setMask(false);
                    if (this.OnAddServerCompleted != null)
                    {
                        // Handlers get the register response, not the result of the reload.
                        this.OnAddServerCompleted(this, httpResult);
                    }
                    JElementHelper.Close(this, true);
                });
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes with null, while a successful add closes with true.
            JElementHelper.Close(this, null);
        }

        /// <summary>
        /// Only WinDialog and WinSubDialog hosts get a mask; hiding it clears the message.
        /// </summary>
        private void setMask(bool show, string message = "")
        {
            if (this.tmp_base_win == null) return;
            var tmp_message = show ? message : String.Empty;
            if (this.tmp_base_win is WinDialog)
            {
                (this.tmp_base_win as WinDialog).ShowMask = show;
                (this.tmp_base_win as WinDialog).Message = tmp_message;
            }
            else if (this.tmp_base_win is WinSubDialog)
            {
                (this.tmp_base_win as WinSubDialog).ShowMask = show;
                (this.tmp_base_win as WinSubDialog).Message = tmp_message;
            }
        }
    }
}
