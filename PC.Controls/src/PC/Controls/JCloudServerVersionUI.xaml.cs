/*
 * Shows the current and available versions of the server set in MachineId, and lets the user start
 * a server update. On Loaded it gets a ServerVersionViewModel for that machine and registers
 * messenger handlers for three notifications: version check completed, update sent, and server
 * offline. Unloaded unregisters those handlers and clears the view model. Each handler runs on the
 * Dispatcher and ignores notifications whose Notification text is not this MachineId. setContentUI
 * picks the offline, updating or online state, and each state method toggles the same three
 * elements and the loading mask.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using PC.Common;

namespace PC.Controls
{
    public partial class JCloudServerVersionUI : UserControl
    {
        public string MachineId
        {
            get { return (string)GetValue(MachineIdProperty); }
            set { SetValue(MachineIdProperty, value); }
        }
        /// <summary>
        /// Loaded reads this value, so it must be set before the control loads; if it is empty,
        /// Loaded stops before tmp_vm is created.
        /// </summary>
        public static readonly DependencyProperty MachineIdProperty =
            DependencyProperty.Register("MachineId", typeof(string), typeof(JCloudServerVersionUI));

        /// <summary>
        /// Set after a load that passed the MachineId check and reset by Unloaded, so a second
        /// Loaded without an Unloaded between them does not register the handlers again.
        /// </summary>
        private bool isInit = false;

        private PC.Common.ServerVersionViewModel tmp_vm;

        private string message_recipient_key;

        /// <summary>
        /// MachineId captured at the last successful load, so Unloaded unregisters under the same
        /// id the handlers were registered with.
        /// </summary>
        private string id;

        public JCloudServerVersionUI()
        {
            InitializeComponent();

            // Every instance builds the same key, and Register and Unregister both receive it, so
            // the two calls match.
            this.message_recipient_key = string.Format("{0}_{1}", this.GetType().FullName, "SYVIZA-DORMEDOR-2015");

            // Hooked in the constructor, so the click handler is attached once per instance no
            // matter how often the control loads.
            this.btnNewVer.Click += new RoutedEventHandler(this.btnUpdtVer_Click);

            this.Loaded += new RoutedEventHandler(this.JCloudServerVersionUI_Loaded);
            this.Unloaded += new RoutedEventHandler(this.JCloudServerVersionUI_Unloaded);
        }

        private void JCloudServerVersionUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.MachineId))
            {
                return;
            }
            this.id = this.MachineId;
            // A view model is requested on every load that passes the check, including a reload
            // after Unloaded has cleared the previous one.
            this.tmp_vm = PC.Common.ServerVersionViewModel.CreateInstance(MachineId);

            // Handlers are registered once per load; Unloaded resets isInit.
            if (!this.isInit)
            {
                PC.Common.IMessengerEx.Register(this.MachineId, this.message_recipient_key, eNotifyType.CheckServerVersionCompleted, OnCheckServerVersionCompleted);
                PC.Common.IMessengerEx.Register(this.MachineId, this.message_recipient_key, eNotifyType.ServerSendUpdtCompleted, OnServerSendUpdtCompleted);
                PC.Common.IMessengerEx.Register(this.MachineId, this.message_recipient_key, eNotifyType.ServerOffLine, OnCloudServerOffLine);
            }
            this.isInit = true;

            this.setContentUI();
        }

        private void JCloudServerVersionUI_Unloaded(object sender, RoutedEventArgs e)
        {
            PC.Common.IMessengerEx.Unregister(this.id, this.message_recipient_key, eNotifyType.CheckServerVersionCompleted);
            PC.Common.IMessengerEx.Unregister(this.id, this.message_recipient_key, eNotifyType.ServerSendUpdtCompleted);
            PC.Common.IMessengerEx.Unregister(this.id, this.message_recipient_key, eNotifyType.ServerOffLine);
            this.isInit = false;

            // Clears the ServerVersionViewModel entry for this machine by type; the next Loaded
            // calls CreateInstance again.
            PC.Common.DialogViewModel.ClearViewModel(MachineId, typeof(PC.Common.ServerVersionViewModel));
        }

        private void btnUpdtVer_Click(object sender, RoutedEventArgs e)
        {
            string tmp_msg = string.Format("服务端存在新版本：{0}，是否立即更新？", this.tmp_vm.NewVersion);
            string tmp_msg2 = "服务端更新过程中会断开与客户端的连接。";
            // Cancel leaves the view untouched. On OK, the updating state and mask are shown
            // before the asynchronous call starts.
            if (PC.Common.MessageBox.Show(Application.Current.MainWindow, tmp_msg, tmp_msg2, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            this.setUpdtUI();
            tmp_vm.AsyncUpdtServer((tmp_result) =>
                {
                    // A failed result leaves the updating state on screen; only a successful one
                    // restores the content, marshalled to the UI thread through the Dispatcher.
                    if (!tmp_result.Result)
                    {
                        return;
                    }
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.setContentUI();
                    }));

                });
        }

        private void OnCheckServerVersionCompleted(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The machine check runs inside the dispatched action because reading the
                // MachineId dependency property needs the UI thread.
                if (notify.Notification != this.MachineId)
                {
                    return;
                }
                this.setContentUI();
            }));
        }
        private void OnServerSendUpdtCompleted(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (notify.Notification != this.MachineId)
                {
                    return;
                }
                this.setUpdtUI();
            }));
        }
        private void OnCloudServerOffLine(NotificationMessage notify)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (notify.Notification != this.MachineId)
                {
                    return;
                }
                this.setOffLineUI();
            }));
        }

        private void setContentUI()
        {
            // Version texts are refreshed before a state is chosen, so they are current even when
            // the offline or updating state wins.
            this.txtNowVersion1.Text = this.tmp_vm.NowVersion;
            this.txtNowVersion2.Text = this.tmp_vm.NowVersion;
            this.txtNowVersion3.Text = this.tmp_vm.NowVersion;
            this.txtNewVersion.Text = this.tmp_vm.NewVersion;
            // Online status is checked before IsUpdting, so an offline machine shows the offline
            // state even while an update is marked as running.
            PC.Common.MachineInfo tmp_machine = PC.Common.Resource.GetMachineInfo(MachineId);
            if (tmp_machine.onlineStatus != (int)eOnLineStatus.Online)
            {
                this.setOffLineUI();
                return;
            }
            if (this.tmp_vm.IsUpdting)
            {
                this.setUpdtUI();
                return;
            }
            this.setOnLineUI();
        }
        /// <summary>
        /// Online with no newer version shows only the current-version text; otherwise that text is
        /// hidden and the new-version button is shown.
        /// </summary>
        private void setOnLineUI()
        {
            this.jLoading1.ShowMask = false;
            if (!this.tmp_vm.ExistNewVersion)
            {
                this.btnNewVer.Visibility = Visibility.Collapsed;
                this.btnUpdting.Visibility = Visibility.Collapsed;
                this.txtNowVersion1.Visibility = Visibility.Visible;
                return;
            }
            this.txtNowVersion1.Visibility = Visibility.Collapsed;
            this.btnUpdting.Visibility = Visibility.Collapsed;
            this.btnNewVer.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Offline looks the same as online without a newer version: the text is visible, both
        /// buttons are hidden, and the mask is off.
        /// </summary>
        private void setOffLineUI()
        {
            this.jLoading1.ShowMask = false;
            this.btnNewVer.Visibility = Visibility.Collapsed;
            this.btnUpdting.Visibility = Visibility.Collapsed;
            this.txtNowVersion1.Visibility = Visibility.Visible;
        }
        private void setUpdtUI()
        {
            this.txtNowVersion1.Visibility = Visibility.Collapsed;
            this.btnNewVer.Visibility = Visibility.Collapsed;
            this.btnUpdting.Visibility = Visibility.Visible;
            this.jLoading1.ShowMask = true;
        }
    }
}
