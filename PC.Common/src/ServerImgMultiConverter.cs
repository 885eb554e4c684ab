/*
 * Multi-binding converter that picks a pack URI string for a server's operating-system icon from
 * its OS type and online state. Windows and Linux each map to one icon when online and a second
 * variant when offline. Any other type keeps the default icon, or its alternate when the parameter
 * asks for it. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PC.Common
{
    /// <summary>
    /// 服务器状态图标更换模块
    /// </summary>
    public class ServerImgMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// 状态转换
        /// </summary>
        /// <param name="values">值：1、服务器类型（endpoint）2、是否在线</param>
        /// <param name="targetType"></param>
        /// <param name="parameter">输入1：强制显示为白色</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string pngPath = "pack://application:,,,/Images/other/os_pc_ico.png";
            // A parameter whose text is "1" swaps the default icon for its alternate, which only
            // shows when the OS type is neither Windows nor Linux.
            if (parameter != null && parameter.ToString() == "1")
            {
                pngPath = "pack://application:,,,/Images/other/os_pc_ico_2.png";
            }
            try
            {
                // values[0] must unbox to OSType. A wrong type, a null, or too few values throws,
                // and the catch returns the default path.
                if ((OSType)values[0] == OSType.ePLANTFORM_WINDOWS)
                {
                    // Online means values[1] prints exactly "1". Any other value, including a
                    // boolean true (which prints "True"), picks the offline icon.
                    if (values[1].ToString() == "1") //在线
                    {
                        pngPath = "pack://application:,,,/Images/other/os_windows.png";
                    }
                    else
                    {
                        pngPath = "pack://application:,,,/Images/other/os_windows_2.png";
                    }
                }
                if ((OSType)values[0] == OSType.ePLANTFORM_LINUX)
                {
                    if (values[1].ToString() == "1") //在线
                    {
                        pngPath = "pack://application:,,,/Images/other/os_linux.png";
                    }
                    else
                    {
                        pngPath = "pack://application:,,,/Images/other/os_linux_2.png";
                    }
                }
                return pngPath;
            }
            catch
            {
                return pngPath;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
