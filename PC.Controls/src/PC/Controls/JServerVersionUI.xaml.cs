/*
 * Shows a server's current version, checks for a newer one and asks that server to update,
 * switching between panels for offline, checking, new-version and updating states. A
 * ServerVersionViewModel made per machine id holds the versions and the updating flag. Messenger
 * registrations are made on each Loaded and removed on Unloaded. Notifications for this machine
 * redraw the panels on the Dispatcher. `setContentUI` picks the view, and the first time it finds
 * the server online it starts a version check instead of drawing.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using PC.Common;
using System;

namespace PC.Controls
{
    public partial class JServerVersionUI : UserControl
    {
        /// <summary>
        /// Guards only the button wiring; registrations and the redraw run on every Loaded.
        /// </summary>
        bool isInit = false;
        string machineId = null;
        /// <summary>
        /// Made in the constructor and remade in setContentUI if it is still null.
        /// </summary>
        ServerVersionViewModel tmp_vm = null;
        public JServerVersionUI(string machineId)
        {
            InitializeComponent();

            this.machineId = machineId;
            this.tmp_vm = ServerVersionViewModel.CreateInstance(machineId);

            this.Loaded += new RoutedEventHandler(JServerVersionUI_Loaded);
            this.Unloaded += new RoutedEventHandler(JServerVersionUI_Unloaded);
        }

        /// <summary>
        /// Runs on every Loaded because Unloaded removes the registrations, so each return to the
        /// visual tree must add them again.
        /// </summary>
        private void JServerVersionUI_Loaded(object sender, RoutedEventArgs e)
        {
            // In CENTER login mode, status changes arrive as UPDATE_LOGIN_CENTER_STATUS; otherwise
            // they arrive as UPDATE_SERVER_STATUS.
            if (Resource.LoginMode == eLoginMode.CENTER)
            {
                IMessengerEx.Register<NotificationMessage>(machineId, this, eNotifyType.UPDATE_LOGIN_CENTER_STATUS, OnServerOffLine);
            }
            else
            {
                IMessengerEx.Register<NotificationMessage>(machineId, this, eNotifyType.UPDATE_SERVER_STATUS, OnServerOffLine);
            }

            IMessengerEx.Register<NotificationMessage>(machineId, this, eNotifyType.CHECK_SERVER_VERSION_COMPLETED, OnCheckServerVersionCompleted);

            IMessengerEx.Register<NotificationMessage>(machineId, this, eNotifyType.UPDATE_SERVER_VERSION_COMPLETED, OnServerSendUpdtCompleted);

            if (isInit)
            {
                setContentUI();
            }
            else
            {
                isInit = true;

                this.btnCheckUpdt.Click-=new RoutedEventHandler(btnCheckUpdt_Click);
                this.btnCheckUpdt.Click += new RoutedEventHandler(btnCheckUpdt_Click);

                this.btnUpdtVer.Click-=new RoutedEventHandler(btnUpdtVer_Click);
                this.btnUpdtVer.Click += new RoutedEventHandler(btnUpdtVer_Click);

                setContentUI();
            }
        }

        /***********************************事件处理***********************************/

        private bool isFirstInit = true;
        /// <summary>
        /// Shows the checking panel with the mask, then asks the view model for the newest version
        /// over RPC.
        /// </summary>
        private void btnCheckUpdt_Click(object sender, RoutedEventArgs e)
        {
            this.setGetVersionUI();

            // The callback may come from another thread, so the redraw is sent to the Dispatcher.
            // A failed check redraws too, so the check button comes back for a retry.
            tmp_vm.GetNewVersionByRPCAsync((JResult tmp_callback_result) =>
            {
                this.Dispatcher.BeginInvoke(new Action(()=>
                {
                    this.setContentUI();
                }));
            });
        }

        /// <summary>
        /// Delay passed to Resource.ThreadSleep before the new-version panel comes back after a
        /// failed update request.
        /// </summary>
        const int SleepCount = 1500;

        /// <summary>
        /// Asks for confirmation, naming the new version; in LOCAL login mode the prompt also tells
        /// the user to log in again after the update.
        /// </summary>
        private void btnUpdtVer_Click(object sender, RoutedEventArgs e)
        {
            string tmp_msg = string.Format("服务端存在新版本：{0}，是否立即更新？", tmp_vm.NewVersion);
            string tmp_msg_ext = "服务端更新过程中会断开与客户端的连接";
            if (Resource.LoginMode == eLoginMode.LOCAL)
            {
                tmp_msg_ext += "，请等待服务器端更新完成后重新登录";
            }
            tmp_msg_ext += "。";
            if (PC.Common.MessageBox.Show(Resource.GetWindow(this), tmp_msg, tmp_msg_ext, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }

            this.panelNewVer.Visibility = Visibility.Collapsed;
            this.panelChking.Visibility = Visibility.Visible;

            this.txtMsg.Text = "正在发送更新通知...";
            this.jLoading1.ShowMask = true;

            // On success nothing changes here; the "sending" panel stays until
            // UPDATE_SERVER_VERSION_COMPLETED switches to the updating view.
            tmp_vm.AsyncUpdtServer((JResult tmp_result) =>
            {
                if(tmp_result.Result)
                {
                    return;
                }

                this.jLoading1.ShowMask = false;
                this.txtMsg.Text = "异常：" + tmp_result.Message;
                // On failure the error text stays visible for SleepCount before the new-version
                // panel, with its update button, returns so the user can retry.
                Resource.ThreadSleep(SleepCount,()=>
                {
                    this.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        this.panelNewVer.Visibility = Visibility.Visible;
                        this.panelChking.Visibility = Visibility.Collapsed;
                    }));
                });
            });
        }

        /***********************************通知***********************************/

        private void OnServerOffLine(NotificationMessage notify)
        {
            // Any status notification for this machine, whatever its content, switches to the
            // offline view; the id is compared inside the Dispatcher call.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (notify == null || notify.Notification != this.machineId)
                    return;

                this.setOffLineUI();
            }));
        }

        /// <summary>
        /// A finished version check for this machine redraws through setContentUI, which shows the
        /// update button when a newer version exists.
        /// </summary>
        void OnCheckServerVersionCompleted(NotificationMessage notify)
        {
            if (notify == null || notify.Notification != machineId)
                return;

            this.Dispatcher.BeginInvoke(new Action(()=>
            {
                this.setContentUI();
            }));
        }

        /// <summary>
        /// Matching machine id switches to the updating view on the UI thread.
        /// </summary>
        private void OnServerSendUpdtCompleted(NotificationMessage notify)
        {
            if (notify.Notification != machineId)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(()=>
            {
                this.setUpdtUI();
            }));
        }


        /***********************************UI***********************************/

        void setContentUI()
        {
            // Order of checks: missing id or view model, then an update in progress, then missing
            // or not-online machine info, and only then the online view or the first check.
            if (string.IsNullOrEmpty(this.machineId))
            {
                this.setOffLineUI();
                return;
            }

            if (this.tmp_vm == null)
            {
                tmp_vm = ServerVersionViewModel.CreateInstance(machineId);
            }

            if (this.tmp_vm == null)
            {
                this.setOffLineUI();
                return;
            }

            // An update in progress outranks the online status, so a server that drops off while
            // updating still shows the updating view.
            if (tmp_vm.IsUpdting)
            {
                this.setUpdtUI();
                return;
            }

            MachineInfo tmp_info = Resource.GetMachineInfo(this.machineId);
            if (tmp_info == null)
            {
                setOffLineUI();
                return;
            }

            if (tmp_info.onlineStatus != (Int32)eOnLineStatus.Online)
            {
                setOffLineUI();
                return;
            }

            // After the first check has started, later redraws just show the cached versions.
            if (!this.isFirstInit)
            {
                this.setOnLineUI();
                return;
            }

            // isFirstInit is cleared right after the check starts, so its answer redraws the online
            // view.
            this.btnCheckUpdt_Click(null, new RoutedEventArgs());
            this.isFirstInit = false;
        }

        void setGetVersionUI()
        {
            this.panelNewVer.Visibility = Visibility.Collapsed;
            this.panelChking.Visibility = Visibility.Visible;
            this.txtMsg.Text = "正在检查新版本...";
            this.jLoading1.ShowMask = true;
        }
        /// <summary>
        /// Shows the current version and either the update button with the new version or the check
        /// button, never both.
        /// </summary>
        void setOnLineUI()
        {
            this.txtNowVersion.Text = tmp_vm.NowVersion;
            this.jLoading1.ShowMask = false;
            this.txtMsg.Text = string.Empty;

            this.panelChking.Visibility = Visibility.Collapsed;

            if (!tmp_vm.ExistNewVersion)
            {
                this.btnUpdtVer.Visibility = Visibility.Collapsed;
                this.btnCheckUpdt.Visibility = Visibility.Visible;
            }
            else
            {
                this.txtNewVersion.Text = this.tmp_vm.NewVersion;
                this.btnUpdtVer.Visibility = Visibility.Visible;
                this.btnCheckUpdt.Visibility = Visibility.Collapsed;
            }
            this.panelNewVer.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Hides both panels and the mask, leaving no action available.
        /// </summary>
        void setOffLineUI()
        {
            this.panelNewVer.Visibility = Visibility.Collapsed;
            this.panelChking.Visibility = Visibility.Collapsed;
            this.jLoading1.ShowMask = false;
            this.txtMsg.Text = string.Empty;
        }
        /// <summary>
        /// Keeps the mask up with the updating text; it is left only by a later redraw.
        /// </summary>
        void setUpdtUI()
        {
            this.txtMsg.Text = "正在升级新版本...";
            this.jLoading1.ShowMask = true;
            this.panelNewVer.Visibility = Visibility.Collapsed;
            this.panelChking.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Both status types are removed because which one was registered depends on the login mode
        /// at load time.
        /// </summary>
        private void JServerVersionUI_Unloaded(object sender, RoutedEventArgs e)
        {
            IMessengerEx.Unregister(machineId, this, eNotifyType.UPDATE_SERVER_STATUS);
            IMessengerEx.Unregister(this.machineId, this, eNotifyType.UPDATE_LOGIN_CENTER_STATUS);
            IMessengerEx.Unregister(this.machineId, this, eNotifyType.CHECK_SERVER_VERSION_COMPLETED);
            IMessengerEx.Unregister(this.machineId, this, eNotifyType.UPDATE_SERVER_VERSION_COMPLETED);
        }
    }
}
