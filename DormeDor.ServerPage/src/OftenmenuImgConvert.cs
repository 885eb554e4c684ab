/*
 * A one-way WPF converter that turns an eFuncType value into a pack URI string for an icon under
 * Images/often in the application's resources. Eleven function types have their own image. Any
 * other value, and any input the cast rejects, falls back to os.png, which is also the image for
 * System_Preotect_OS. The result is a string, not an image object, so the binding target must
 * accept or convert a URI string.
 */
namespace DormeDor.ServerPage
{
    using PC.Common;
    using System;
    using System.Windows.Data;

    /// <summary>
    /// 常用工具菜单图片转换器
    /// </summary>
    public class OftenmenuImgConvert : IValueConverter
    {
        #region IValueConverter 成员
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Default icon, kept when the switch matches no case or the cast throws.
            string imgpath = "pack://application:,,,/Images/often/os.png";
            try
            {
                // Unboxing cast: a null value, or a boxed value whose type is not compatible with
                // eFuncType, throws here, and the catch returns the default path.
                eFuncType pitem = (eFuncType)value;

                switch (pitem)
                {
                    case eFuncType.System_Preotect_OS: // 系统维护
                        // Same path as the default, so this case only makes the mapping explicit.
                        imgpath = "pack://application:,,,/Images/often/os.png";
                        break;
                    case eFuncType.System_Protect_DormeDor: // 自我保护免疫
                        imgpath = "pack://application:,,,/Images/often/self_safe.png";
                        break;
                    case eFuncType.Setting_AutoScan: // 自动扫描设置
                        imgpath = "pack://application:,,,/Images/often/auto_scan.png";
                        break;
                    case eFuncType.Web_Security: // 系统安全防护
                        imgpath = "pack://application:,,,/Images/often/security.png";
                        break;
                    case eFuncType.Web_Redirect: // 状态栏点击浏览器首页重定向防护
                        imgpath = "pack://application:,,,/Images/often/redirect.png";
                        break;
                    case eFuncType.Web_Fileup: // 非法网站文件上传防护
                        imgpath = "pack://application:,,,/Images/often/fileup.png";
                        break;
                    case eFuncType.Web_AntiTamper: // 篡改与劫持防护
                        imgpath = "pack://application:,,,/Images/often/antiTamper.png";
                        break;
                    case eFuncType.Web_Flow_CC: // 用户账号隐私和系统配置信息防护
                        imgpath = "pack://application:,,,/Images/often/cc.png";
                        break;
                    case eFuncType.System_Protect_USB: // U盘保护
                        imgpath = "pack://application:,,,/Images/often/disable_usb.png";
                        break;
                    case eFuncType.System_Protect_Login: // 系统笔记本登录防护
                        imgpath = "pack://application:,,,/Images/often/login_protect.png";
                        break;
                    case eFuncType.ToolBox_ip_white_black_list: // 程序黑白名单
                        imgpath = "pack://application:,,,/Images/often/black_white_list.png";
                        break;
                }
                // 返回图片
                return imgpath;
            }
            catch (Exception )
            {
                return imgpath;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so bindings using this converter must not write to
            // the source.
            throw new NotImplementedException();
        }

        #endregion
    }
}
