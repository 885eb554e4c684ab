/*
 * Code-behind for a list of IISPoolMonitor rows, plus value converters for bindings. The control
 * creates a MonitorAppPoolViewModel, marks it active while loaded and runs its LoadCommand on
 * every Loaded. Header Grids register themselves by numeric Tag in tmp_dic. A header click picks
 * the sort column and direction, repaints every header through ResetDefaultUI and calls SortRows.
 * The selected row's Name is remembered so that row can be selected again when the view model
 * reports a new source. The converters turn byte counts, flags and numbers into text or brushes,
 * and fall back to placeholder text or black on bad input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using PC.Common;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Media;

namespace DormeDor.Monitor.Web
{
    /// <summary>
    /// MonitorAppPoolUI.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorAppPoolUI : UserControl
    {
        /// <summary>
        /// Guards the one-time work in MonitorAppPoolUI_Loaded, because Loaded can fire again each
        /// time the control re-enters the visual tree.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Maps each sort column to its header Grid. headerGrid_Loaded fills it and ResetDefaultUI
        /// walks it to repaint the headers.
        /// </summary>
        Dictionary<eShortColumn, Grid> tmp_dic;

        eShortColumn tmp_select_tag = eShortColumn.Name;

        /// <summary>
        /// Starts false, so the first sort is ascending on Name, matching the ascending default
        /// that ResetDefaultUI gives Tag "10".
        /// </summary>
        bool sortDesc;

        /// <summary>
        /// Name of the last selected pool. It survives source refreshes so tmp_vm_OnSourceChange
        /// can select the matching new item.
        /// </summary>
        string selectName;

        /// <summary>
        /// Stays null if no descendant named DG_ScrollViewer is found.
        /// headerGrid_MouseLeftButtonDown checks for that.
        /// </summary>
        ScrollViewer tmp_scrollViewer;

         protected  MonitorAppPoolViewModel tmp_vm;

        public MonitorAppPoolUI(string machineId)
        {
            InitializeComponent();
            tmp_dic = new Dictionary<eShortColumn, Grid>();
            tmp_select_tag = eShortColumn.Name;
            // The factory result is cast with as. Any type other than MonitorAppPoolViewModel
            // leaves tmp_vm null, and the next line then throws.
            tmp_vm =  DialogViewModel.CreateViewModel(machineId, typeof(MonitorAppPoolViewModel)) as MonitorAppPoolViewModel;
            tmp_vm.OnSourceChange += new EventHandlerEx(tmp_vm_OnSourceChange);
            this.DataContext = tmp_vm;
            this.Loaded += MonitorAppPoolUI_Loaded;
            // IsActive is true only between Loaded and Unloaded.
            this.Unloaded += (e, s) => {
                tmp_vm.IsActive = false;
            };
        }

         private void MonitorAppPoolUI_Loaded(object sender, RoutedEventArgs e)
         {
             tmp_vm.IsActive = true;
             // LoadCommand runs on every Loaded, before the isInit check, so each re-entry into
             // the tree reloads the data.
             tmp_vm.LoadCommand.Execute(e);
             if (tmp_dic == null)
             {
                 tmp_dic = new Dictionary<eShortColumn, Grid>();
             }

             // Registered headers are dropped here and added back by headerGrid_Loaded.
             tmp_dic.Clear();


             if (isInit)
             {
                 return;
             }

             isInit = true;

             tmp_scrollViewer  = VisualTreeTool.GetChildObjects<ScrollViewer>(listView, typeof(ScrollViewer), "DG_ScrollViewer");

             // A null selection, such as the one tmp_vm_OnSourceChange sets first, returns early
             // so that selectName is kept for the reselect.
             this.listView.SelectionChanged += (sender2, args) => {

                 IISPoolMonitor tmp_vo = this.listView.SelectedItem as IISPoolMonitor;
                 if (tmp_vo == null) return;

                 if (tmp_vo.Name == selectName) return;

                 this.selectName = tmp_vo.Name;
             };
         }

        /// <summary>
        /// Acts only on a double click (ClickCount 2). The name is stored before the command runs
        /// so the row can be reselected after any source change the command causes.
        /// </summary>
        private void GridRow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2)
            {
                return;
            }
            IISPoolMonitor tmp_vo = this.listView.SelectedItem as IISPoolMonitor;
            if (tmp_vo == null) return;

            this.selectName = tmp_vo.Name;

            tmp_vm.MouseDoubleClickCommand.Execute(tmp_vo);
        }

        private void headerGrid_Loaded(object sender, RoutedEventArgs e)
        {
            Grid tmp_grid = sender as Grid;

            if (tmp_grid == null || tmp_grid.Tag == null) return;

            // Tag is the text from the XAML, parsed as an int and cast. "10" is the Name column. A
            // non-numeric Tag throws here.
            eShortColumn evalue = (eShortColumn)Convert.ToInt32(tmp_grid.Tag.ToString());

            // Dictionary.Add throws on a duplicate key. Removing the existing entry first lets the
            // newer Grid for the same column replace it.
            if (tmp_dic.ContainsKey(evalue)) { tmp_dic.Remove(evalue); }

            tmp_dic.Add(evalue, tmp_grid);


            // Three header templates carry Tags 10, 20 and 21. Once all three are registered, the
            // highlight and arrow are applied to the current sort column.
            if (tmp_dic.Count >= 3)
            {
                ResetDefaultUI();
            }
        }

        private void headerGrid_MouseEnter(object sender, MouseEventArgs e)
        {

            Grid tmp_grid = sender as Grid;

            if (tmp_grid == null) return;

            // If the resource is missing or is not a Brush, as yields null and the background is
            // cleared.
            tmp_grid.Background = Application.Current.Resources["DataGridHeaderMouseoverBrush"] as Brush;
        }

        private void headerGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            Grid tmp_grid = sender as Grid;

            if (tmp_grid == null) return;

            if (tmp_grid.Tag == null)
            {
                tmp_grid.Background = new SolidColorBrush(Colors.Transparent);
                return;
            }

            eShortColumn evalue = (eShortColumn)Convert.ToInt32(tmp_grid.Tag.ToString());

            // Only the current sort column keeps the selected brush after the pointer leaves.
            // Every other header goes transparent.
            if (tmp_select_tag == evalue)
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
            if (this.tmp_scrollViewer != null)
            {
                this.tmp_scrollViewer.ScrollToHome();
            }

            var grid = sender as Grid;
            if (grid == null || grid.Tag == null) return;

            // Each tagged header must hold a ToggleButton as a direct child. Otherwise tmp_toggle
            // is null and the IsChecked access below throws.
            var tmp_toggle = FindControl(grid);

            eShortColumn tmp_evalue = (eShortColumn)Convert.ToInt32(grid.Tag.ToString());


            // Clicking the current column flips its direction, while a new column starts ascending
            // for Name and descending otherwise. For example, if rows are sorted by Name
            // ascending, clicking Name sets IsChecked to true and sortDesc becomes true. Clicking
            // column 20 next sets it true again, so rows sort descending by that column.
            if (tmp_select_tag == tmp_evalue)
            {

                tmp_toggle.IsChecked = !tmp_toggle.IsChecked.Value;
            }
            else
            {
                tmp_toggle.IsChecked = tmp_evalue == eShortColumn.Name ? false : true;//true 降序
            }

            this.sortDesc = tmp_toggle.IsChecked.Value;

            tmp_select_tag = tmp_evalue;

            // Headers are repainted before SortRows, so the arrow and highlight already show the
            // new column when the rows are reordered.
            ResetDefaultUI();

            tmp_vm.SortRows(tmp_select_tag, sortDesc);
        }

        /// <summary>
        /// Searches direct children only and returns the first ToggleButton. It returns null when
        /// there are no children or none of them is a ToggleButton.
        /// </summary>
        private ToggleButton FindControl(Grid baseGrid)
        {
            if (baseGrid == null || baseGrid.Children.Count == 0)
            {
                return null;
            }

            ToggleButton arrow = null;

            foreach (FrameworkElement fe in baseGrid.Children)
            {
                if (fe is ToggleButton)
                {
                    arrow = fe as ToggleButton;
                    break;
                }
            }

            return arrow;
        }

        /// <summary>
        /// The selected column's arrow is set from sortDesc, so it agrees with the direction last
        /// passed to SortRows.
        /// </summary>
        private void ResetDefaultUI()
        {
            ToggleButton arrow;
            foreach (KeyValuePair<eShortColumn, Grid> item in tmp_dic)
            {
                arrow = FindControl(item.Value);
                if (item.Key == tmp_select_tag)
                {
                    item.Value.Background = Application.Current.Resources["DataGridHeaderSelectedBrush"] as Brush;
                    if (arrow != null)
                    {
                        arrow.Visibility = System.Windows.Visibility.Visible;
                        arrow.IsChecked = this.sortDesc;
                    }

                }
                else
                {
                    item.Value.Background = new SolidColorBrush(Colors.Transparent);
                    if (arrow != null)
                    {
                        arrow.Visibility = System.Windows.Visibility.Hidden;
                        // Hidden arrows are reset to each column's starting direction: ascending
                        // for Tag "10", descending otherwise.
                        arrow.IsChecked = item.Value.Tag == null ? true : item.Value.Tag.ToString() == "10" ? false : true;
                    }
                }
            }
        }

        void tmp_vm_OnSourceChange(object sender)
        {
            // Clearing the selection first drops the item from the old source. SelectionChanged
            // ignores the null.
            this.listView.SelectedItem = null;

            if (string.IsNullOrEmpty(selectName)) return;


            // Matches by Name rather than by reference, because the new source may hold new
            // objects. For example, with selectName "PoolA", the first item named PoolA is
            // selected. If no such item exists, the list stays unselected but selectName is kept,
            // so the row is selected again if it comes back.
            IISPoolMonitor tmp_s = tmp_vm.Source.FirstOrDefault(A => A.Name == selectName);

            if (tmp_s == null) return;

            this.listView.SelectedItem = tmp_s;
        }
    }


    /// <summary>
    /// 字节数转字符串
    /// </summary>
    public class BytesConvert : System.Windows.Data.IValueConverter
    {

        /// <summary>
        /// Thresholds use &gt;=, so 1024 gives "1 KB" and 1536 gives "1.5 KB", rounded to two
        /// decimals. Null, or text that is not a number, returns the placeholder text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string reStr = "未配置";

            if (value == null)
            {
                return reStr;
            }

            try
            {
                double tmp_bytes = Double.Parse(value.ToString());

                if (tmp_bytes >= 1024 * 1024 * 1024)
                {
                    //GB
                    return Math.Round(tmp_bytes / 1024 / 1024 / 1024, 2) + " GB";

                }
                else if (tmp_bytes >= 1024 * 1024)
                {
                    //MB
                    return Math.Round(tmp_bytes / 1024 / 1024, 2) + " MB";
                }
                else if (tmp_bytes >= 1024)
                {
                    //KB
                    return Math.Round(tmp_bytes / 1024, 2) + " KB";
                }
                else
                {
                    return tmp_bytes + " B";
                }

            }
            catch (Exception)
            {
                return reStr;
            }

        }

        /// <summary>
        /// Supports one-way conversion only. Converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// flow转相关前景颜色
    /// </summary>
    public class FlowToForegroundConvert : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush color;

            try
            {
                // A null or non-bool value makes the unboxing cast throw, and the catch turns that
                // into black.
                if ((bool)value)
                {
                    color = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    color = new SolidColorBrush(Colors.Gray);
                }

                return color;
            }
            catch (Exception)
            {
                color = new SolidColorBrush(Colors.Black);

                return color;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return long.Parse(value.ToString()) * 1024 * 1024;
        }
    }

    /// <summary>
    /// 转换MB
    /// </summary>
    public class BytesToMBConvert : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// On any parse failure, including a null value, the input is returned unchanged instead of
        /// a number.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                long tmp = long.Parse(value.ToString());

                // Integer division truncates. For example, 1572864 gives 1 and 2047 gives 0.
                return tmp / 1024 / 1024;

            }
            catch (Exception)
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long tmp = 0;

            if (value == null) return tmp;

            if (string.IsNullOrEmpty(value.ToString())) return tmp;

            // TryParse sets tmp to 0 when it fails, so unparsable text also yields 0. For example,
            // "5" gives 5 * 1024 * 1024 = 5242880.
            if (!long.TryParse(value.ToString(), out tmp)) return tmp;

            return tmp * 1024 * 1024;
        }
    }
    public class BytesToKBConvert : System.Windows.Data.IValueConverter
    {


        /// <summary>
        /// Truncates like BytesToMBConvert, so 1536 gives 1 and 1023 gives 0. Bad input is returned
        /// unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                long tmp = long.Parse(value.ToString());

                return tmp / 1024;

            }
            catch
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long tmp = 0;

            if (value == null) return tmp;

            if (string.IsNullOrEmpty(value.ToString())) return tmp;

            if (!long.TryParse(value.ToString(), out tmp)) return tmp;

            // For example, "12" gives 12288. Null, empty or non-numeric text gives 0.
            return tmp * 1024;
        }
    }

    public class BytesToMBMultiConvert : IMultiValueConverter
    {
        /// <summary>
        /// values[0] is a flag that must be true, and values[1] is a whole-number byte count. A
        /// wrong number of values, a false or non-bool flag, or a non-integer count each give the
        /// placeholder text.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return "未配置";
            }

            try
            {
                if (!(bool)values[0])
                {
                    return "未配置";
                }

                double tmp_bytes = long.Parse(values[1].ToString());

                // Thresholds here are strict, unlike BytesConvert. Exactly 1024 gives "1024 Byte"
                // here but "1 KB" there, and 1025 gives "1 KB" after rounding.
                if (tmp_bytes > 1024 * 1024 * 1024)
                {//大于GB
                    return Math.Round(tmp_bytes / 1024 / 1024 / 1024, 2) + " GB";

                }
                else if (tmp_bytes > 1024 * 1024)
                {//大于MB
                    return Math.Round(tmp_bytes / 1024 / 1024, 2) + " MB";
                }
                else if (tmp_bytes > 1024)
                {//大于KB
                    return Math.Round(tmp_bytes / 1024, 2) + " KB";
                }
                else
                {
                    return tmp_bytes + " Byte";
                }

            }
            catch
            {
                return "未配置";
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TextMultiConverter : IMultiValueConverter
    {

        /// <summary>
        /// Applies the same flag check as BytesToMBMultiConvert, then returns the second value's
        /// text, with the parameter appended after a space when given. For example, {true, 42} with
        /// parameter "MB" gives "42 MB".
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return "未配置";
            }

            try
            {
                if (!(bool)values[0])
                {
                    return "未配置";
                }

                if (parameter == null)
                {
                    return values[1].ToString();
                }
                else
                {
                    return string.Format("{0} {1}", values[1].ToString(), parameter.ToString());
                }


            }
            catch
            {
                return "未配置";
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TextForegroundMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// Expects four values: two flags, then two numbers. Parameter "1" skips the first flag,
        /// but the second flag must be true. Both numbers must be non-zero, so a second number of 0
        /// never gives red. For example, 90 against 80 gives red, 80 against 80 gives red, and 79
        /// against 80 gives black. A wrong count, non-bool flags or non-numeric text fall back to
        /// black.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            try
            {
                if (values == null || values.Length != 4)
                {
                    return new SolidColorBrush(Colors.Black);
                }

                if (parameter == null || parameter.ToString() != "1")
                {
                    if (!(bool)values[0])
                    {
                        return new SolidColorBrush(Colors.Black);
                    }
                }
                if (!(bool)values[1])
                {
                    return new SolidColorBrush(Colors.Black);
                }

                long tmp_v = System.Convert.ToInt64(values[2].ToString());

                long tmp_v2 = System.Convert.ToInt64(values[3].ToString());

                if (tmp_v == 0 || tmp_v2 == 0)
                {
                    return new SolidColorBrush(Colors.Black);
                }

                if (tmp_v >= tmp_v2)
                {
                    return new SolidColorBrush(Colors.Red);
                }
                return new SolidColorBrush(Colors.Black);

            }
            catch (Exception)
            {
                return new SolidColorBrush(Colors.Black);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }


    }
}
