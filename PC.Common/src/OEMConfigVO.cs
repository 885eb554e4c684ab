/*
 * Bindable branding settings: title, image and style paths, the register, password-reset, callback
 * and help-centre addresses, and flags that show or hide login and menu features. Every property
 * except IsDisableHighProtect raises OnPropertyChanged on a real change. String settings start
 * null. The Show flags and IsAboutShow start true and IsSupportUsbKey starts false, so an unset
 * flag keeps a feature visible but leaves USB-key support off.
 */
using System.Xml.Serialization;

namespace PC.Common
{
    public class OEMConfigVO : BaseVO
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get { return title; } set { if (title != value) { title = value; OnPropertyChanged("Title"); } } }
        private string title = null;

        /// <summary>
        /// Logo路径
        /// </summary>
        public string LogoUrl { get { return logoUrl; } set { if (logoUrl != value) { logoUrl = value; OnPropertyChanged("LogoUrl"); } } }
        private string logoUrl = null;

        /// <summary>
        /// 样式路径
        /// </summary>
        public string StyleUrl { get { return styleUrl; } set { if (styleUrl != value) { styleUrl = value; OnPropertyChanged("StyleUrl"); } } }
        private string styleUrl = null;

        /// <summary>
        /// 登陆页面背景图
        /// </summary>
        public string LoginBgUrl { get { return loginBgUrl; } set { if (loginBgUrl != value) { loginBgUrl = value; OnPropertyChanged("LoginBgUrl"); } } }
        private string loginBgUrl = null;

        /// <summary>
        /// 标题栏图片路径
        /// </summary>
        public string TitleImgUrl { get { return titleImgUrl; } set { if (titleImgUrl != value) { titleImgUrl = value; OnPropertyChanged("TitleImgUrl"); } } }
        private string titleImgUrl = null;

        /// <summary>
        /// 是否显示云登陆按钮
        /// </summary>
        public bool ShowCloudLogin { get { return showCloudLogin; } set { if (showCloudLogin != value) { showCloudLogin = value; OnPropertyChanged("ShowCloudLogin"); } } }
        /// <summary>
        /// Defaults to true, so the cloud login button stays visible unless it is set to false.
        /// </summary>
        private bool showCloudLogin = true;

        /// <summary>
        /// 是否显示注册按钮
        /// </summary>
        public bool ShowLoginRegister { get { return showLoginRegister; } set { if (showLoginRegister != value) { showLoginRegister = value; OnPropertyChanged("ShowLoginRegister"); } } }
        private bool showLoginRegister = true;

        /// <summary>
        /// 注册地址
        /// </summary>
        public string RegisterUrl { get { return registerUrl; } set { if (registerUrl != value) { registerUrl = value; OnPropertyChanged("RegisterUrl"); } } }
        /// <summary>
        /// RegisterUrl and ForgetPasswordUrl start null, like every string setting here.
        /// </summary>
        private string registerUrl = null;

        /// <summary>
        /// 忘记密码地址
        /// </summary>
        public string ForgetPasswordUrl { get { return forgetPasswordUrl; } set { if (forgetPasswordUrl != value) { forgetPasswordUrl = value; OnPropertyChanged("ForgetPasswordUrl"); } } }
        private string forgetPasswordUrl = null;

        /// <summary>
        /// 是否显示回拨.
        /// </summary>
        public bool ShowReback { get { return showReback; } set { if (showReback != value) { showReback = value; OnPropertyChanged("ShowReback"); } } }
        /// <summary>
        /// ShowReback defaults to true while its companion RebackAPIUrl defaults to null.
        /// </summary>
        private bool showReback = true;

        /// <summary>
        /// 回拨API接口.
        /// </summary>
        public string RebackAPIUrl { get { return rebackAPIUrl; } set { if (rebackAPIUrl != value) { rebackAPIUrl = value; OnPropertyChanged("RebackAPIUrl"); } } }
        private string rebackAPIUrl = null;

        /// <summary>
        /// 是否显示专家服务
        /// </summary>
        public bool ShowHelpCenter { get { return showHelpCenter; } set { if (showHelpCenter != value) { showHelpCenter = value; OnPropertyChanged("ShowHelpCenter"); } } }
        /// <summary>
        /// ShowHelpCenter defaults to true while HelpCenterUrl starts null.
        /// </summary>
        private bool showHelpCenter = true;

        /// <summary>
        /// 专家服务
        /// </summary>
        public string HelpCenterUrl { get { return helpCenterUrl; } set { if (helpCenterUrl != value) { helpCenterUrl = value; OnPropertyChanged("HelpCenterUrl"); } } }
        private string helpCenterUrl = null;

        /// <summary>
        /// 是否显示关于
        /// </summary>
        public bool IsAboutShow { get { return isAboutShow; } set { if (isAboutShow != value) { isAboutShow = value; OnPropertyChanged("IsAboutShow"); } } }
        private bool isAboutShow = true;

        /// <summary>
        /// 是否支持硬加密锁
        /// </summary>
        public bool IsSupportUsbKey { get { return isSupportUsbKey; } set { if (isSupportUsbKey != value) { isSupportUsbKey = value; OnPropertyChanged("IsSupportUsbKey"); } } }
        /// <summary>
        /// The only plain boolean here that defaults to false.
        /// </summary>
        private bool isSupportUsbKey = false;

        /// <summary>
        /// 是否显示400电话号码
        /// </summary>
        public bool? IsShow400Tel { get { return isShow400Tel; } set { if (isShow400Tel != value) { isShow400Tel = value; OnPropertyChanged("IsShow400Tel"); } } }
        /// <summary>
        /// Null by default, a third state besides true and false.
        /// </summary>
        private bool? isShow400Tel = null;

        /// <summary>
        /// 是否禁用高级防护
        /// </summary>
        public bool IsDisableHighProtect
        {
            get
            {
                return _isDisableHighProtect;
            }
            set
            {
                // Changes are stored without calling OnPropertyChanged, so bound controls are not
                // told when this value changes.
                if (_isDisableHighProtect != value)
                {
                    _isDisableHighProtect = value;
                }
            }
        }
        private bool _isDisableHighProtect = false;
    }
}
