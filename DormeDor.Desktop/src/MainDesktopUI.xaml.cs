/*
 * Keeps a fixed-size window that holds one tab per remote machine, each keyed by a TabItem.Tag set
 * to the machine's newMachineId. Outside single login mode it also holds a home tab
 * (JCloudDesktopUI) at index 0 with no Tag. SetServer is the entry point: it selects an existing
 * tab for the same machine, or creates a JWinDesktopUI or JLinuxDesktopUI tab according to the
 * machine's OS. Those controls report connection state back; the state is written to the
 * MachineInfo in each tab header and forwarded to the home tab, and their close events and the
 * per-tab close button remove tabs through server_item_close. Closing the window disconnects the
 * sessions and drops the messenger subscription taken in the constructor.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using PC.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DormeDor.Desktop
{
    public partial class MainDesktopUI : Window
    {
        /// <summary>
        /// When true, OnClosing skips its confirmation dialog; server_item_close sets it before
        /// closing the window once the last tab is gone.
        /// </summary>
        private bool isBaseClose = false;

        public bool IsBaseClose
        {
            get
            {
                return isBaseClose;
            }
            set
            {
                if (isBaseClose == value)
                {
                    return;
                }
                isBaseClose = value;
            }
        }

        public MainDesktopUI(MachineInfo tmp_server)
        {
            InitializeComponent();

            // Kept for the window's lifetime and unregistered with the same token and type in
            // OnClosing; the handler renames open tabs when a machine's info changes.
            IMessengerEx.Register("SYVIZA-DORMEDOR-2015", this, eNotifyType.CloudServerinfoChangeNotify, new Action<NotificationMessage>(OnCloudServerChangeNotify));

            this.AllowsTransparency = false;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStyle = System.Windows.WindowStyle.None;
            this.WindowState = System.Windows.WindowState.Normal;
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.ShowInTaskbar = true;
            // Minimum, maximum and actual size are all pinned to the primary work area, and with
            // no border and no resize mode the size cannot be changed; OnStateChanged also undoes
            // maximizing.
            this.MinWidth = Resource.PrimaryScreenWorkingArea.Width;
            this.MaxWidth = this.MinWidth;
            this.Width = this.MinWidth;
            this.MinHeight = Resource.PrimaryScreenWorkingArea.Height;
            this.MaxHeight = this.MinHeight;
            this.Height = this.MinHeight;

            var __icon = @"pack://application:,,,/Images/other/img_remote.png";
            // Loaded like the title image (JImage): a missing image leaves the window without an
            // icon instead of stopping it from opening.
            this.Icon = ImageSourceHelper.GetImageSource(__icon);
            this.img.ImageUrl = __icon;

            this.title.Text = this.Title = YSClient.OEMConfig.Title + " - 远程连接管理";
            this.btnMin.Click += (object e, RoutedEventArgs m) =>
            {
                this.WindowState = System.Windows.WindowState.Minimized;
            };
            this.btnClose.Click += (object e, RoutedEventArgs m) =>
            {
                this.Close();
            };
            // Single login mode has no home tab. Other modes insert the home tab first, so it sits
            // at index 0 before the first machine tab is added.
            if (Resource.LoginMode == eLoginMode.Single)
            {
                SetServer(tmp_server);
                return;
            }
            setCloudMainUI();
            SetServer(tmp_server);
        }

        private JCloudDesktopUI cloud_main_ui;
        private void setCloudMainUI()
        {
            // The home tab gets no Tag, and every Tag-keyed loop in this window relies on that to
            // skip it.
            cloud_main_ui = new JCloudDesktopUI();
            cloud_main_ui.OnEnterDesktop += new EventHandlerEx(cloud_main_ui_OnEnterDesktop);
            cloud_main_ui.OnSourceChange += new EventHandlerEx(cloud_main_ui_OnSourceChange);
            TabItem __tab_main = new TabItem();
            __tab_main.HeaderTemplate = this.Resources["multiDesktopHomeItem"] as DataTemplate;
            __tab_main.Content = cloud_main_ui;
            this.tabDesktop.Items.Insert(0, __tab_main);
        }

        /// <summary>
        /// Entering a desktop from the home tab goes through SetServer, so a machine that is
        /// already open is only selected.
        /// </summary>
        private void cloud_main_ui_OnEnterDesktop(object sender)
        {
            if (!(sender is MachineInfo))
            {
                return;
            }
            SetServer(sender as MachineInfo);
        }

        /// <summary>
        /// Collects the ids of tabs whose header status equals Online and marks them online in the
        /// home tab again. For example, open tabs for m1 (online) and m2 (offline) give
        /// SetOnLine([m1], true).
        /// </summary>
        private void cloud_main_ui_OnSourceChange(object sender)
        {
            if (this.cloud_main_ui == null)
            {
                return;
            }
            var __serverIds = new List<string>();
            for (var i = 0; i < this.tabDesktop.Items.Count; i++)
            {
                if ((this.tabDesktop.Items[i] as TabItem).Tag == null)
                {
                    continue;
                }
                if (!((this.tabDesktop.Items[i] as TabItem).Header is MachineInfo))
                {
                    continue;
                }
                if (((this.tabDesktop.Items[i] as TabItem).Header as MachineInfo).onlineStatus != (Int32)eOnLineStatus.Online)
                {
                    continue;
                }
                __serverIds.Add(((this.tabDesktop.Items[i] as TabItem).Header as MachineInfo).newMachineId);
            }
            this.cloud_main_ui.SetOnLine(__serverIds, true);
        }

        /// <summary>
        /// Forwards one machine's state to the home tab; it does nothing when cloud_main_ui was
        /// never created, as in single mode.
        /// </summary>
        private void set_cloud__mainUI_setate(string machineId, bool onLine)
        {
            if (this.cloud_main_ui == null)
            {
                return;
            }
            this.cloud_main_ui.SetOnLine(new List<string> { machineId }, onLine);
        }

        public void SetServer(MachineInfo tmp_server)
        {
            // The window is activated and restored before the argument checks, so even a null or
            // id-less machine brings it forward.
            this.Activate();
            if (this.WindowState != System.Windows.WindowState.Normal)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
            if (tmp_server == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(tmp_server.newMachineId))
            {
                return;
            }
            // The tab uses the value returned by JsonHelper.JsonCopy, with onlineStatus reset to 0
            // until its control reports a connection through OnStateChange.
            tmp_server = JsonHelper.JsonCopy<MachineInfo>(tmp_server);
            tmp_server.onlineStatus = 0;
            var isExist = false;
            var __ItemIndex = -1;
            // Tabs are matched by Tag against newMachineId, so each machine has at most one tab,
            // and a repeated request only selects the existing one.
            for (var i = 0; i < this.tabDesktop.Items.Count; i++)
            {
                if ((this.tabDesktop.Items[i] as TabItem).Tag == null)
                {
                    continue;
                }
                if ((this.tabDesktop.Items[i] as TabItem).Tag.ToString() == tmp_server.newMachineId)
                {
                    __ItemIndex = i;
                    isExist = true;
                    break;
                }
            }
            if (isExist)
            {
                this.tabDesktop.SelectedIndex = __ItemIndex;
                return;
            }
            // The port is fixed by OS, 3389 for Windows and 22 for Linux, and overwrites any port
            // on the record; an OS that is neither opens no tab.
            if (tmp_server.ServerOS == OSType.ePLANTFORM_WINDOWS)
            {
                tmp_server.Port = 3389;
                setWindowsDesktop(tmp_server);
            }
            else if (tmp_server.ServerOS == OSType.ePLANTFORM_LINUX)
            {
                tmp_server.Port = 22;
                setLinuxDesktop(tmp_server);
            }
        }

        private void setWindowsDesktop(MachineInfo tmp_server)
        {
            var __winUI = new JWinDesktopUI(tmp_server)
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };
            __winUI.OnClose += new EventHandlerEx(tmp_win_desktop_ui_OnClose);
            __winUI.OnStateChange += new EventHandlerEx2(tmp_win_desktop_ui_OnStateChange);
            var tmp_item = new TabItem();
            // Single and multi modes use different header templates. The Header holds the
            // MachineInfo itself, which the status and rename handlers later change in place.
            if (Resource.LoginMode == eLoginMode.Single)
            {
                tmp_item.HeaderTemplate = this.Resources["singleDesktopItem"] as DataTemplate;
            }
            else
            {
                tmp_item.HeaderTemplate = this.Resources["multiDesktopItem"] as DataTemplate;
            }
            tmp_item.Header = tmp_server;
            tmp_item.Content = __winUI;
            // The Tag carries the id that SetServer, the state handlers, server_item_close and the
            // rename handler search for.
            tmp_item.Tag = tmp_server.newMachineId;
            this.tabDesktop.Items.Add(tmp_item);
            this.tabDesktop.SelectedItem = tmp_item;
        }

        private void tmp_win_desktop_ui_OnStateChange(object sender, object sender2)
        {
            var tmp_server = sender as MachineInfo;
            if (tmp_server == null)
            {
                return;
            }
            // The second argument is the connection flag, unboxed here, and it is written to the
            // header as 1 for connected and 0 otherwise.
            var __status = (bool)sender2;
            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                set_cloud__mainUI_setate(tmp_server.newMachineId, __status);
            }
            // Finds the tab by id rather than by sender and stops at the first match, since
            // SetServer allows only one tab per id.
            for (var i = this.tabDesktop.Items.Count - 1; i >= 0; i--)
            {
                if ((this.tabDesktop.Items[i] as TabItem).Tag == null)
                {
                    continue;
                }
                if ((this.tabDesktop.Items[i] as TabItem).Tag.ToString() == tmp_server.newMachineId)
                {
                    ((this.tabDesktop.Items[i] as TabItem).Header as MachineInfo).onlineStatus = __status ? 1 : 0;
                    break;
                }
            }
        }

        private void tmp_win_desktop_ui_OnClose(object sender)
        {
            var tmp_server = sender as MachineInfo;
            if (tmp_server == null)
            {
                return;
            }
            server_item_close(tmp_server);
        }

        private void setLinuxDesktop(MachineInfo tmp_server)
        {
            var __linuxUI = new JLinuxDesktopUI(tmp_server)
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch
            };
            // Wired the same way as a Windows tab: OnClose removes the tab, and OnStateChange
            // updates the header and the home tab.
            __linuxUI.OnClose += new EventHandlerEx(tmp_linux_desktop_ui_OnClose);
            __linuxUI.OnStateChange += new EventHandlerEx2(tmp_linux_desktop_ui_OnStateChange);
            var tmp_item = new TabItem();
            if (Resource.LoginMode == eLoginMode.Single)
            {
                tmp_item.HeaderTemplate = this.Resources["singleDesktopItem"] as DataTemplate;
            }
            else
            {
                tmp_item.HeaderTemplate = this.Resources["multiDesktopItem"] as DataTemplate;
            }
            tmp_item.Header = tmp_server;
            tmp_item.Content = __linuxUI;
            tmp_item.Tag = tmp_server.newMachineId;
            this.tabDesktop.Items.Add(tmp_item);
            this.tabDesktop.SelectedItem = tmp_item;
        }

        private void tmp_linux_desktop_ui_OnStateChange(object sender, object sender2)
        {
            var tmp_server = sender as MachineInfo;
            if (tmp_server == null)
            {
                return;
            }
            // Same flow as the Windows handler: the flag goes to the home tab in cloud mode and
            // then onto the matching tab header as 1 or 0.
            var __status = (bool)sender2;
            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                set_cloud__mainUI_setate(tmp_server.newMachineId, __status);
            }
            for (var i = this.tabDesktop.Items.Count - 1; i >= 0; i--)
            {
                if ((this.tabDesktop.Items[i] as TabItem).Tag == null)
                {
                    continue;
                }
                if ((this.tabDesktop.Items[i] as TabItem).Tag.ToString() == tmp_server.newMachineId)
                {
                    ((this.tabDesktop.Items[i] as TabItem).Header as MachineInfo).onlineStatus = __status ? 1 : 0;
                    break;
                }
            }
        }

        private void tmp_linux_desktop_ui_OnClose(object sender)
        {
            var tmp_server = sender as MachineInfo;
            if (tmp_server == null)
            {
                return;
            }
            server_item_close(tmp_server);
        }

        private void btnItem_Close_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag holds the MachineInfo of the tab being closed.
            var tmp_server = (sender as System.Windows.FrameworkElement).Tag as MachineInfo;
            if (tmp_server == null)
            {
                return;
            }
            // A tab whose status is not Online closes at once; an online session asks for
            // confirmation first, and Cancel keeps it open.
            if (tmp_server.onlineStatus != (Int32)eOnLineStatus.Online)
            {
                server_item_close(tmp_server);
                return;
            }
            if (PC.Common.MessageBox.Show(this, "确定要关闭 [" + tmp_server.name + "] 的远程连接吗？", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            server_item_close(tmp_server);
        }

        private void server_item_close(MachineInfo tmp_server)
        {
            var selectedIndex = -1;
            // Scans from the last tab down for the matching Tag, leaving selectedIndex on the tab
            // to remove.
            selectedIndex = this.tabDesktop.Items.Count - 1;
            for (; selectedIndex >= 0; selectedIndex--)
            {
                if ((this.tabDesktop.Items[selectedIndex] as TabItem).Tag == null)
                {
                    continue;
                }
                if ((this.tabDesktop.Items[selectedIndex] as TabItem).Tag.ToString() == tmp_server.newMachineId)
                {
                    break;
                }
            }
            // Only a connected control is disconnected here; the tab is removed either way.
            var __winUI = (this.tabDesktop.Items[selectedIndex] as TabItem).Content as JWinDesktopUI;
            if (__winUI != null)
            {
                if (__winUI.Connected)
                {
                    __winUI.DisConnect();
                }
            }
            var __linuxUI = (this.tabDesktop.Items[selectedIndex] as TabItem).Content as JLinuxDesktopUI;
            if (__linuxUI != null)
            {
                if (__linuxUI.Connected)
                {
                    __linuxUI.DisConnect();
                }
            }
            this.tabDesktop.Items.RemoveAt(selectedIndex);
            //关闭成功之后判断页面是否还存在标签  如果存在取集合第一个为展示 中间的删除取反一个展示
            if (this.tabDesktop.Items.Count == 0)
            {
                // Set before Close so that OnClosing skips the confirmation dialog.
                this.IsBaseClose = true;
                this.Close();
                return;
            }
            if (this.tabDesktop.Items.Count == 1)
            {
                this.tabDesktop.SelectedIndex = 0;
                return;
            }
            // Selects the tab before the removed one, clamped to 0. For example, closing index 2
            // of [home, A, B, C] selects A at index 1, and closing index 0 with two tabs left
            // selects the new index 0.
            selectedIndex--;
            selectedIndex = selectedIndex < 0 ? 0 : selectedIndex;
            this.tabDesktop.SelectedIndex = selectedIndex;
            return;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // With no tabs left there is no session to lose, so the confirmation is skipped.
            if (this.tabDesktop.Items.Count == 0)
            {
                this.IsBaseClose = true;
            }
            if (!this.IsBaseClose)
            {
                // Cancel sets e.Cancel and returns early, leaving every session and the messenger
                // subscription in place.
                if (PC.Common.MessageBox.Show(this, "确定要关闭远程桌面管理吗？", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            // Every machine tab is disconnected whatever its Connected state, and the home tab
            // unregisters its own subscriptions.
            for (var i = 0; i < this.tabDesktop.Items.Count; i++)
            {
                if ((this.tabDesktop.Items[i] as TabItem).Content is JWinDesktopUI)
                {
                    ((this.tabDesktop.Items[i] as TabItem).Content as JWinDesktopUI).DisConnect();
                }
                else if ((this.tabDesktop.Items[i] as TabItem).Content is JLinuxDesktopUI)
                {
                    ((this.tabDesktop.Items[i] as TabItem).Content as JLinuxDesktopUI).DisConnect();
                }
                else if ((this.tabDesktop.Items[i] as TabItem).Content is JCloudDesktopUI)
                {
                    ((this.tabDesktop.Items[i] as TabItem).Content as JCloudDesktopUI).Unregister();
                }
            }
            IMessengerEx.Unregister("SYVIZA-DORMEDOR-2015", this, eNotifyType.CloudServerinfoChangeNotify);
            base.OnClosing(e);
        }

        protected override void OnStateChanged(EventArgs e)
        {
            // Maximizing is turned back to Normal so the window keeps its work-area size. The
            // reset raises this method again with Normal, and that second call reaches the base
            // handler.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
                return;
            }
            base.OnStateChanged(e);
        }


        private void OnCloudServerChangeNotify(NotificationMessage notify)
        {
            // The notification text carries the newMachineId of the changed machine.
            if (notify == null || string.IsNullOrEmpty(notify.Notification))
            {
                return;
            }
            string tmp_server_machineId = notify.Notification;
            // The work is queued onto the UI thread because it changes tab headers.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var __mainModel = MainCloudViewModel.CreateInstance();
                // The new name comes from the server list of MainCloudViewModel; an id missing
                // from that list changes nothing.
                var __server = __mainModel.getAllServers().FirstOrDefault(A => A.newMachineId == tmp_server_machineId);
                if (__server == null)
                {
                    return;
                }
                // Every tab with this id gets the new name, though SetServer keeps at most one tab
                // per machine.
                for (int i = 0; i < tabDesktop.Items.Count; i++)
                {
                    if (((TabItem)tabDesktop.Items[i]).Tag == null)
                    {
                        continue;
                    }
                    if (((TabItem)tabDesktop.Items[i]).Tag.ToString() != tmp_server_machineId)
                    {
                        continue;
                    }
                    if (((TabItem)tabDesktop.Items[i]).Header is MachineInfo)
                    {
                        (((TabItem)tabDesktop.Items[i]).Header as MachineInfo).name = __server.name;
                    }
                }
            }));
        }
    }
}
