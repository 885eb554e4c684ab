/*
 * Holds window and login settings that report changes. Each setter compares the incoming value
 * with the stored one and calls OnPropertyChanged with the property's name only when they differ,
 * so assigning the same value twice produces one call. The fields carry defaults that apply until
 * a setter runs.
 */
namespace PC.Common
{
    public class ClockLockConfigVO : BaseVO
    {
        /// <summary>
        /// Defaults to "1" (phone-number login). The value is a string, so any text is accepted
        /// without checking it against the documented codes.
        /// </summary>
        private string loginMode = "1";
        /// <summary>
        /// 登录模式 0：不登录，1：手机号，2：账号、密码
        /// </summary>
        public string LoginMode
        {
            get { return loginMode; }
            set
            {
                if (loginMode != value)
                {
                    loginMode = value;
                    OnPropertyChanged("LoginMode");
                }
            }
        }

        /// <summary>
        /// Defaults to "3", which the summary lists as minimize-only with program close.
        /// </summary>
        private string closeMode = "3";
        /// <summary>
        /// 终端窗口关闭模式
        ///     0:禁止关闭主窗口 
        ///     1:只能最小化主窗口
        ///     2:允许完全关闭主窗口（同时关闭程序，慎用这个选项）
        ///     3:只能最小化主窗口（只关闭程序 ）
        /// </summary>
        public string CloseMode
        {
            get { return closeMode; }
            set
            {
                if (closeMode != value)
                {
                    closeMode = value;
                    OnPropertyChanged("CloseMode");
                }
            }
        }

        private WindowStateEx windowState = WindowStateEx.Maximized;
        /// <summary>
        /// 窗口状态
        /// </summary>
        public WindowStateEx WindowState
        {
            get { return windowState; }
            set
            {
                if (windowState != value)
                {
                    windowState = value;
                    OnPropertyChanged("WindowState");
                }
            }
        }

        /// <summary>
        /// Has no initializer, so WindowSize is null until assigned, and readers must check for
        /// null before using Width or Height.
        /// </summary>
        private SizeEx windowSize;
        /// <summary>
        /// 窗口的默认大小
        /// </summary>
        public SizeEx WindowSize
        {
            get { return windowSize; }
            set
            {
                if (windowSize != value)
                {
                    windowSize = value;
                    OnPropertyChanged("WindowSize");
                }
            }
        }

        /// <summary>
        /// Starts as "0" and, like the other codes, is stored as free text.
        /// </summary>
        private string skinCode = "0";
        /// <summary>
        /// 皮肤编码
        /// </summary>
        public string SkinCode
        {
            get { return skinCode; }
            set
            {
                if (skinCode != value)
                {
                    skinCode = value;
                    OnPropertyChanged("SkinCode");
                }
            }
        }
    }
}
