/*
 * Shows a login form for one remote machine and hands the entered credentials to whoever
 * subscribes to OnLogin. The constructor stores the result of JsonCopy on the passed MachineInfo
 * in server and fills in a default port by OS. The Loaded handler then overlays the user saved by
 * DesktopUserHelper and fills the fields. In Cloud mode the address comes from a combo box of
 * known IPs, and in other modes it comes from a text box. The Loaded handler can also submit the
 * form once when IsAutoLogin is set.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.Desktop
{
    /// <summary>
    /// User interface offering login to a remote machine
    /// </summary>
    public partial class DesktopLoginUI : UserControl
    {
        /// <summary>
        /// OnLogin receives the SingleLoginUserVO built by btnLogin_Click, and OnClose is raised
        /// with null from Cancel.
        /// </summary>
        public event EventHandlerEx OnLogin;
        public event EventHandlerEx OnClose;

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, so this flag keeps
        /// fields from being refilled and Click handlers from being attached twice.
        /// </summary>
        private bool isInit = false;
        private MachineInfo server;

        private bool isAutoLogin = false;
        /// <summary>
        /// Read only inside the Loaded handler, so it has an effect only if set before the control
        /// loads.
        /// </summary>
        public bool IsAutoLogin
        {
            get { return isAutoLogin; }
            set
            {
                if (isAutoLogin != value)
                {
                    isAutoLogin = value;
                }
            }
        }

        public DesktopLoginUI(MachineInfo param)
        {
            InitializeComponent();
            server = param.JsonCopy<MachineInfo>();
            if (server.ServerOS == OSType.ePLANTFORM_WINDOWS)
            {
                // A port of zero or less becomes the protocol default (Windows 0 becomes 3389,
                // Linux -1 becomes 22), while a positive port is kept; any other OS keeps its port
                // unchanged.
                server.Port = server.Port <= 0 ? 3389 : server.Port;
                chkDrive.Visibility = Visibility.Visible;
            }
            else if (server.ServerOS == OSType.ePLANTFORM_LINUX)
            {
                server.Port = server.Port <= 0 ? 22 : server.Port;
                chkDrive.Visibility = Visibility.Hidden;
            }
            this.Loaded += new RoutedEventHandler(DesktopLoginUI_Loaded);
        }

        private void DesktopLoginUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
                return;
            isInit = true;

            // A saved user replaces the port, name and password, so its port wins over the default
            // chosen in the constructor.
            SingleLoginUserVO lastUser = DesktopUserHelper.GetLoginUser(server.newMachineId);
            if (lastUser != null)
            {
                server.Port = lastUser.Port;
                server.userName = lastUser.UserName;
                server.password = lastUser.PassWord;
            }

            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                cmbIP.Visibility = System.Windows.Visibility.Visible;
                txtIP.Visibility = System.Windows.Visibility.Hidden;

                List<String> lstIp = new List<String>();

                // The list gets mIp first, then ip if it differs after trimming, and the saved IP
                // goes at the front if it is not already present; for mIp "a", ip "b" and saved
                // "c" the list is [c, a, b].
                if (server.mIp.Trim() == server.ip.Trim())
                {
                    lstIp.Add(server.mIp);
                }
                else
                {
                    lstIp.Add(server.mIp);
                    lstIp.Add(server.ip);
                }
                if (lastUser != null && !lstIp.Contains(lastUser.ip))
                {
                    lstIp.Insert(0, lastUser.ip);
                }
                cmbIP.ItemsSource = lstIp;

                if (lastUser != null)
                {
                    // This selection always finds a match, because the saved IP was added to the
                    // list above if it was missing.
                    cmbIP.SelectedItem = lastUser.ip;
                    chkRemeber.IsChecked = true;
                    chkDrive.IsChecked = lastUser.AllowDrives;
                }
                else
                {
                    cmbIP.SelectedIndex = 0;
                    chkRemeber.IsChecked = false;
                    chkDrive.IsChecked = true;
                }
                chkRemeber.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                txtIP.Text = server.ip;
                // With no saved user, drive sharing defaults to checked.
                chkDrive.IsChecked = lastUser != null ? lastUser.AllowDrives : true;
            }

            txtPort.Text = server.Port.ToString();
            txtUserName.Text = server.userName;
            txtPwd.Password = server.password;

            // The handlers are attached here, behind the isInit guard, so each click raises
            // OnLogin at most once.
            btnLogin.Click += new RoutedEventHandler(btnLogin_Click);
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

            if (!IsAutoLogin)
                return;

            if (Resource.LoginMode == eLoginMode.Single)
            {
                // Auto login goes through the normal click path, so it submits what the controls
                // now show and runs the same field checks.
                if (!string.IsNullOrEmpty(server.ip) && !string.IsNullOrEmpty(server.Port.ToString()) && !string.IsNullOrEmpty(server.userName) && !string.IsNullOrEmpty(server.password))

                    btnLogin_Click(btnLogin, new RoutedEventArgs());
            }

            else if (Resource.LoginMode == eLoginMode.Cloud)
            {
                // Cloud mode reads the address from the combo box, so auto login needs a
                // selection.
                if (cmbIP.SelectedItem == null)
                    return;
                if (!string.IsNullOrEmpty(server.Port.ToString()) && !string.IsNullOrEmpty(server.userName) && !string.IsNullOrEmpty(server.password))
                    btnLogin_Click(btnLogin, new RoutedEventArgs());
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (Resource.LoginMode == eLoginMode.Single)
            {
                // Only Single mode has a typed address to check; Cloud takes the combo box
                // value.
                if (string.IsNullOrEmpty(txtIP.Text.Trim()))
                {
                    txtIP.Focus();
                    return;
                }
            }
            int port;
            // Fields are checked in order: IP (Single mode only), port, user name, password. The
            // first field that fails gets focus and nothing is raised.
            if (string.IsNullOrEmpty(txtPort.Text.Trim()) || !int.TryParse(txtPort.Text.Trim(), out port))
            {
                txtPort.Focus();
                return;
            }
            if (string.IsNullOrEmpty(txtUserName.Text))
            {
                txtUserName.Focus();
                return;
            }
            if (string.IsNullOrEmpty(txtPwd.Password))
            {
                txtPwd.Focus();
                return;
            }

            // With no subscriber the method returns before building the result.
            if (OnLogin == null)
                return;

            SingleLoginUserVO node = new SingleLoginUserVO()
            {
                machineId = server.newMachineId,
                Port = port,
                UserName = txtUserName.Text,
                PassWord = txtPwd.Password,
                IsRember = chkRemeber.IsChecked.Value,
                AllowDrives = chkDrive.IsChecked.Value
            };
            if (Resource.LoginMode == eLoginMode.Single)
            {
                node.ip = txtIP.Text;
            }
            else
            {
                // Cloud mode takes the combo box's displayed text as the address.
                node.ip = cmbIP.Text;
            }
            OnLogin(node);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (OnClose != null)
                OnClose(null);
        }
    }
}
