/*
 * Decides the visibility of scan page parts from an eScanState value, with the converter parameter
 * naming which part is asked about. The parameter is compared as text, so "3" and the integer 3
 * select the same branch. Several codes give identical answers: 0 and 6 show only while an online
 * or offline scan runs, 1 and 5 only at CancelScan, and 2 and 4 only at ScanScore. A null
 * parameter, an unknown code, or a value that cannot be unboxed to eScanState yields Collapsed.
 */
namespace DormeDor.ServerPage
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// 扫描状态控件可见性转换类
    /// </summary>
    public class ScanStateToVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Without a parameter no part is selected, so the element stays collapsed.
                if (parameter == null)
                    return Visibility.Collapsed;

                // 停止按钮
                if (parameter.ToString() == "0")
                {
                    return (eScanState)value == eScanState.OffLineScaning || (eScanState)value == eScanState.OnLineScaning ? Visibility.Visible : Visibility.Collapsed;
                }
                // 恢复扫描
                else if (parameter.ToString() == "1")
                {
                    return (eScanState)value == eScanState.CancelScan ? Visibility.Visible : Visibility.Collapsed;
                }
                // 修复项目
                else if (parameter.ToString() == "2")
                {
                    return (eScanState)value == eScanState.ScanScore ? Visibility.Visible : Visibility.Collapsed;
                }
                // 扫描进度界面
                else if (parameter.ToString() == "3")
                {
                    // Shown for NerverScan, CancelScan and ScanScore, but not for either scanning
                    // state.
                    return (eScanState)value == eScanState.NerverScan || (eScanState)value == eScanState.CancelScan 
                        || (eScanState)value == eScanState.ScanScore ? Visibility.Visible : Visibility.Collapsed;
                }
                // 扫描结果
                else if (parameter.ToString() == "4")
                {
                    return (eScanState)value == eScanState.ScanScore ? Visibility.Visible : Visibility.Collapsed;
                }
                // 扫描暂停
                else if (parameter.ToString() == "5")
                {
                    return (eScanState)value == eScanState.CancelScan ? Visibility.Visible : Visibility.Collapsed;
                }
                // 暂停、停止按钮
                else if (parameter.ToString() == "6")
                {
                    return (eScanState)value == eScanState.OnLineScaning || (eScanState)value == eScanState.OffLineScaning ? Visibility.Visible : Visibility.Collapsed;
                }
                // 快速扫描页
                else if (parameter.ToString() == "7")
                {
                    // The only inverted test: every state except ScanScore, including any state
                    // not named in this converter, shows this part.
                    return (eScanState)value == eScanState.ScanScore ? Visibility.Collapsed : Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Throws, so use only in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
