/*
 * Shows the cloud machines as a grid of cards next to a group list, and lets the user search, open
 * or edit login settings for a machine. The constructor works out how many fixed-size cards fit on
 * the primary screen's working area and subscribes to two notifications. Loaded copies the groups
 * from the MainCloudViewModel instance into GroupItems and selects the first group. Each selection
 * change, Return key or search click rebuilds MachineItems through setServerData, which pads the
 * list with filler cells. Notifications are handled on the dispatcher thread, where they reconcile
 * the groups in place or rename one visible machine; Unregister removes both subscriptions.
 */
namespace DormeDor.Desktop {
    public partial class JCloudDesktopUI : System.Windows.Controls.UserControl {
        /// <summary>
        /// Raised from a button click or a double click on a card, with a JSON copy of that card's
        /// MachineInfo, so subscribers cannot change the item shown in the list.
        /// </summary>
        public event PC.Common.EventHandlerEx OnEnterDesktop;
        /// <summary>
        /// Raised at the end of every setServerData call with the MachineItems collection itself,
        /// after the filler cells have been added.
        /// </summary>
        public event PC.Common.EventHandlerEx OnSourceChange;
        /// <summary>
        /// Detached BaseServerGroup copies shown in lstGroup; null until Loaded runs, which
        /// resetGroupData checks before doing anything.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PC.Common.BaseServerGroup> GroupItems { get; set; }
        /// <summary>
        /// Items bound to lstServer: Data items carry a MachineInfo in tag, and Nomal items are
        /// empty fillers that keep the grid rectangular.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PC.Common.ListBoxItemExVO> MachineItems { get; set; }
        /// <summary>
        /// Pixel size of one card cell; the column and row counts and the panel sizes in
        /// setServerData are derived from these two values.
        /// </summary>
        private int UnitWidth = 230;
        private int UnitHeight = 125;
        private PC.Common.MainCloudViewModel tmp_cloud_cm;
        /// <summary>
        /// Number of card columns and rows that fit on screen; their product is the capacity that
        /// decides how setServerData pads and sizes the grid.
        /// </summary>
        private int UnitWidthCount;
        private int UnitHeightCount;
        
        public JCloudDesktopUI() {
            this.InitializeComponent();
            // Both registrations use the same channel string and notification types that
            // Unregister later passes, so the two must stay in step.
            PC.Common.IMessengerEx.Register("SYVIZA-DORMEDOR-2015", this, PC.Common.eNotifyType.CloudGroupChangeNotify, this.OnCloudGroupChangeNotify);
            PC.Common.IMessengerEx.Register("SYVIZA-DORMEDOR-2015", this, PC.Common.eNotifyType.CloudServerinfoChangeNotify, this.OnCloudServerChangeNotify);
            this.tmp_cloud_cm = PC.Common.MainCloudViewModel.CreateInstance();
            // Example: a 1920-pixel working area with a 200-pixel first column leaves 1720, and
            // 1720 / 230 gives 7 columns through integer division.
            int item_width = ((int)(PC.Common.Resource.PrimaryScreenWorkingArea.Width));
            item_width -= ((int)(this.LayoutRoot.ColumnDefinitions[0].Width.Value));
            string tmp_value = (item_width / this.UnitWidth).ToString();
            if ((tmp_value.IndexOf(":") != -1)) {
                string[] tmp_array = tmp_value.Split(new string[] {
                            ":"}, System.StringSplitOptions.RemoveEmptyEntries);
                tmp_value = tmp_array[0];
            }
            this.UnitWidthCount = System.Convert.ToInt32(tmp_value);
            // 150 pixels are taken off the working height before dividing; with a 1080-pixel area,
            // 930 / 125 gives 7 rows, for a capacity of 49 cards.
            int item_height = (((int)(PC.Common.Resource.PrimaryScreenWorkingArea.Height)) - 150);
            tmp_value = (item_height / this.UnitHeight).ToString();
            if ((tmp_value.IndexOf(":") != -1)) {
                string[] tmp_array = tmp_value.Split(new string[] {
                            ":"}, System.StringSplitOptions.RemoveEmptyEntries);
                tmp_value = tmp_array[0];
            }
            this.UnitHeightCount = System.Convert.ToInt32(tmp_value);
            this.lstGroup.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.lstGroup_SelectionChanged);
            this.txtSearch.KeyDown += new System.Windows.Input.KeyEventHandler(this.txtSearch_KeyDown);
            this.btnSearch.Click += new System.Windows.RoutedEventHandler(this.btnSearch_Click);
            this.Loaded += new System.Windows.RoutedEventHandler(this.JCloudDesktopUI_Loaded);
        }
        
        /// <summary>
        /// Set once Loaded has run. WPF can raise Loaded again when the control re-enters the
        /// visual tree, and this flag stops the collections from being rebuilt then.
        /// </summary>
        private bool isInit;
        
        private void JCloudDesktopUI_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (isInit) {
                return;
            }

            isInit = true;
            // The collections are created here rather than in the constructor, so anything that
            // runs before the first Loaded must handle them being null.
            this.MachineItems = new System.Collections.ObjectModel.ObservableCollection<PC.Common.ListBoxItemExVO>();
            this.lstServer.ItemsSource = MachineItems;
            this.GroupItems = new System.Collections.ObjectModel.ObservableCollection<PC.Common.BaseServerGroup>();
            this.lstGroup.ItemsSource = GroupItems;
            System.Collections.Generic.List<PC.Common.BaseServerGroup> tmp_group_data = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(this.tmp_cloud_cm.ItemSource, ((System.Func<PC.Common.ServerGroup, PC.Common.BaseServerGroup>)((PC.Common.ServerGroup A) => {
                                return A;
                            }))));
            // The JSON round trip builds new BaseServerGroup objects, so later in-place edits in
            // resetGroupData do not write into the view model's ServerGroup instances. A null
            // result becomes an empty list.
            tmp_group_data = PC.Common.JsonHelper.FromJsonString<System.Collections.Generic.List<PC.Common.BaseServerGroup>>(PC.Common.JsonHelper.ToJsonString(tmp_group_data));
            if ((tmp_group_data == null)) {
                tmp_group_data = new System.Collections.Generic.List<PC.Common.BaseServerGroup>();
            }
            GroupItems.Clear();
            
            tmp_group_data.ForEach(((System.Action<PC.Common.BaseServerGroup>)((PC.Common.BaseServerGroup A) => {
                GroupItems.Add(A);
            })));
            if ((this.GroupItems.Count > 0)) {
                // Selecting the first group raises SelectionChanged, which fills the machine grid
                // for the first time.
                this.lstGroup.SelectedItem = this.GroupItems[0];
            }
        }
        
        /// <summary>
        /// Brings GroupItems into line with the view model's current groups while keeping the
        /// existing item objects. The list is grown with empty placeholders or trimmed from the
        /// end, and then every position is overwritten with the new id, name and subCount. Example:
        /// 5 shown groups and 3 new ones remove indices 4 and 3, then overwrite 0 to 2. Afterwards
        /// the previously selected id is selected again, or the first group if that id is gone.
        /// </summary>
        private void resetGroupData() {
            // Before Loaded the collections do not exist yet; Loaded reads the current groups.
            if ((this.GroupItems == null)) {
                return;
            }
            // The selected id is read before the items are overwritten, because the overwrite
            // below changes the ids at each position.
            string tmp_select_group_id = "";
            if (((this.lstGroup.SelectedItem != null) 
                        && (this.lstGroup.SelectedItem is PC.Common.BaseServerGroup))) {
                tmp_select_group_id = (this.lstGroup.SelectedItem as PC.Common.BaseServerGroup).id;
            }
            System.Collections.Generic.List<PC.Common.BaseServerGroup> tmp_data = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(this.tmp_cloud_cm.ItemSource, ((System.Func<PC.Common.ServerGroup, PC.Common.BaseServerGroup>)((PC.Common.ServerGroup A) => {
                                return A;
                            }))));
            tmp_data = PC.Common.JsonHelper.FromJsonString<System.Collections.Generic.List<PC.Common.BaseServerGroup>>(PC.Common.JsonHelper.ToJsonString(tmp_data));
            // With no groups, clearing the selection raises SelectionChanged, and that handler
            // empties the machine grid.
            if (((tmp_data == null) 
                        || (tmp_data.Count == 0))) {
                this.GroupItems.Clear();
                this.lstGroup.SelectedItem = null;
                return;
            }
            if ((tmp_data.Count > this.GroupItems.Count)) {
                for (int tmp_index = this.GroupItems.Count; (tmp_index < tmp_data.Count); tmp_index++) {
                     // Placeholders exist only to make the counts equal; the loop below fills in
                     // their id, name and subCount.
                     this.GroupItems.Add(new PC.Common.BaseServerGroup{id=("")
                     ,name=("")
                     ,subCount=(0)});
                }
            }
            if ((this.GroupItems.Count > tmp_data.Count)) {
                for (int tmp_index  = (this.GroupItems.Count - 1); (tmp_index >= tmp_data.Count); tmp_index--) {
                    this.GroupItems.RemoveAt(tmp_index);
                }
            }
            {
                bool isSelectChange = false;
                for (int tmp_index  = 0; (tmp_index 
                            < tmp_data.Count); tmp_index++) {
                    this.GroupItems[tmp_index].id = tmp_data[tmp_index].id;
                    this.GroupItems[tmp_index].name = tmp_data[tmp_index].name;
                    // A changed subCount on the selected group means its machine list may differ.
                    // Clearing the selection first lets the reselect below raise SelectionChanged
                    // and reload the grid. Assigning the same item again normally raises no
                    // SelectionChanged.
                    if (((this.GroupItems[tmp_index].id == tmp_select_group_id) 
                                && (this.GroupItems[tmp_index].subCount != tmp_data[tmp_index].subCount))) {
                        isSelectChange = true;
                    }
                    this.GroupItems[tmp_index].subCount = tmp_data[tmp_index].subCount;
                }
                if (isSelectChange) {
                    this.lstGroup.SelectedItem = null;
                }
                {
                    PC.Common.BaseServerGroup tmp_select_group = System.Linq.Enumerable.FirstOrDefault(this.GroupItems, ((System.Func<PC.Common.BaseServerGroup, bool>)((PC.Common.BaseServerGroup A) => {
                                        return (A.id == tmp_select_group_id);
                                    })));
                    // If the old id is gone, the first group is chosen; tmp_data is non-empty at
                    // this point, so GroupItems[0] exists.
                    if ((tmp_select_group == null)) {
                        this.lstGroup.SelectedItem = this.GroupItems[0];
                    } else {
                        this.lstGroup.SelectedItem = tmp_select_group;
                    }
                }
            }
        }
        
        #region Search Trigger
        
        /// <summary>
        /// The search text is cleared first so that a new group starts unfiltered. Changing the
        /// text does not start a search, because only Return or the button calls setServerData. A
        /// null selection only empties the grid.
        /// </summary>
        private void lstGroup_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.txtSearch.Text = string.Empty;
            if ((this.lstGroup.SelectedItem == null)) {
                if ((this.MachineItems == null)) {
                    this.MachineItems = new System.Collections.ObjectModel.ObservableCollection<PC.Common.ListBoxItemExVO>();
                }
                this.MachineItems.Clear();
                return;
            }
            this.setServerData();
        }
        
        private void txtSearch_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Only the Return key starts a search; every other key passes through without changing
            // the grid.
            if ((e.Key != System.Windows.Input.Key.Return)) {
                return;
            }
            this.MachineItems.Clear();
            // The scroll position is reset so the rebuilt results are shown from the top.
            this.scrollViewer1.ScrollToHome();
            this.setServerData();
        }
        
        private void btnSearch_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.MachineItems.Clear();
            this.scrollViewer1.ScrollToHome();
            this.setServerData();
        }
        
        /// <summary>
        /// Rebuilds MachineItems for the selected group and the search text, then sizes the list
        /// and panel. When no group is selected, the id stays "-2". Any id that matches no group in
        /// the view model falls back to getAllServers, so every server is shown.
        /// </summary>
        private void setServerData() {
            if ((this.MachineItems == null)) {
                this.MachineItems = new System.Collections.ObjectModel.ObservableCollection<PC.Common.ListBoxItemExVO>();
            }
            this.MachineItems.Clear();
            string tmp_group_id = "-2";
            if (((this.lstGroup.SelectedItem != null) 
                        && (this.lstGroup.SelectedItem is PC.Common.BaseServerGroup))) {
                tmp_group_id = (this.lstGroup.SelectedItem as PC.Common.BaseServerGroup).id;
            }
            System.Collections.Generic.List<PC.Common.MachineInfo> tmp_data = null;
            PC.Common.ServerGroup tmp_group = System.Linq.Enumerable.FirstOrDefault(this.tmp_cloud_cm.ItemSource, ((System.Func<PC.Common.ServerGroup, bool>)((PC.Common.ServerGroup A) => {
                                return (A.id == tmp_group_id);
                            })));
            if ((tmp_group != null)) {
                tmp_data = System.Linq.Enumerable.ToList(tmp_group.promotionMachineList);
            } else {
                tmp_data = this.tmp_cloud_cm.getAllServers();
            }
            if ((tmp_data == null)) {
                tmp_data = new System.Collections.Generic.List<PC.Common.MachineInfo>();
            }
            // The machines are JSON copies, so setting onlineStatus to 0 below and later changes
            // from SetOnLine do not touch the view model's MachineInfo objects.
            tmp_data = PC.Common.JsonHelper.JsonCopy<System.Collections.Generic.List<PC.Common.MachineInfo>>(tmp_data);
            if ((string.IsNullOrEmpty(this.txtSearch.Text.Trim()) == false)) {
                // Only name is lowercased before matching. ip and mIp are compared as stored
                // against the lowercased text.
                string txt_condition = this.txtSearch.Text.Trim().ToLower();
                tmp_data = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(tmp_data, ((System.Func<PC.Common.MachineInfo, bool>)((PC.Common.MachineInfo A) => {
                                                    return (((A.name.ToLower().Contains(txt_condition) 
                                                                || A.ip.Contains(txt_condition)) 
                                                                || A.mIp.Contains(txt_condition)));
                                                }))));
            }
            foreach (PC.Common.MachineInfo tmp_machine in tmp_data) {
                // Every card starts offline; SetOnLine later marks matching machines online.
                tmp_machine.onlineStatus = 0;
                this.MachineItems.Add(new PC.Common.ListBoxItemExVO{tag=tmp_machine
                , type=PC.Common.eColumnType.Data}
                );
            }
            {
                int tmp_count = 0;
                // Example with 7 by 7 = 49 capacity: 10 machines get 39 fillers so the whole
                // visible grid is filled, while 52 machines give 52 % 7 = 3, so 4 fillers complete
                // the last row at 56 items.
                if (((this.UnitWidthCount * this.UnitHeightCount) 
                            >= this.MachineItems.Count)) {
                    tmp_count = ((this.UnitWidthCount * this.UnitHeightCount) - this.MachineItems.Count);
                    for (int tmp_index = 0; (tmp_index < tmp_count); tmp_index++) {
                        this.MachineItems.Add(new PC.Common.ListBoxItemExVO{ type = PC.Common.eColumnType.Nomal});
                    }
                } else {
                    tmp_count = (this.MachineItems.Count % this.UnitWidthCount);
                    if ((tmp_count != 0)) {
                        tmp_count = (this.UnitWidthCount - tmp_count);
                        for (int tmp_index = 0; (tmp_index < tmp_count); tmp_index++) {
                            this.MachineItems.Add(new PC.Common.ListBoxItemExVO{type = PC.Common.eColumnType.Nomal});
                        }
                    }
                }
                {
                    // The list width is a whole number of columns, so cards wrap at exactly
                    // UnitWidthCount per row. When items exceed one screen, the list gets 5 extra
                    // pixels and the panel 9. The panel height is always one screen of rows plus
                    // 1.
                    int tmp_width = (this.UnitWidthCount * this.UnitWidth);
                    {
                        int tmp_height = (this.UnitHeightCount * this.UnitHeight);
                        if (((this.UnitWidthCount * this.UnitHeightCount) 
                                    >= this.MachineItems.Count)) {
                            this.lstServer.Width = tmp_width;
                            this.panelServer.Width = tmp_width;
                            this.panelServer.Height = (tmp_height + 1);
                        } else {
                            this.lstServer.Width = (tmp_width + 5);
                            this.panelServer.Width = (tmp_width + 9);
                            this.panelServer.Height = (tmp_height + 1);
                        }
                        if ((this.OnSourceChange != null)) {
                            this.OnSourceChange(this.MachineItems);
                        }
                    }
                }
            }
        }
        
        #endregion
        
        #region SET OnLINE
        
        /// <summary>
        /// Sets onlineStatus to 1 or 0 on the MachineInfo of every Data item whose newMachineId is
        /// in tmp_machine_ids. These are the copies made in setServerData. It returns early when
        /// the id list, the grid or the set of matching cards is empty. Machines not currently
        /// shown are ignored, and the next rebuild resets them all to 0.
        /// </summary>
        public void SetOnLine(System.Collections.Generic.List<string> tmp_machine_ids, bool isOnLine) {
            if (((tmp_machine_ids == null) 
                        || (tmp_machine_ids.Count == 0))) {
                return;
            }
            // The snapshot is taken with ToList, so the filtering below works on a fixed list
            // while MachineItems stays unchanged.
            System.Collections.Generic.List<PC.Common.ListBoxItemExVO> machines = System.Linq.Enumerable.ToList(this.MachineItems);
            if (((machines == null) 
                        || (machines.Count == 0))) {
                return;
            }
            System.Collections.Generic.List<PC.Common.MachineInfo> machine_infos = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(machines, ((System.Func<PC.Common.ListBoxItemExVO, bool>)((PC.Common.ListBoxItemExVO A) => {
                            return (A.type == PC.Common.eColumnType.Data);
                        }))), ((System.Func<PC.Common.ListBoxItemExVO, PC.Common.MachineInfo>)((PC.Common.ListBoxItemExVO A) => {
                            return (A.tag as PC.Common.MachineInfo);
                        }))));
            if (((machine_infos == null) 
                        || (machine_infos.Count == 0))) {
                return;
            }
            machine_infos = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(machine_infos, ((System.Func<PC.Common.MachineInfo, bool>)((PC.Common.MachineInfo A) => {
                                    return tmp_machine_ids.Contains(A.newMachineId);
                                }))));
            if (((machine_infos == null) 
                        || (machine_infos.Count == 0))) {
                return;
            }
            machine_infos.ForEach(((System.Action<PC.Common.MachineInfo>)((PC.Common.MachineInfo A) => {
                        A.onlineStatus = (isOnLine ? 1 : 0);
            })));
        }
        
        #endregion
        
        #region UI Operate
        
        /// <summary>
        /// The card's Tag holds the MachineInfo. A copy of it is given to a DesktopLoginUI that is
        /// reused as a settings editor: auto login is off, the chrome is stripped, and the message
        /// and button text are replaced.
        /// </summary>
        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e) {
            PC.Common.MachineInfo tmp_machine = (sender as System.Windows.FrameworkElement).Tag as PC.Common.MachineInfo;
            if ((tmp_machine == null)) {
                return;
            }
            tmp_machine = PC.Common.JsonHelper.JsonCopy<PC.Common.MachineInfo>(tmp_machine);
            DesktopLoginUI tmp_login_ui = new DesktopLoginUI(tmp_machine) {
                   Width = 350,
                   Height = 320,
                   IsAutoLogin  = false
                };
            tmp_login_ui.LayoutRoot.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            tmp_login_ui.LayoutRoot.BorderThickness = new System.Windows.Thickness(0);
            tmp_login_ui.LayoutRoot.CornerRadius = new System.Windows.CornerRadius(0);
            tmp_login_ui.txtMsg.Text = "远程登录设置";
            tmp_login_ui.btnLogin.Content = "保存";
            // With a null result the dialog just closes. When IsRember is false, the stored login
            // for that machineId is removed. Otherwise the returned settings are added. Each path
            // closes the dialog.
            tmp_login_ui.OnLogin += delegate (object param) {
                PC.Common.SingleLoginUserVO tmp_login_set_vo = param as PC.Common.SingleLoginUserVO;
                if ((tmp_login_set_vo == null)) {
                    PC.Common.JElementHelper.Close(tmp_login_ui);
                    return;
                }
                if ((tmp_login_set_vo.IsRember == false)) {
                    PC.Common.DesktopUserHelper.RemoveLoginUser(tmp_login_set_vo.machineId);
                    PC.Common.JElementHelper.Close(tmp_login_ui);
                    return;
                }
                PC.Common.DesktopUserHelper.AddLoginUser(tmp_login_set_vo);
                PC.Common.JElementHelper.Close(tmp_login_ui);
            };
            tmp_login_ui.OnClose += delegate {
                PC.Common.JElementHelper.Close(tmp_login_ui);
            };
            System.Windows.Window tmp_window = PC.Common.Resource.GetWindow(this);
            // The dialog is shown over the window that hosts this control, as found by
            // Resource.GetWindow.
            PC.Common.DialogHelper.ShowSubDialog(tmp_login_ui, null, tmp_window, false);
        }
        
        private void btnDesktop_Click(object sender, System.Windows.RoutedEventArgs e) {
            PC.Common.MachineInfo tmp_machine = (sender as System.Windows.FrameworkElement).Tag as PC.Common.MachineInfo;
            if ((tmp_machine == null)) {
                return;
            }
            tmp_machine = PC.Common.JsonHelper.JsonCopy<PC.Common.MachineInfo>(tmp_machine);
            if ((this.OnEnterDesktop != null)) {
                this.OnEnterDesktop(tmp_machine);
            }
        }
        
        /// <summary>
        /// A single click is ignored; only a double click on the card raises OnEnterDesktop, the
        /// same way the desktop button does.
        /// </summary>
        private void Bd_Server_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if ((e.ClickCount != 2)) {
                return;
            }
            PC.Common.MachineInfo tmp_machine = (sender as System.Windows.FrameworkElement).Tag as PC.Common.MachineInfo;
            if ((tmp_machine == null)) {
                return;
            }
            tmp_machine = PC.Common.JsonHelper.JsonCopy<PC.Common.MachineInfo>(tmp_machine);
            if ((this.OnEnterDesktop != null)) {
                this.OnEnterDesktop(tmp_machine);
            }
        }
        #endregion
        
        #region Notify
        
        /// <summary>
        /// The refresh is queued on the control's dispatcher, which owns GroupItems and lstGroup,
        /// so resetGroupData always runs on the UI thread.
        /// </summary>
        private void OnCloudGroupChangeNotify(GalaSoft.MvvmLight.Messaging.NotificationMessage notify) {
            if ((notify == null)) {
                return;
            }
            this.Dispatcher.BeginInvoke(new System.Action(() => {
                        this.resetGroupData();
                }));
        }
        
        /// <summary>
        /// The notification text is taken as a machine's newMachineId. Only the name of the
        /// matching visible Data card is updated, using the view model's current entry. Nothing
        /// happens if the machine is not shown or is no longer in getAllServers.
        /// </summary>
        private void OnCloudServerChangeNotify(GalaSoft.MvvmLight.Messaging.NotificationMessage notify) {
            if (((notify == null) 
                        || string.IsNullOrEmpty(notify.Notification))) {
                return;
            }
            string tmp_server_machineId = notify.Notification;
            this.Dispatcher.BeginInvoke(new System.Action(delegate () {
                        PC.Common.ListBoxItemExVO tmp_machine_vo = System.Linq.Enumerable.FirstOrDefault(this.MachineItems, ((System.Func<PC.Common.ListBoxItemExVO, bool>)((PC.Common.ListBoxItemExVO A) => {
                                                return (((A.type == PC.Common.eColumnType.Data) 
                                                            && ((A.tag is PC.Common.MachineInfo) 
                                                            && ((A.tag as PC.Common.MachineInfo).newMachineId == tmp_server_machineId))));
                                            })));
                        PC.Common.MachineInfo tmp_machine = System.Linq.Enumerable.FirstOrDefault(this.tmp_cloud_cm.getAllServers(), ((System.Func<PC.Common.MachineInfo, bool>)((PC.Common.MachineInfo A) => {
                                                        return (A.newMachineId == tmp_server_machineId);
                                                    })));
                        if (((tmp_machine != null) 
                                    && (tmp_machine_vo != null))) {
                            (tmp_machine_vo.tag as PC.Common.MachineInfo).name = tmp_machine.name;
                        }
                }));
        }

        /// <summary>
        /// Removes the two registrations made in the constructor, using the same channel and
        /// notification types. Without it, the messenger keeps delivering notifications to this
        /// control.
        /// </summary>
        internal void Unregister() {
            PC.Common.IMessengerEx.Unregister("SYVIZA-DORMEDOR-2015", this, PC.Common.eNotifyType.CloudGroupChangeNotify);
            PC.Common.IMessengerEx.Unregister("SYVIZA-DORMEDOR-2015", this, PC.Common.eNotifyType.CloudServerinfoChangeNotify);
        }
        #endregion
    }
}
