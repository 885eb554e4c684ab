/*
 * Holds the login protection settings bound by the main view: flags that show or hide the Windows
 * and Linux sections, the remote desktop and SSH ports with their defaults, a message text, a
 * warning method key and the list of access rules. Each setter assigns only when the value differs
 * and then raises a change notification through OnPropertyChanged, so setting an equal value is
 * silent. The two default-port properties are the exception: their setters store the value without
 * notifying, so a binding will not see later changes.
 */
using System.Windows;
using System.Collections.ObjectModel;
using PC.Common;
using System.Windows.Controls;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// 登录保护配置
    /// </summary>
    public class LoginProtectVO : BaseVO
    {
        /// <summary>
        /// 是否显示windows功能
        /// </summary>
        private Visibility showWindowsFunc = Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed, so the Windows section stays hidden until something sets it to
        /// Visible.
        /// </summary>
        public Visibility ShowWindowsFunc
        {
            get
            {
                return showWindowsFunc;
            }

            set
            {
                if (showWindowsFunc != value)
                {
                    showWindowsFunc = value;
                    OnPropertyChanged("ShowWindowsFunc");
                }
            }
        }


         /// <summary>
        /// windows远程登录端口默认值
        /// </summary>
        private uint windowsRemoteDefaultPort = 3389;
        /// <summary>
        /// Defaults to 3389; the setter makes no range check and accepts any uint.
        /// </summary>
        public uint WindowsRemoteDefaultPort
        {
            get
            {
                return windowsRemoteDefaultPort;
            }

            set
            {
                if (windowsRemoteDefaultPort != value)
                {
                    windowsRemoteDefaultPort = value;
                }
            }
        }


        /// <summary>
        /// windows远程登录端口
        /// </summary>
        private uint windowsRemotePort;
        /// <summary>
        /// Starts at 0 until assigned, unlike WindowsRemoteDefaultPort which holds 3389; being
        /// unsigned, negative values cannot be stored, but values above 65535 are not rejected
        /// here.
        /// </summary>
        public uint WindowsRemotePort
        {
            get
            {
                return windowsRemotePort;
            }

            set
            {
                if (windowsRemotePort != value)
                {
                    windowsRemotePort = value;
                    OnPropertyChanged("WindowsRemotePort");
                }
            }
        }
        /// <summary>
        /// 是否显示Linux功能
        /// </summary>
        private Visibility showLinuxFunc = Visibility.Collapsed;
        public Visibility ShowLinuxFunc
        {
            get
            {
                return showLinuxFunc;
            }

            set
            {
                if (showLinuxFunc != value)
                {
                    showLinuxFunc = value;
                    OnPropertyChanged("ShowLinuxFunc");
                }
            }
        }

        /// <summary>
        /// 是否显示Linux SSH端口设置
        /// </summary>
        private Visibility showLinuxSSHPort = Visibility.Collapsed;
        /// <summary>
        /// Kept separate from ShowLinuxFunc, so the SSH port row can be hidden while the Linux
        /// section is shown; both start Collapsed.
        /// </summary>
        public Visibility ShowLinuxSSHPort
        {
            get
            {
                return showLinuxSSHPort;
            }

            set
            {
                if (showLinuxSSHPort != value)
                {
                    showLinuxSSHPort = value;
                    OnPropertyChanged("ShowLinuxSSHPort");
                }
            }
        }

        /// <summary>
        /// Linux登录SSH端口
        /// </summary>
        private uint linuxSSHPort;
        /// <summary>
        /// Starts at 0 until assigned; the separate LinuxSSHDefaultPort holds 22.
        /// </summary>
        public uint LinuxSSHPort
        {
            get
            {
                return linuxSSHPort;
            }

            set
            {
                if (linuxSSHPort != value)
                {
                    linuxSSHPort = value;
                    OnPropertyChanged("LinuxSSHPort");
                }
            }
        }

        /// <summary>
        /// SSH端口默认值
        /// </summary>
        private uint linuxSSHDefaultPort = 22;
        public uint LinuxSSHDefaultPort
        {
            get
            {
                return linuxSSHDefaultPort;
            }
            set
            {
                if (linuxSSHDefaultPort != value)
                {
                    linuxSSHDefaultPort = value;
                }
            }
        }
        /// <summary>
        /// 消息提示描述
        /// </summary>
        private string messageDesc;

        /// <summary>
        /// Starts null, not empty, until a value is assigned; string != compares by content, so
        /// setting an equal string raises nothing.
        /// </summary>
        public string MessageDesc
        {
            get
            {
                return messageDesc;
            }
            set
            {
                if (messageDesc != value)
                {
                    messageDesc = value;
                    OnPropertyChanged("MessageDesc");
                }
            }
        }

        /// <summary>
        /// 告警方式 key值
        /// </summary>
        uint _warning_method;
        /// <summary>
        /// The property name is passed as the literal "warning_method", which must match the member
        /// name for bindings to refresh.
        /// </summary>
        public uint warning_method
        {
            get
            {
                return _warning_method;
            }
            set
            {
                if (_warning_method != value)
                {
                    _warning_method = value;
                    OnPropertyChanged("warning_method");
                }
            }
        }

        /// <summary>
        /// 访问授权规则列表
        /// </summary>
        private ObservableCollection<login_protect_item_vo> _items;
        /// <summary>
        /// Starts null. The setter notifies only when a different collection instance is assigned;
        /// adding or removing rules in the current collection is reported by ObservableCollection's
        /// own events instead.
        /// </summary>
        public ObservableCollection<login_protect_item_vo> items
        {
            get
            {
                return _items;
            }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("items");
                }
            }
        }
    }
}
