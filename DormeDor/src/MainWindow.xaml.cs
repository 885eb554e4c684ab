using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using PC.Common;
using MessageBox = PC.Common.MessageBox;

namespace DormeDor
{
    /// <summary>
    /// Main window after login. Direct mode shows the logged-in server's function menu and the
    /// page of the chosen entry; cloud mode shows the multi-server console. It receives the
    /// messages the view models send for the whole client.
    /// </summary>
    public partial class MainWindow : BaseMainWindow
    {
        private const string MessageKey = "SYVIZA-DORMEDOR-2015";

        private readonly MachineInfo server;

        private bool isRelogin = false;

        /// <summary>
        /// server is the logged-in server in direct mode, null in cloud mode.
        /// </summary>
        public MainWindow(MachineInfo server)
        {
            InitializeComponent();
            this.server = server;
            this.txtTitle.Text = YSClient.OEMConfig.Title;
            this.btnFeedback.Visibility = YSClient.OEMConfig.ShowReback ? Visibility.Visible : Visibility.Collapsed;
            this.Width = YSClient.ClockLockConfig.WindowSize.Width;
            this.Height = YSClient.ClockLockConfig.WindowSize.Height;

            this.notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetEntryAssembly().Location),
                Text = YSClient.OEMConfig.Title,
                Visible = true,
                ContextMenu = new System.Windows.Forms.ContextMenu(new[]
                {
                    new System.Windows.Forms.MenuItem("退出", (s, e) => { this.Show(); this.Close(); })
                })
            };
            this.notifyIcon.DoubleClick += (s, e) => { this.Show(); this.Activate(); };
            this.tmp_client_version_vm = ClientVersionViewModel.CreateInstance();

            IMessengerEx.Register(MessageKey, this, eNotifyType.RecMessageNotify, OnRecMessageNotify);
            IMessengerEx.Register(MessageKey, this, eNotifyType.SignleOffLine, OnSignleOffLine);
            IMessengerEx.Register(MessageKey, this, eNotifyType.SignleOnLine, OnSignleOnLine);
            IMessengerEx.Register(MessageKey, this, eNotifyType.SignleDisconnnet, OnSignleDisconnnet);
            IMessengerEx.Register(MessageKey, this, eNotifyType.SignleLoginFail, OnSignleLoginFail);
            IMessengerEx.Register(MessageKey, this, eNotifyType.CloudDisconnect, OnCloudDisconnect);
            IMessengerEx.Register(MessageKey, this, eNotifyType.ClientCheckUpdtCompletedNotify, OnClientCheckUpdtCompleted);
            IMessengerEx.Register(MessageKey, this, eNotifyType.ClientExecUpdtBeginNotify, OnClientExecUpdtBegin);
            IMessengerEx.Register(MessageKey, this, eNotifyType.ClientExecUpdtCompletedNotify, OnClientExecUpdtCompleted);
            IMessengerEx.Register(MessageKey, this, eNotifyType.POPUPDIALOG, OnPopupDialog);

            if (server == null)
            {
                this.gridSingle.Visibility = Visibility.Collapsed;
                YSCloudLogin.CreateInstance().OnLoginDisconnect += (s, msg) => this.Relogin(msg as string);
                this.panelCloud.Child = new MultiManage();
            }
            else
            {
                this.txtTitle.Text += " - " + server.name;
                this.txtStatus.Text = "在线";
                this.lstMenus.ItemsSource = FuncMeunViewModel.CreateInstance(server.newMachineId).Menus;
                // The server's version, with its check and update (003's JServerVersionUI).
                this.panelVersion.Content = new PC.Controls.JServerVersionUI(server.newMachineId);
                // Starts the alert polling of the server; its alerts come back as RecMessageNotify.
                ServerNotifyViewModel.CreateInstance(server.newMachineId);
            }

            this.SourceInitialized += (s, e) => this.AddHook();
            this.SizeChanged += (s, e) => IMessengerEx.Send(new NotificationMessage(this, e.NewSize, MessageKey), eNotifyType.WindowSizeChangeNotify);
            this.Loaded += (s, e) => this.tmp_client_version_vm.getNewClientVer();
        }

        /// <summary>
        /// The page for one function-menu entry of a server, used by the main window and by
        /// WinManageServer; null for an entry with no page in the build.
        /// </summary>
        public static UIElement GetFuncPage(eFuncType type, string machineId)
        {
            switch (type)
            {
                case eFuncType.LogManage:
                    return Resource.LoginMode == eLoginMode.Cloud ? (UIElement)new DormeDor.Log.MultiLog() : new DormeDor.Log.SingleLog(machineId);
                case eFuncType.System_Protect_Login:
                    return new DormeDor.LoginProtect.MainUI(machineId);
                case eFuncType.Monitor_System:
                    return new DormeDor.Monitor.SystemEx.MainUI(machineId);
                case eFuncType.Monitor_Web:
                    return new DormeDor.Monitor.Web.MainUI(machineId);
                case eFuncType.HomePage:
                    // The server page with the often-used functions (OftenFunViewModel) beside it.
                    var tmp_menu_vm = FuncMeunViewModel.CreateInstance(machineId);
                    return GetFuncListPage(OftenFunViewModel.CreateInstance(machineId).FuncMenus.Select(A => tmp_menu_vm.GetMeunByType(A.FuncType)), machineId, new DormeDor.ServerPage.Page_S0_TorbeTo(machineId));
                case eFuncType.Web_TorbeToServerPage:
                    return new DormeDor.ServerPage.Page_S0_TorbeTo(machineId);
                case eFuncType.SystemProtectEx:
                    return GetFuncListPage(FuncMeunViewModel.CreateInstance(machineId).getSysProtectMeuns(), machineId, null);
                case eFuncType.ToolBox:
                    return GetFuncListPage(FuncMeunViewModel.CreateInstance(machineId).getToolBoxMeuns(), machineId, null);
                case eFuncType.ProcessEx:
                    return new DormeDor.ProcessEx.Protect.MainSettingUI(machineId);
                case eFuncType.Web_Security:
                    return new DormeDor.Web.Security.MainUI(machineId);
                case eFuncType.Web_Redirect:
                case eFuncType.Web_Flow_CC:
                case eFuncType.Web_WordFilter:
                case eFuncType.Web_Flow_Leech:
                case eFuncType.Web_Flow_MultiDown:
                case eFuncType.ToolBox_User_CDN:
                case eFuncType.Web_High:
                    // The other 应用防护 features open as their tab of the toolbox.
                    (DialogViewModel.CreateViewModel(machineId, typeof(DormeDor.ProcessEx.Protect.MainViewModel)) as DormeDor.ProcessEx.Protect.MainViewModel).RequestFuncType = type;
                    return new DormeDor.ProcessEx.Protect.MainSettingUI(machineId);
                case eFuncType.Opt_ServerLeak:
                    return new DormeDor.ToolBox.OptLeak.MainUI(machineId);
                case eFuncType.Web_AntiTamper:
                    return new DormeDor.Web.AntiTamper.MainUI(machineId);
                case eFuncType.Web_AntiTamperFileMonitor:
                    return new DormeDor.Web.AntiTamperFileMonitor.MainUI(machineId);
                case eFuncType.ToolBox_ip_white_black_list:
                    return new PC.Controls.JIPBlackWhiteListUI(machineId);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A page for an entry that groups others (系统防护, 工具箱, the home page's often-used
        /// functions): the entries on the left and the chosen entry's page beside them.
        /// </summary>
        private static UIElement GetFuncListPage(IEnumerable<FuncMeunVO> menus, string machineId, UIElement firstPage)
        {
            Grid tmp_grid = new Grid();
            tmp_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(160) });
            tmp_grid.ColumnDefinitions.Add(new ColumnDefinition());
            ListBox tmp_list = new ListBox { DisplayMemberPath = "FuncName", ItemsSource = menus.Where(A => A != null).ToList() };
            Border tmp_content = new Border { Child = firstPage };
            Grid.SetColumn(tmp_content, 1);
            tmp_list.SelectionChanged += (s, e) =>
            {
                FuncMeunVO menu = tmp_list.SelectedItem as FuncMeunVO;
                tmp_content.Child = menu == null ? firstPage : GetFuncPage(menu.FType, machineId);
            };
            tmp_grid.Children.Add(tmp_list);
            tmp_grid.Children.Add(tmp_content);
            return tmp_grid;
        }

        private void lstMenus_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FuncMeunVO menu = this.lstMenus.SelectedItem as FuncMeunVO;
            this.panelContent.Child = menu == null ? null : GetFuncPage(menu.FType, this.server.newMachineId);
        }

        private void BgTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnSetting_Click(object sender, RoutedEventArgs e)
        {
            new JSingleSettingUI().ShowDialog("客户端设置");
        }

        private void btnFeedback_Click(object sender, RoutedEventArgs e)
        {
            new PC.Controls.JFeedback().ShowDialog("意见反馈");
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Close mode "0" asks how to close (003's JSingleCloseModeUI: close, or log in again);
        /// any other mode hides to the tray.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (YSClient.ClockLockConfig.CloseMode == "0")
            {
                PC.Controls.JSingleCloseModeUI tmp_view = new PC.Controls.JSingleCloseModeUI();
                if (tmp_view.ShowSubDialog("关闭", this) != true)
                {
                    return;
                }
                if (tmp_view.IsResetLogin)
                {
                    this.Relogin(null);
                    return;
                }
                this.CloseEx();
                return;
            }
            this.Hide();
        }

        protected override void OnClosed(EventArgs e)
        {
            this.RemoveHook();
            this.notifyIcon.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Shows the message, then starts a new client (with its login window) and closes this
        /// one; only the first request counts.
        /// </summary>
        private void Relogin(string msg)
        {
            if (this.isRelogin)
            {
                return;
            }
            this.isRelogin = true;
            YSClient.RunClient(msg);
        }

        private void OnRecMessageNotify(NotificationMessage notify)
        {
            // "不显示提示" keeps receiving alerts without the popup.
            if (YSClient.NotifyMode == eRecNotifyMode.RecNotNotify)
            {
                return;
            }
            WindowHelper.ShowWinSingleMessageNotify(notify.Target);
        }

        /// <summary>
        /// Target names the page, Notification the server. The page reads the server from its
        /// BaseWindow, so it gets a window of its own; JWebSettingUI itself refuses a module it
        /// has no settings for.
        /// </summary>
        private void OnPopupDialog(NotificationMessage notify)
        {
            // 014's white-list button names POP_MICROPC_PROTECT, the module pages of 009 their module.
            eFuncType type = (eFuncType)notify.Target;
            type = type == eFuncType.POP_MICROPC_PROTECT ? eFuncType.Web_Security : type;
            this.Dispatcher.BeginInvoke(new Action(() => new BaseWindow
            {
                machineId = notify.Notification,
                Owner = this,
                Title = "白名单设置",
                Width = 500,
                Height = 450,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new JWebSettingUI { WebFuncType = type }
            }.ShowDialog()));
        }

        private void OnSignleOffLine(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() => this.txtStatus.Text = "离线，正在重新连接..."));
        }

        private void OnSignleOnLine(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() => this.txtStatus.Text = "在线"));
        }

        private void OnSignleDisconnnet(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() => this.Relogin("与服务器的连接已断开，请重新登录。")));
        }

        private void OnSignleLoginFail(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                MessageBox.Show(this, "登录失败", notify.Target is ECR ? (notify.Target as ECR).Desc() : notify.Notification)));
        }

        private void OnCloudDisconnect(NotificationMessage notify)
        {
            HttpsResult result = notify.Target as HttpsResult;
            this.Dispatcher.BeginInvoke(new Action(() =>
                this.Relogin(result == null || string.IsNullOrEmpty(result.errormeg) ? "与云中心的连接已断开，请重新登录。" : result.errormeg)));
        }

        private void OnClientCheckUpdtCompleted(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!this.tmp_client_version_vm.ExistNewVersion)
                {
                    return;
                }
                string tmp_msg = string.Format("客户端存在新版本：{0}，是否立即更新？", this.tmp_client_version_vm.NewVersion);
                if (MessageBox.Show(this, tmp_msg, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    this.tmp_client_version_vm.UpdtClientAsync();
                }
            }));
        }

        private void OnClientExecUpdtBegin(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() => this.txtStatus.Text = "客户端更新中..."));
        }

        /// <summary>
        /// Target is whether the updater ran; the updated client is started in place of this one.
        /// </summary>
        private void OnClientExecUpdtCompleted(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (notify.Target is bool && (bool)notify.Target)
                {
                    this.Relogin("客户端更新完成，将重新启动。");
                    return;
                }
                this.txtStatus.Text = string.Empty;
                MessageBox.Show(this, "客户端更新失败");
            }));
        }
    }
}
