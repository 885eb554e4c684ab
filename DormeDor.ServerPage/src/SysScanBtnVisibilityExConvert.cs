/*
 * Maps a function type value and a parameter code to a button's visibility in system scan results.
 * Code "0" shows for KillAD, BootScan and Repair, "1" only for Brushing, "2" only for FileScan,
 * "3" only for RestoreOut, "5" only for Repair, and "6" for KillAD and Repair. A null parameter,
 * any other code such as "4", or a value Convert.ToInt32 cannot read leaves the result Collapsed.
 */
namespace DormeDor.ServerPage
{
    using PC.Common;
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class SysScanBtnVisibilityExConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            try
            {
                if (parameter == null)
                    return result;

                // A null value converts to 0 and is then tested as that enum value; numeric text
                // and boxed enums both work.
                eFuncType scanType = (eFuncType)System.Convert.ToInt32(value);
                // 处理
                if (parameter.ToString() == "0")
                {
                    result = (scanType == eFuncType.KillAD || scanType == eFuncType.BootScan || scanType == eFuncType.Repair) ? Visibility.Visible : Visibility.Collapsed;
                }
                // 文件重置
                else if (parameter.ToString() == "1")
                {
                    result = scanType == eFuncType.Brushing ? Visibility.Visible : Visibility.Collapsed;
                }
                // 启动项重置
                else if (parameter.ToString() == "2")
                {
                    result = scanType == eFuncType.FileScan ? Visibility.Visible : Visibility.Collapsed;
                }
                // 恢复
                else if (parameter.ToString() == "3")
                {
                    // Compares the underlying integers, which gives the same result as comparing
                    // the enum values.
                    result = (int)scanType == (int)eFuncType.RestoreOut ? Visibility.Visible : Visibility.Collapsed;
                }
                // 扫描详情，一键修复按钮（列表中只要包含一条启动项就出现）
                else if (parameter.ToString() == "5")
                {
                    result = scanType == eFuncType.Repair ? Visibility.Visible : Visibility.Collapsed;
                }
                // 扫描详情，文件修复按钮
                else if(parameter.ToString() == "6")
                {
                    result = (scanType == eFuncType.KillAD || scanType == eFuncType.Repair) ? Visibility.Visible : Visibility.Collapsed;
                }
                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Not supported; one-way bindings only.
            throw new NotImplementedException();
        }
    }
}
