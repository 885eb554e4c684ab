/*
 * Hosts a rule grid bound to a view model that is created for a machine id, and wires it to
 * messenger notifications keyed on that same id. The view model's MachineId is the token for every
 * registration, and each handler also requires the notification to equal that id. A first-use
 * banner shows only while a marker INI file for the machine is absent. Clicking the banner writes
 * that file, and a progress notification from "WEB_SECURITY_PROTECT_FIRST" hides the banner.
 * Loaded subscribes this control for every load and Unloaded removes it, while the "ClearColumn"
 * handler and the grid template hooks are set up once per instance.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using PC.Common;
using PC.Controls;
using static PC.Common.YSClient;

namespace DormeDor.Web.Security
{
    public partial class MainUI : UserControl
    {
    
        /// <summary>
        /// Set on the first Loaded so that the one-time registration and template hooks that follow
        /// it are not repeated.
        /// </summary>
        private bool isInit = false;
        private MainViewModel tmp_vm = null;

        public MainUI()
        {
            // Without an argument, a fixed id string is used as the machine id.
            MainUIEx("SYVIZA-DORMEDOR-2015");
        }

        public MainUI(string machieId)
        {
            MainUIEx(machieId);
        }

        /// <summary>
        /// Shared by both constructors; InitializeComponent runs first so that jFirstUse exists
        /// before its visibility is set.
        /// </summary>
        private void MainUIEx(string machieId)
        {
            InitializeComponent();
            tmp_vm = DialogViewModel.CreateViewModel(machieId, typeof(MainViewModel)) as MainViewModel;
            this.DataContext = tmp_vm;
            this.Loaded += MainUI_Loaded;
            // The banner is considered only for the common client type in domain login mode, and
            // the marker file's presence suppresses it.
            if (ClientConfig.ClientType == eClientType.Common && Resource.LoginMode == eLoginMode.DOMAIN)
            {
                string path = Resource.GetFullPath(tmp_vm.MachineId, "WEB_SECURITY_PROTECT_FIRST.INI");
                if (!File.Exists(path))
                {
                    jFirstUse.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private void MainUI_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Every load downloads the rules and switches again.
            tmp_vm.LoadCommand.Execute(e);
            // The visibility change is passed to the control's Dispatcher with BeginInvoke, so it
            // runs on the thread that owns the control.
            IMessengerEx.Register(tmp_vm.MachineId, this, eNotifyType.PROGRESSSTATUSCHANGED, (notify =>
            {
                if (notify.Notification == tmp_vm.MachineId
                    && notify.Sender != null
                    && notify.Sender.ToString() == "WEB_SECURITY_PROTECT_FIRST")
                {
                    this.Dispatcher.BeginInvoke((Action)delegate()
                    {
                        jFirstUse.Visibility = System.Windows.Visibility.Collapsed;
                    });
                }
            }));

            // Loaded can fire again when the control is re-parented. The registration above is made
            // on every Loaded, as Unloaded removes it; the flag keeps the rest from being added twice.
            if (true == isInit)
            {
                return;
            }
            isInit = true;

            // ClearColumn
            IMessengerEx.Register(tmp_vm.MachineId, "ClearColumn", eNotifyType.PROGRESSSTATUSCHANGED, (notify =>
            {
                if (notify.Notification == tmp_vm.MachineId
                    && notify.Sender != null
                    && notify.Sender.ToString() == "ClearColumn")
                {
                    this.Dispatcher.BeginInvoke((Action)delegate()
                    {
                        // Removing the last column leaves three, so index 2 becomes the last one;
                        // it is widened to a fixed 142 px to take up the freed space. Once only
                        // three columns remain, further "ClearColumn" messages leave the grid
                        // as it is.
                        if (dataGridRule.Columns.Count > 3)
                        {
                            dataGridRule.Columns.RemoveAt(dataGridRule.Columns.Count - 1);
                            dataGridRule.Columns[2].MinWidth = 142;
                            dataGridRule.Columns[2].Width = new DataGridLength(142, DataGridLengthUnitType.Pixel);
                        }
                    });
                }
            }));

            // Template parts are looked up by name in dataGridRule's visual tree. The scroll
            // viewer is stored before any check, and each missing later part ends the setup early.
            tmp_scrollViewer = VisualTreeTool.GetChildObjects<ScrollViewer>(dataGridRule, typeof(ScrollViewer),
                "DG_ScrollViewer");
            ComboBox cmbRuleType = VisualTreeTool.GetChildObjects<ComboBox>(dataGridRule, typeof(ComboBox),
                                                                            "cmbRuleType");
            if (null == cmbRuleType)
            {
                return;
            }
            cmbRuleType.SelectionChanged += cmbRuleType_SelectionChanged;
            var popup = VisualTreeTool.GetChildObjects<System.Windows.Controls.Primitives.Popup>(dataGridRule, typeof(System.Windows.Controls.Primitives.Popup),
                "PART_Popup");
            if (null == popup)
            {
                return;
            }
            var border = popup.FindName("DropDownBorder") as Border;
            if (null == border)
            {
                return;
            }
            // Gives the combo box drop-down a uniform 1-pixel border.
            border.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
        }

        private ScrollViewer tmp_scrollViewer = null;
        /// <summary>
        /// Changing the rule type scrolls the grid back to its top; this does nothing if the scroll
        /// viewer was not found.
        /// </summary>
        private void cmbRuleType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null == tmp_scrollViewer)
            {
                return;
            }
            tmp_scrollViewer.ScrollToHome();
        }

        private void DataGridRowItem_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only a double click (ClickCount 2) with exactly one selected row runs EditCommand,
            // which gets no parameter.
            if (2 != e.ClickCount)
            {
                return;
            }
            if (null == dataGridRule.SelectedItems || 1 != dataGridRule.SelectedItems.Count)
            {
                return;
            }
            tmp_vm.EditCommand.Execute(null);
        }

        private void btnWhiteList_Click(object sender, RoutedEventArgs e)
        {
            if (null == tmp_vm)
            {
                return;
            }
            // Asks for a popup dialog by sending "1", the POP_MICROPC_PROTECT function type and
            // the machine id.
            IMessengerEx.Send(new NotificationMessage("1", eFuncType.POP_MICROPC_PROTECT, tmp_vm.MachineId), eNotifyType.POPUPDIALOG);
        }

        private void jFirstUse_Click(object sender, RoutedEventArgs e)
        {
            // This only writes the marker file, so the banner stays hidden in later instances; it
            // is hidden now only by the progress notification handled in MainUI_Loaded.
            string path = Resource.GetFullPath(tmp_vm.MachineId, "WEB_SECURITY_PROTECT_FIRST.INI");
            if (!File.Exists(path))
                FileOperate.Save(path, "WEB_SECURITY_PROTECT_FIRST");
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes only the registrations whose recipient is this, which the next Loaded adds
            // again.
            IMessengerEx.Unregister(tmp_vm.MachineId, this, eNotifyType.PROGRESSSTATUSCHANGED);
        }
    }
}
