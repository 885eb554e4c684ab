/*
 * Provides WPF value converters for the website-monitor grid, and a base user control that binds a
 * per-machine view model, tracks the sort column and direction, and restyles the sortable column
 * headers. Derived controls assign tmp_vm in their CreateViewModel override and then call the base
 * version, which subscribes to source changes and sets the DataContext; the base constructor calls
 * it after storing machineId. Header grids register their toggle buttons in tmp_btn_dic as they
 * load. Header clicks update tmp_select_tag and sortDesc, ResetDefaultUI repaints the headers from
 * that state, and the view model re-sorts its rows. In cloud login mode a rights-change
 * notification swaps the flow column header templates and drops their sort buttons when the right
 * is not active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PC.Common;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;

namespace DormeDor.Monitor.Web
{
    /// <summary>
    /// Picks the foreground brush from two numbers, values[0] and values[1]: red when both are
    /// non-zero and the first is at least the second, otherwise the default brush built at the
    /// start. Example: 5 and 3 give red, while 3 and 5, or 0 and 3, give the default.
    /// </summary>
    public class ConnectForegroundMultiConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Default brush, returned in every case except the red one, including a wrong value
            // count and any conversion exception.
            SolidColorBrush tmp_visibility = new SolidColorBrush(Color.FromRgb(0xF7, 0x60, 0x3D));

            try
            {
                if (values == null || values.Length != 2)
                {
                    return tmp_visibility;
                }

                // Both values go through ToString before conversion, so strings and boxed numbers
                // are both accepted; a null element or non-numeric text throws and lands in the
                // catch.
                Int64 sc = System.Convert.ToInt64(values[0].ToString());
                Int64 fc = System.Convert.ToInt64(values[1].ToString());

                // A zero on either side counts as no data, so that case never turns red.
                if (sc == 0 || fc == 0)
                {
                    return tmp_visibility;
                }

                if (sc >= fc)
                {
                    tmp_visibility = new SolidColorBrush(Colors.Red);
                    return tmp_visibility;
                }
                else
                {
                    return tmp_visibility;
                }
            }
            catch (Exception)
            {
                return tmp_visibility;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Formats a byte count as B, KB, MB or GB with two decimals, but only when the boolean in
    /// values[0] is true; otherwise, or on any parse or cast failure, it shows a dash.
    /// </summary>
    public class TextPayConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return "-";
            }

            try
            {
                // Unboxing to bool throws when values[0] is not a boxed bool, and the catch turns
                // that into a dash.
                if (!(bool)values[0])
                {
                    return "-";
                }

                double bytePerSec = double.Parse(values[1].ToString());

                // Thresholds are powers of 1024: for example 1536 becomes 1.5 KB and 3145728
                // becomes 3 MB, while 500 stays 500 B with no rounding.
                if (bytePerSec >= 1073741824)
                {
                    return Math.Round(bytePerSec / 1024 / 1024 / 1024, 2) + " GB";
                }
                else if (bytePerSec >= 1048576)
                {
                    return Math.Round(bytePerSec / 1024 / 1024, 2) + " MB";
                }
                else if (bytePerSec >= 1024)
                {
                    return Math.Round(bytePerSec / 1024, 2) + " KB";
                }
                else
                {
                    return bytePerSec.ToString() + " B";
                }
            }
            catch
            {
                return "-";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows the pay button only for the codes "0" and "28", the same two codes
    /// PayButtonTextConvert gives text for; null and any other code collapse it.
    /// </summary>
    public class PayButtonVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            return value.ToString() == "0" || value.ToString() == "28" ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Button caption for the two codes that PayButtonVisibilityConvert shows; every other code,
    /// and null, gives an empty string.
    /// </summary>
    public class PayButtonTextConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }

            if (value.ToString() == "0")
            {
                return "点此关闭";
            }
            else if (value.ToString() == "28")
            {
                return "点此开通";
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Returns a TextBlock style whose only setter is Text, chosen by the converter parameter: "0"
    /// yields the logging phrase, and "1" yields the popup phrase, which is empty unless the alert
    /// flag is true. A null flag counts as false. Any other parameter passes the value through
    /// unchanged, as ConvertBack does.
    /// </summary>
    public class AlertToStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? tmp_alert_flag = (bool?)value;

            if (parameter.ToString() == "0")
            {
                Style tmp_style = new Style();
                tmp_style.TargetType = typeof(TextBlock);
                if (tmp_alert_flag == null || !(bool)tmp_alert_flag)
                {
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.TextProperty, Value = " 仅记录日志" });
                }
                else
                {
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.TextProperty, Value = " 记录日志 并 " });
                }

                return tmp_style;
            }
            else if (parameter.ToString() == "1")
            {
                Style tmp_style = new Style();
                tmp_style.TargetType = typeof(TextBlock);
                if (tmp_alert_flag == null || !(bool)tmp_alert_flag)
                {
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.TextProperty, Value = "" });
                }
                else
                {
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.TextProperty, Value = "弹出报警窗" });
                }

                return tmp_style;
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// Paired visibility for an integer alert flag: parameter "0" shows the element when the flag
    /// parses to 0, and parameter "1" shows it for any other number, so two elements bound with the
    /// two parameters are never visible together. Other parameters return the value unchanged.
    /// </summary>
    public class AlertToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int tmp_alert_flag = int.Parse(value.ToString());

            if (parameter.ToString() == "0")
            {
                if (tmp_alert_flag == 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            else if (parameter.ToString() == "1")
            {
                if (tmp_alert_flag == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// Uses one integer flag in two ways: parameter "0" builds a TextBlock style with black state
    /// text for a positive flag and red state text otherwise, and parameter "1" returns the
    /// matching action caption. Zero and negative flags both count as off.
    /// </summary>
    public class PowerToStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int tmp_power_flag = int.Parse(value.ToString());

            if (parameter.ToString() == "0")
            {
                Style tmp_style = new Style();
                tmp_style.TargetType = typeof(TextBlock);
                if (tmp_power_flag > 0)
                {
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Black) });
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.TextProperty, Value = "已开启" });
                }
                else
                {
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    tmp_style.Setters.Add(new Setter() { Property = TextBlock.TextProperty, Value = "已关闭" });
                }

                return tmp_style;
            }
            else if (parameter.ToString() == "1")
            {
                if (tmp_power_flag <= 0)
                {
                    return "点此开启";
                }
                else
                {
                    return "点此关闭";
                }
            }
            else
            {
                return value;
            }


        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// 网站监控UI基类
    /// </summary>
    public partial class BaseWebsiteMonitorUI : UserControl
    {
        /// <summary>
        /// Key for messenger registration, and for the view model that derived controls create.
        /// </summary>
        protected string machineId;
        /// <summary>
        /// Set on the first Loaded; later loads skip the one-time event wiring.
        /// </summary>
        protected bool isInit { get; private set; }
        /// <summary>
        /// Sort toggle buttons keyed by column, filled by headerGrid_Loaded and cleared on each
        /// Loaded, so buttons from earlier header templates are dropped.
        /// </summary>
        private Dictionary<eShortColumn, ToggleButton> tmp_btn_dic;
        /// <summary>
        /// Column currently sorted, PV until a header click or the rights logic changes it.
        /// </summary>
        private eShortColumn tmp_select_tag = eShortColumn.PV;
        /// <summary>
        /// True for descending; it is also the IsChecked value that ResetDefaultUI gives every
        /// button.
        /// </summary>
        private bool sortDesc = true;
        /// <summary>
        /// Set once the user clicks a header, so the cloud default sort on NetFlowOutTotal no
        /// longer overrides that choice.
        /// </summary>
        private bool userSorted;
        /// <summary>
        /// Name of the last selected row, used to select it again after the view model's source is
        /// replaced.
        /// </summary>
        private string selectName;
        private ScrollViewer tmp_scrollViewer;
        protected BaseWebsiteMonitorViewModel tmp_vm;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseWebsiteMonitorUI(string machineId)
        {
            this.InitializeComponent();
            this.machineId = machineId;
            tmp_btn_dic = new Dictionary<eShortColumn, ToggleButton>();
            // Runs the derived override, which reads machineId, so the field must be set before
            // this call; the override runs before the derived constructor body.
            CreateViewModel();

            this.Loaded += BaseWebsiteMonitorUI_Loaded;
            // Unregisters from the messenger and deactivates the view model on unload; Loaded sets
            // both up again if the control is shown again.
            this.Unloaded += delegate(object sender, RoutedEventArgs e)
            {
                IMessengerEx.Unregister(machineId, this, eNotifyType.FuncRightsChangedNotify);
                tmp_vm.IsActive = false;
            };
        }

        void BaseWebsiteMonitorUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Rights notifications are subscribed to only in cloud login mode.
            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                IMessengerEx.Register(machineId, this, eNotifyType.FuncRightsChangedNotify, new Action<NotificationMessage>(OnFuncRightsChanged));
            }

            // Activation and the load command run on every Loaded, before the one-time setup
            // below.
            tmp_vm.IsActive = true;
            tmp_vm.LoadCommand.Execute(e);

            if (tmp_btn_dic == null)
            {
                tmp_btn_dic = new Dictionary<eShortColumn, ToggleButton>();
            }

            // Header grids load again with the control and re-register their buttons, so stale
            // entries are removed here.
            tmp_btn_dic.Clear();

            // Everything below attaches handlers, which would fire more than once per event if
            // attached on every load.
            if (isInit)
            {
                return;
            }

            isInit = true;
            // Kept so that a header click can scroll the list back to the top before re-sorting.
            tmp_scrollViewer = VisualTreeTool.GetChildObjects<ScrollViewer>(listView, typeof(ScrollViewer), "DG_ScrollViewer");
            if (YSClient.OEMConfig.ShowCloudLogin)
            {
                // The third row sizes to its content only when the page message panel is shown.
                panelContent.RowDefinitions[2].Height = GridLength.Auto;
                panelPageMessage.Visibility = Visibility.Visible;
            }
            // Save and cancel both run their command and then switch the view from panel2 back to
            // panel1.
            btnSave.Click += delegate(object sender2, RoutedEventArgs e2)
            {
                tmp_vm.SaveConnectCommand.Execute(null);
                panel2.Visibility = Visibility.Collapsed;
                panel1.Visibility = Visibility.Visible;
            };
            btnCancel.Click += delegate(object sender2, RoutedEventArgs e2)
            {
                tmp_vm.CancelConnectCommand.Execute(null);
                panel2.Visibility = Visibility.Collapsed;
                panel1.Visibility = Visibility.Visible;
            };

            // Records only non-null selections, so clearing the selection in tmp_vm_OnSourceChange
            // keeps selectName for the restore.
            listView.SelectionChanged += delegate(object sender2, SelectionChangedEventArgs e2)
            {
                CommSiteMonitor tmp_csm = this.listView.SelectedItem as CommSiteMonitor;
                if (tmp_csm == null)
                {
                    return;
                }

                if (tmp_csm.Name == selectName)
                {
                    return;
                }

                this.selectName = tmp_csm.Name;
            };
        }

        /// <summary>
        /// 创建viewModel
        /// </summary>
        protected virtual void CreateViewModel()
        {
            // Without a view model from the override, nothing is wired and the DataContext stays
            // unset.
            if (tmp_vm == null)
            {
                return;
            }

            tmp_vm.OnSourceChange += new EventHandlerEx(tmp_vm_OnSourceChange);
            this.DataContext = tmp_vm;
        }


        /// <summary>
        /// After the source is replaced the old selected object may no longer be in the list, so
        /// the selection is cleared and the row with the remembered name is selected again; if
        /// several rows share that name, the first one is used.
        /// </summary>
        void tmp_vm_OnSourceChange(object sender)
        {
            this.listView.SelectedItem = null;
            if (string.IsNullOrEmpty(this.selectName))
            {
                return;
            }

            CommSiteMonitor tmp_csm = tmp_vm.Source.FirstOrDefault(A => A.Name == selectName);
            if (tmp_csm == null)
            {
                return;
            }

            this.listView.SelectedItem = tmp_csm;
        }

        /// <summary>
        /// 做具体格子处理
        /// </summary>
        private void GridRow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only on a double click, and passes the list's selected row rather than reading
            // the row from the sender.
            if (e.ClickCount != 2)
            {
                return;
            }

            CommSiteMonitor tmp_csm = this.listView.SelectedItem as CommSiteMonitor;
            if (tmp_csm == null)
            {
                return;
            }

            tmp_vm.MouseDoubleClickCommand.Execute(tmp_csm);
        }

        /// <summary>
        /// Registers each tagged toggle button inside a tagged header grid under the column its tag
        /// parses to, replacing any button already stored for that column, and then restyles the
        /// headers.
        /// </summary>
        private void headerGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid tmp_grid = sender as Grid;
            if (tmp_grid == null)
            {
                return;
            }

            // Grids without a tag are not sort headers and register nothing.
            if (tmp_grid.Tag == null)
            {
                return;
            }

            List<ToggleButton> tmp_btn_list = VisualTreeTool.GetChildObjects<ToggleButton>(tmp_grid, typeof(ToggleButton));
            if (tmp_btn_list == null)
            {
                tmp_btn_list = new List<ToggleButton>();
            }

            eShortColumn tmp_short_key;
            foreach (ToggleButton item in tmp_btn_list)
            {
                if (item.Tag == null)
                {
                    continue;
                }

                // Tags hold the integer value of the column; a non-numeric tag throws here.
                tmp_short_key = (eShortColumn)Convert.ToInt32(item.Tag.ToString());
                if (tmp_btn_dic.ContainsKey(tmp_short_key))
                {
                    tmp_btn_dic.Remove(tmp_short_key);
                }

                tmp_btn_dic.Add(tmp_short_key, item);
            }
            // Only restyle once enough headers have registered: 4 for the free columns and 7 for
            // the paid ones, matching the seven sort tags in the templates.
            if (Resource.LoginMode == eLoginMode.Single && tmp_btn_dic.Count >= 4)
            {
                ResetDefaultUI();
            }
            else if (Resource.LoginMode == eLoginMode.Cloud)
            {
                // With the right active, and unless the user has already picked a column, the
                // default becomes NetFlowOutTotal descending and the rows are sorted to match.
                if (this.tmp_vm.PayResult != null && this.tmp_vm.PayResult.errorcode == "0" && tmp_btn_dic.Count >= 7)//开了
                {
                    if (!this.userSorted)
                    {
                        tmp_select_tag = eShortColumn.NetFlowOutTotal;
                        this.sortDesc = true;
                        ResetDefaultUI();
                        this.tmp_vm.SortRows(tmp_select_tag, sortDesc);
                    }
                    else
                    {
                        // Otherwise the user's own column and direction are kept, and only the
                        // headers are repainted.
                        ResetDefaultUI();
                    }
                }
                else if (tmp_btn_dic.Count >= 4)
                {
                    ResetDefaultUI();
                }
            }
        }

        private void headerGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            Grid tmp_grid = sender as Grid;
            if (tmp_grid == null)
            {
                return;
            }

            tmp_grid.Background = Application.Current.Resources["DataGridHeaderMouseoverBrush"] as Brush;
        }

        /// <summary>
        /// Restores the header background after hover: headers without a tag go transparent, and a
        /// tagged header keeps the selected brush when it belongs to the selected group.
        /// </summary>
        private void headerGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid tmp_grid = sender as Grid;
            if (tmp_grid == null)
            {
                return;
            }

            if (tmp_grid.Tag == null)
            {
                tmp_grid.Background = new SolidColorBrush(Colors.Transparent);
                return;
            }

            // NetFlowIn and NetFlowInTotal share one header, as do NetFlowOut and NetFlowOutTotal,
            // so selecting either member highlights that header.
            List<eShortColumn> tmp_select_ints = new List<eShortColumn>();
            if (tmp_select_tag == eShortColumn.NetFlowIn || tmp_select_tag == eShortColumn.NetFlowInTotal)
            {
                tmp_select_ints.Add(eShortColumn.NetFlowIn);
                tmp_select_ints.Add(eShortColumn.NetFlowInTotal);
            }
            else if (tmp_select_tag == eShortColumn.NetFlowOut || tmp_select_tag == eShortColumn.NetFlowOutTotal)
            {
                tmp_select_ints.Add(eShortColumn.NetFlowOut);
                tmp_select_ints.Add(eShortColumn.NetFlowOutTotal);
            }
            else
            {
                tmp_select_ints.Add(tmp_select_tag);
            }

            eShortColumn tmp_current_tag = (eShortColumn)Convert.ToInt32(tmp_grid.Tag.ToString());
            if (tmp_select_ints.Contains(tmp_current_tag))
            {
                tmp_grid.Background = Application.Current.Resources["DataGridHeaderSelectedBrush"] as Brush;
            }
            else
            {
                tmp_grid.Background = new SolidColorBrush(Colors.Transparent);
            }
        }

        private void headerGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Scrolls to the top before any check, even when the click turns out not to change the
            // sort.
            if (tmp_scrollViewer != null)
            {
                tmp_scrollViewer.ScrollToHome();
            }

            Grid tmp_grid = sender as Grid;
            if (tmp_grid == null || tmp_grid.Tag == null)
            {
                return;
            }

            eShortColumn tmp_sl = (eShortColumn)Convert.ToInt32(tmp_grid.Tag.ToString());
            Point tmp_point = new Point(0, 0);
            // A flow header carries two sort targets: a click more than 108 units from its left
            // edge picks the total column. Example: X = 120 on the NetFlowIn header sorts by
            // NetFlowInTotal, and X = 40 sorts by NetFlowIn.
            if (tmp_sl == eShortColumn.NetFlowIn)
            {
                tmp_point = e.GetPosition(tmp_grid);
                if (tmp_point.X > 108)
                {
                    tmp_sl = eShortColumn.NetFlowInTotal;
                }
            }
            if (tmp_sl == eShortColumn.NetFlowOut)
            {
                tmp_point = e.GetPosition(tmp_grid);
                if (tmp_point.X > 108)
                {
                    tmp_sl = eShortColumn.NetFlowOutTotal;
                }
            }
            // Columns whose buttons are not registered, such as the flow columns after the right
            // is withdrawn, ignore clicks.
            if (!tmp_btn_dic.ContainsKey(tmp_sl))
            {
                return;
            }

            // Flipping the clicked button sets the direction: checked means descending.
            tmp_btn_dic[tmp_sl].IsChecked = !tmp_btn_dic[tmp_sl].IsChecked.Value;
            tmp_select_tag = tmp_sl;
            this.userSorted = true;
            this.sortDesc = tmp_btn_dic[tmp_sl].IsChecked.Value;
            // ResetDefaultUI reads tmp_select_tag and sortDesc, so both are set before it runs and
            // before the view model sorts.
            ResetDefaultUI();

            tmp_vm.SortRows(tmp_select_tag, sortDesc);
        }

        /// <summary>
        /// 恢复默认ui
        /// </summary>
        private void ResetDefaultUI()
        {
            Panel tmp_grid;
            foreach (var item in tmp_btn_dic)
            {
                item.Value.IsChecked = this.sortDesc;
                if (item.Key == this.tmp_select_tag)
                {
                    item.Value.Visibility = Visibility.Visible;
                    if (sortDesc && !(bool)item.Value.IsChecked)
                    {
                        item.Value.IsChecked = true;
                    }
                }
                else
                {
                    item.Value.Visibility = Visibility.Collapsed;
                }
            }

            foreach (var item in tmp_btn_dic)
            {
                // The header background being painted is the button's parent panel.
                tmp_grid = item.Value.Parent as Panel;
                if (tmp_select_tag == eShortColumn.NetFlowIn || tmp_select_tag == eShortColumn.NetFlowInTotal)
                {
                    if (item.Key == eShortColumn.NetFlowIn || item.Key == eShortColumn.NetFlowInTotal)
                    {
                        tmp_grid.Background = Application.Current.Resources["DataGridHeaderSelectedBrush"] as Brush;
                        continue;
                    }
                }
                if (tmp_select_tag == eShortColumn.NetFlowOut || tmp_select_tag == eShortColumn.NetFlowOutTotal)
                {
                    if (item.Key == eShortColumn.NetFlowOut || item.Key == eShortColumn.NetFlowOutTotal)
                    {
                        tmp_grid.Background = Application.Current.Resources["DataGridHeaderSelectedBrush"] as Brush;
                        continue;
                    }
                }
                if (item.Key == this.tmp_select_tag)
                {
                    tmp_grid.Background = Application.Current.Resources["DataGridHeaderSelectedBrush"] as Brush;
                }
                else
                {
                    tmp_grid.Background = new SolidColorBrush(Colors.Transparent);
                }
            }
        }

        /// <summary>
        /// Handles rights notifications for the ZhanDianLiuLiang pay code only.
        /// </summary>
        private void OnFuncRightsChanged(NotificationMessage notify)
        {
            PC.Common.RightsNotifyVO pay_vo = notify.Target as PC.Common.RightsNotifyVO;
            if (pay_vo == null || pay_vo.PayCode != PC.Common.ePayCode.ZhanDianLiuLiang)
            {
                return;
            }
            // WPF elements may only be changed on their owning thread, so the work is queued on
            // this control's dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Error code "0" means the site-traffic right is active and the sortable paid
                    // headers are shown.
                    if (pay_vo.PayResult.errorcode == "0")
                    {
                        colDown.HeaderTemplate = this.Resources["HeaderAlarmDownTemplate"] as DataTemplate;
                        colUp.HeaderTemplate = this.Resources["HeaderAlarmUpTemplate"] as DataTemplate;
                    }
                    else
                    {
                        colDown.HeaderTemplate = this.Resources["HeaderAlarmDownTemplate2"] as DataTemplate;
                        colUp.HeaderTemplate = this.Resources["HeaderAlarmUpTemplate2"] as DataTemplate;

                        // Removing the flow columns' buttons makes ResetDefaultUI and header
                        // clicks ignore those columns.
                        List<eShortColumn> tmp_colums = new List<eShortColumn>()
                        {
                            eShortColumn.NetFlowIn,
                            eShortColumn.NetFlowInTotal,
                            eShortColumn.NetFlowOut,
                            eShortColumn.NetFlowOutTotal
                        };
                        tmp_colums.ForEach(delegate(eShortColumn A)
                            {
                                tmp_btn_dic.Remove(A);
                            });

                        // If the current sort used a withdrawn column, it falls back to PV
                        // descending and the rows are re-sorted.
                        if (!tmp_colums.Contains(this.tmp_select_tag))
                        {
                            return;
                        }
                        this.tmp_select_tag = eShortColumn.PV;
                        this.sortDesc = true;
                        ResetDefaultUI();
                        this.tmp_vm.SortRows(this.tmp_select_tag, this.sortDesc);
                    }
                }));
        }
    }
}
