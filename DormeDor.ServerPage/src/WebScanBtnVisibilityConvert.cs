/*
 * Maps an eScanWebType value and a parameter code to the visibility of buttons in web scan
 * results. Pairs of codes behave alike: "0" and "10" show for WebShell, WebTrojan and WebAnti, "1"
 * and "13" only for WebIgnore, and "2" and "15" only for WebInsulate. Code "16" shows for
 * WebTrojan and WebAnti, and "17" is its exact complement, so the two button groups are never both
 * Visible for one value. A null parameter, other codes, or an unreadable value return Collapsed.
 */
namespace DormeDor.ServerPage
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class WebScanBtnVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            try
            {
                if (parameter == null)
                    return result;

                // Convert.ToInt32 reads a boxed enum, an int or numeric text and turns null into
                // 0, so a null value is judged as the enum value 0.
                eScanWebType web = (eScanWebType)System.Convert.ToInt32(value);
                // 查杀，查杀暂停
                if (parameter.ToString() == "0")
                {
                    result = (web == eScanWebType.WebShell || web == eScanWebType.WebTrojan || web == eScanWebType.WebAnti) ? Visibility.Visible : Visibility.Collapsed;
                }
                // 恢复
                else if (parameter.ToString() == "1")
                {
                    result = web == eScanWebType.WebIgnore ? Visibility.Visible : Visibility.Collapsed;
                }
                // 重置
                else if (parameter.ToString() == "2")
                {
                    result = web == eScanWebType.WebInsulate ? Visibility.Visible : Visibility.Collapsed;
                }
                // 修复
                else if (parameter.ToString() == "10")
                {
                    result = web == eScanWebType.WebShell || web == eScanWebType.WebTrojan || web == eScanWebType.WebAnti
                        ? Visibility.Visible : Visibility.Collapsed;
                }
                // 恢复
                else if (parameter.ToString() == "13")
                {
                    result = web == eScanWebType.WebIgnore
                        ? Visibility.Visible : Visibility.Collapsed;
                }
                // 重置
                else if (parameter.ToString() == "15")
                {
                    result = web == eScanWebType.WebInsulate ? Visibility.Visible : Visibility.Collapsed;
                }
				// 扫描详情，按钮【删除文件】、【加入白名单】
                else if (parameter.ToString() == "16")
                {
                    result = web == eScanWebType.WebTrojan || web == eScanWebType.WebAnti ? Visibility.Visible : Visibility.Collapsed;
                }
				 // 扫描详情，按钮【忽略、重置、恢复】
                else if (parameter.ToString() == "17")
                {
                    // For example, WebShell gives Collapsed under "16" but Visible here, while
                    // WebTrojan gives the reverse.
                    result = web == eScanWebType.WebTrojan || web == eScanWebType.WebAnti ? Visibility.Collapsed : Visibility.Visible;
                }
                // Codes matching no branch reach here with the initial Collapsed.
                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
