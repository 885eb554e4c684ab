using System;
using System.Windows;
using System.Windows.Controls;
using DormeDor;
using PC.Common;
using MessageBox = PC.Common.MessageBox;

namespace PC.Login
{
    /// <summary>
    /// Login to one server (direct) or to the cloud centre. A successful login opens the main
    /// window and closes this one; the remembered logins fill the address and account lists.
    /// </summary>
    public partial class WinLogin : Window
    {
        /// <summary>
        /// Kept so that both handlers can be detached from this same instance after success or
        /// failure.
        /// </summary>
        private MainSingleViewModel single_vm;

        public WinLogin()
        {
            InitializeComponent();
            this.Title = YSClient.OEMConfig.Title;
            this.tabCloud.Visibility = YSClient.OEMConfig.ShowCloudLogin ? Visibility.Visible : Visibility.Collapsed;
            this.txtRegister.Visibility = YSClient.OEMConfig.ShowLoginRegister ? Visibility.Visible : Visibility.Collapsed;
            this.cmbServer.ItemsSource = SingleUserHelper.GetAllUsers();
            this.cmbServer.SelectedIndex = 0;
            this.cmbCloudUser.ItemsSource = CloudUserHelper.GetAllUsers();
            this.cmbCloudUser.SelectedIndex = 0;
            this.Loaded += WinLogin_Loaded;
        }

        private void WinLogin_Loaded(object sender, RoutedEventArgs e)
        {
            // The intranet flag asks for the cloud-centre address; config.xml is read once per
            // process, so the client restarts to use the new one.
            if (YSClient.OEMConfig.ShowCloudLogin && YSClient.JudgeIsIntranet()
                && new WinSetCloudCenterAd { Owner = this }.ShowDialog() == true)
            {
                YSClient.RunClient("云中心地址已修改，客户端将重新启动。");
            }
        }

        private void cmbServer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Typed text that matches no remembered login leaves SelectedItem null, and the fields
            // keep what they hold.
            SingleLoginUserVO user = this.cmbServer.SelectedItem as SingleLoginUserVO;
            if (user == null)
            {
                return;
            }
            this.txtUser.Text = user.UserName;
            this.txtPwd.Password = user.PassWord;
            this.txtPwdAgain.Password = user.PasswordAgain;
            this.chkRemember.IsChecked = user.IsRember;
        }

        private void cmbCloudUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CloudLoginUserVO user = this.cmbCloudUser.SelectedItem as CloudLoginUserVO;
            if (user == null)
            {
                return;
            }
            this.txtCloudPwd.Password = user.PassWord;
            this.chkCloudRemember.IsChecked = user.IsRember;
        }

        /// <summary>
        /// Empty fields go to the agent like any other, which refuses them with its own message.
        /// </summary>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Set before connecting, because Resource.GetMachineInfo and getAllServers choose the
            // single-server or the cloud list by this mode.
            Resource.LoginMode = eLoginMode.Single;
            this.jLoading.ShowMask = true;
            string address = this.cmbServer.Text.Trim();
            this.single_vm = MainSingleViewModel.CreateInstance(address);
            this.single_vm.OnConnectSuccess += single_vm_OnConnectSuccess;
            this.single_vm.OnConnectFail += single_vm_OnConnectFail;
            this.single_vm.Connect(address.ConvertToHids(), this.txtUser.Text, this.txtPwd.Password, this.txtPwdAgain.Password);
        }

        /// <summary>
        /// Raised on a worker thread with the logged-in server.
        /// </summary>
        private void single_vm_OnConnectSuccess(object sender, object param)
        {
            // Marshalled to the UI thread, because the window, the saved logins and the main
            // window are touched here.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Detached before anything else, so a retry starts with one handler of each kind.
                this.DetachSingle();
                MachineInfo server = param as MachineInfo;
                // The login is saved whatever the remember box says; the box's state goes into
                // IsRember.
                SingleUserHelper.SaveUser(new SingleLoginUserVO
                {
                    machineId = server.newMachineId,
                    full_ip = string.Format("{0}:{1}", server.ip, server.Port),
                    ip = server.ip,
                    Port = server.Port,
                    UserName = server.userName,
                    PassWord = server.password,
                    PasswordAgain = server.passwordAgain,
                    IsRember = this.chkRemember.IsChecked == true,
                    CreateTime = DateTime.Now,
                    ServerOS = server.ServerOS
                });
                ClientLog.UploadLoginLogToCloudCenter(server.userName, server.newMachineId);
                this.ShowMainWindow(server);
            }));
        }

        /// <summary>
        /// Raised with the error code (ECR) or the error text.
        /// </summary>
        private void single_vm_OnConnectFail(object sender, object param)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.DetachSingle();
                this.jLoading.ShowMask = false;
                // An ECR shows its own description; any other payload is shown as text, and a
                // payload that is not a string shows as null.
                MessageBox.Show(this, "登录失败", param is ECR ? (param as ECR).Desc() : param as string);
            }));
        }

        private void DetachSingle()
        {
            this.single_vm.OnConnectSuccess -= single_vm_OnConnectSuccess;
            this.single_vm.OnConnectFail -= single_vm_OnConnectFail;
        }

        private void btnCloudLogin_Click(object sender, RoutedEventArgs e)
        {
            Resource.LoginMode = eLoginMode.Cloud;
            this.jLoading.ShowMask = true;
            YSCloudLogin cloud_login = YSCloudLogin.CreateInstance();
            // Removing before adding keeps one handler per event when a later click gets the same
            // instance back.
            cloud_login.OnLoginSuccess -= cloud_login_OnLoginSuccess;
            cloud_login.OnLoginSuccess += cloud_login_OnLoginSuccess;
            cloud_login.OnLoginFail -= cloud_login_OnLoginFail;
            cloud_login.OnLoginFail += cloud_login_OnLoginFail;
            cloud_login.Connect(this.cmbCloudUser.Text.Trim(), this.txtCloudPwd.Password);
        }

        /// <summary>
        /// Raised on the UI thread once Resource.LoginCloudUser is filled.
        /// </summary>
        private void cloud_login_OnLoginSuccess(object sender, object param)
        {
            // These removals reach the handlers only if CreateInstance returns the instance used
            // in btnCloudLogin_Click.
            YSCloudLogin.CreateInstance().OnLoginSuccess -= cloud_login_OnLoginSuccess;
            YSCloudLogin.CreateInstance().OnLoginFail -= cloud_login_OnLoginFail;
            string user_name = this.cmbCloudUser.Text.Trim();
            var users = CloudUserHelper.GetAllUsers();
            // Replaces any earlier entry for this account, so each user name is stored once, with
            // the newest password and choice.
            users.RemoveAll(A => A.UserName == user_name);
            users.Add(new CloudLoginUserVO
            {
                UserName = user_name,
                PassWord = this.txtCloudPwd.Password,
                IsRember = this.chkCloudRemember.IsChecked == true,
                CreateTime = DateTime.Now
            });
            CloudUserHelper.SaveAllUsers(users);
            ClientLog.UploadLoginLogToCloudCenter(Resource.LoginCloudUser.userid, null);
            ClientLog.UploadOfflineLog();
            // There is no single server in cloud mode.
            this.ShowMainWindow(null);
        }

        private void cloud_login_OnLoginFail(object sender, object param)
        {
            // The handlers stay attached here; the next click removes them and adds them again.
            this.jLoading.ShowMask = false;
            MessageBox.Show(this, "登录失败", param as string);
        }

        /// <summary>
        /// The main window takes over as Application.MainWindow before this window closes, so
        /// closing the login window does not end the program.
        /// </summary>
        private void ShowMainWindow(MachineInfo server)
        {
            YSClient.getNotifyMode();
            MainWindow main = new MainWindow(server);
            Application.Current.MainWindow = main;
            main.Show();
            this.Close();
        }

        private void linkRegister_Click(object sender, RoutedEventArgs e)
        {
            YSClient.OEMConfig.RegisterUrl.OpenBrower();
        }

        private void linkForgetPassword_Click(object sender, RoutedEventArgs e)
        {
            YSClient.OEMConfig.ForgetPasswordUrl.OpenBrower();
        }
    }
}
