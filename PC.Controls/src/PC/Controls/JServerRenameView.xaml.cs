/*
 * Renames a server from a dialog. The constructor copies the id and name into a new MachineInfo
 * bound as DataContext, so edits go to the copy and the old name stays available for comparison.
 * On load, Submit is enabled only while the trimmed new name is non-empty and differs from the old
 * one regardless of case, and Enter submits only while the button is enabled. Submitting shows the
 * host window's mask and calls the rename service. Success closes the dialog; failure shows the
 * returned message and leaves it open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 修改服务器名称.
    /// </summary>
    public partial class JServerRenameView : UserControl
    {
        private Boolean isInit;

        private MainCloudViewModel tmp_cloud_main_vm;

        private Window tmp_base_win; //父窗口, 做遮罩用.

        private String lastServerName; //未修改前的服务器名称

        private MachineInfo newServer; // 修改后的服务器信息

        public JServerRenameView(MachineInfo param)
        {
            InitializeComponent();

            // With no machine, the constructor returns before the view model, DataContext and the
            // key and Loaded handlers are set up, leaving the dialog inert apart from Cancel.
            if (param == null)
            {
                this.btnSubmit.IsEnabled = false;
                return;
            }

            this.tmp_cloud_main_vm = MainCloudViewModel.CreateInstance();
            this.lastServerName = param.name;
            this.newServer = new MachineInfo
            {
                newMachineId = param.newMachineId,
                name = param.name
            };

            // The text box edits this copy, so the caller's MachineInfo is not touched unless the
            // rename succeeds elsewhere.
            this.DataContext = this.newServer;
            this.PreviewKeyDown += new KeyEventHandler(JServerRenameView_PreviewKeyDown);
            this.Loaded += new RoutedEventHandler(JServerRenameView_Loaded);
        }

        private void JServerRenameView_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            isInit = true;

            this.tmp_base_win = Resource.GetWindow(this);
            // The check reads newServer.name rather than the text box, so it depends on the
            // binding having already pushed the typed text into the copy.
            this.txtNewName.TextChanged += (by, @as) =>
            {
                if (String.IsNullOrEmpty(newServer.name.Trim()))
                {
                    this.btnSubmit.IsEnabled = false;
                    return;
                }
                // Example: old name "Web01" and typed " web01 " match after lower-casing and
                // trimming, so Submit stays disabled.
                if (this.lastServerName.ToLower().Trim() == this.newServer.name.ToLower().Trim())
                {
                    this.btnSubmit.IsEnabled = false;
                    return;
                }
                this.btnSubmit.IsEnabled = true;
            };

            txtOldName.Text = this.lastServerName;

            this.txtNewName.Focus();
            this.txtNewName.SelectAll();
            // Starts disabled because the unchanged name equals the old one.
            this.btnSubmit.IsEnabled = false;
        }

        private void JServerRenameView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels, so Enter is caught before the focused text box handles it.
            if (e.Key != Key.Return) return;

            if (this.btnSubmit.IsEnabled == false) return;
            // KeyEventArgs derives from RoutedEventArgs, so the click handler can be reused
            // directly.
            btnSubmit_Click(sender, e);
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Clears any message from an earlier failed attempt before retrying.
            this.jError1.Text = string.Empty;

            setMask(true, "数据提交中...");
            this.tmp_cloud_main_vm.RenameServer(this.newServer.newMachineId, this.newServer.name, httpResult =>
            {
                // A non-"0" code keeps the dialog open with the server's message, so the user can
                // edit the name and submit again.
                if (httpResult.errorcode != "0")
                {
                    this.jError1.Text = httpResult.errormeg;
                    setMask(false);
                    return;
                }
                setMask(false);

                JElementHelper.Close(this, null);
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this, null);
        }

        #region 遮罩相关

        /// <summary>
        /// Only WinDialog and WinSubDialog hosts can show the mask; with any other window, or none
        /// found at load, the call does nothing. The message is blanked whenever the mask is
        /// hidden.
        /// </summary>
        private void setMask(Boolean show, String message = "")
        {
            if (this.tmp_base_win == null) return;
            var tmp_bool = show;
            var tmp_message = tmp_bool == true ? message : String.Empty;
            if (this.tmp_base_win is WinDialog)
            {
                (this.tmp_base_win as WinDialog).ShowMask = tmp_bool;
                (this.tmp_base_win as WinDialog).Message = tmp_message;
            }
            else if (this.tmp_base_win is WinSubDialog)
            {
                (this.tmp_base_win as WinSubDialog).ShowMask = tmp_bool;
                (this.tmp_base_win as WinSubDialog).Message = tmp_message;
            }
        }

        #endregion
    }
}
