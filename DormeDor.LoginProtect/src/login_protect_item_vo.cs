/*
 * Describes a single access rule shown as a list item: its id and name, whether it is restricted,
 * the IP address, computer name, domain and time lists with a text summary for most of them, and
 * numeric codes for extra verification, over-privilege handling and alarms. Every property raises
 * a change notification only when the new value differs, so bindings refresh just on real changes.
 * Collections start empty rather than null, and their setters notify only when a different
 * instance is assigned; edits inside a collection are reported by ObservableCollection itself.
 */
using System;
using System.Collections.ObjectModel;

namespace DormeDor.LoginProtect
{
    public class login_protect_item_vo : PC.Common.ListBoxItemExVO
    {
        /// <summary>
        /// UUID
        /// </summary>
        string _uid;
        /// <summary>
        /// Starts null until assigned; the setter does not check the format of the value.
        /// </summary>
        public string uid
        {
            get
            {
                return _uid;
            }
            set
            {
                if (_uid != value)
                {
                    _uid = value;
                    this.OnPropertyChanged("uid");
                }
            }
        }

        /// <summary>
        /// 接收了实时客户端关闭登录授权的通知消息后改变禁用状态
        /// </summary>
        bool _is_restrict = true;
        /// <summary>
        /// Defaults to true, so a newly created rule counts as restricted until it is set to false.
        /// </summary>
        public bool is_restrict
        {
            get
            {
                return _is_restrict;
            }
            set
            {
                if (_is_restrict != value)
                {
                    _is_restrict = value;
                    this.OnPropertyChanged("is_restrict");
                }
            }
        }
        /// <summary>
        /// 规则名称
        /// </summary>
        string _uname;
        /// <summary>
        /// 规则名称
        /// </summary>
        public string uname
        {
            get
            {
                return _uname;
            }
            set
            {
                if (_uname != value)
                {
                    _uname = value;
                    this.OnPropertyChanged("uname");
                }
            }
        }
        /// <summary>
        /// 是否启用Ip
        /// </summary>
        private bool iPEnable;
        /// <summary>
        /// Stored independently of IPAddress; setting it false leaves the address list unchanged.
        /// </summary>
        public bool IPEnable
        {
            get
            {
                return iPEnable;
            }

            set
            {
                if (iPEnable != value)
                {
                    iPEnable = value;
                    OnPropertyChanged("IPEnable");
                }
            }
        }
        /// <summary>
        /// 是否启用域名
        /// </summary>
        private bool domainEnable;
        /// <summary>
        /// Likewise independent of Domains; the list keeps its entries when the flag is turned off.
        /// </summary>
        public bool DomainEnable
        {
            get
            {
                return domainEnable;
            }

            set
            {
                if (domainEnable != value)
                {
                    domainEnable = value;
                    OnPropertyChanged("DomainEnable");
                }
            }
        }
        /// <summary>
        /// Initialised to an empty collection so bindings and callers can enumerate it before any
        /// assignment; assigning null through the setter would replace it with null.
        /// </summary>
        private ObservableCollection<String> ipAddress = new ObservableCollection<string>();
        /// <summary>
        /// IP地址
        /// </summary>
        public ObservableCollection<String> IPAddress
        {
            get { return ipAddress; }
            set
            {
                if (ipAddress != value)
                {
                    ipAddress = value;
                    OnPropertyChanged("IPAddress");
                }
            }
        }

        /// <summary>
        /// The description strings start as String.Empty and are not recomputed when IPAddress
        /// changes; whoever edits the list must also set this text.
        /// </summary>
        private String ipAddressDesc = String.Empty;
        /// <summary>
        /// Ip地址描述
        /// </summary>
        public String IPAddressDesc
        {
            get
            {
                return ipAddressDesc;
            }

            set
            {
                if (ipAddressDesc != value)
                {
                    ipAddressDesc = value;
                    OnPropertyChanged("IPAddressDesc");
                }
            }
        }

        private String domainDesc = String.Empty;
        /// <summary>
        /// 域名描述
        /// </summary>
        public String DomainDesc
        {
            get
            {
                return domainDesc;
            }

            set
            {
                if (domainDesc != value)
                {
                    domainDesc = value;
                    OnPropertyChanged("DomainDesc");
                }
            }
        }

        /// <summary>
        /// Starts empty; the strings are stored as given, with no parsing of their time format
        /// here.
        /// </summary>
        private ObservableCollection<String> times = new ObservableCollection<string>();
        /// <summary>
        /// 时间限制
        /// </summary>
        public ObservableCollection<string> Times
        {
            get { return times; }
            set
            {
                if (times != value)
                {
                    times = value;
                    OnPropertyChanged("Times");
                }
            }
        }

        private String timesDesc = String.Empty;
        /// <summary>
        /// 时间限制描述
        /// </summary>
        public String TimesDesc
        {
            get
            {
                return timesDesc;
            }

            set
            {
                if (timesDesc != value)
                {
                    timesDesc = value;
                    OnPropertyChanged("TimesDesc");
                }
            }
        }


        /// <summary>
        /// Starts empty; names are kept as plain strings, so duplicates and case variants are not
        /// filtered.
        /// </summary>
        private ObservableCollection<String> pcNames = new ObservableCollection<string>();
        /// <summary>
        /// 电脑名称限制
        /// </summary>
        public ObservableCollection<string> PCNames
        {
            get { return pcNames;}
            set
            {
                if (pcNames != value)
                {
                    pcNames = value;
                    OnPropertyChanged("PCNames");
                }
            }
        }
        private ObservableCollection<String> domains = new ObservableCollection<string>();
        /// <summary>
        /// Starts empty; entries are plain strings with no format check, and DomainDesc is not
        /// derived from them.
        /// </summary>
        public ObservableCollection<string> Domains
        {
            get { return domains; }
            set
            {
                if (domains != value)
                {
                    domains = value;
                    OnPropertyChanged("Domains");
                }
            }
        }
        private String pcNamesDesc = String.Empty;
        /// <summary>
        /// Starts empty and is not derived from PCNames; changing that list does not update this
        /// text.
        /// </summary>
        public String PCNamesDesc
        {
            get
            {
                return pcNamesDesc;
            }

            set
            {
                if (pcNamesDesc != value)
                {
                    pcNamesDesc = value;
                    OnPropertyChanged("PCNamesDesc");
                }
            }
        }
        /// <summary>
        /// 是否开启额外验证 0-无 1-密保 2-双因
        /// </summary>
        uint _extend_auth;
        /// <summary>
        /// Starts at 0; any uint is accepted, with no check against the listed codes.
        /// </summary>
        public uint extend_auth
        {
            get
            {
                return _extend_auth;
            }
            set
            {
                if (_extend_auth != value)
                {
                    _extend_auth = value;
                    this.OnPropertyChanged("extend_auth");
                }
            }
        }

        
        /// <summary>
        /// 越权处理方式  1 2
        /// </summary>
        uint _treatment=1;
        /// <summary>
        /// Defaults to 1, the first of its two listed values; as with the other codes, no range
        /// check is made.
        /// </summary>
        public uint treatment
        {
            get
            {
                return _treatment;
            }
            set
            {
                if (_treatment != value)
                {
                    _treatment = value;
                    this.OnPropertyChanged("treatment");
                }
            }
        }

        /// <summary>
        /// 告警方式 0-不告警 1-弹窗告警
        /// </summary>
        uint _alarm_method;
        /// <summary>
        /// Starts at 0 and the setter accepts any uint, so values outside the two listed ones are
        /// stored as given.
        /// </summary>
        public uint alarm_method
        {
            get
            {
                return _alarm_method;
            }
            set
            {
                if (_alarm_method != value)
                {
                    _alarm_method = value;
                    this.OnPropertyChanged("alarm_method");
                }
            }
        }

        /// <summary>
        /// 开关动态口令授权访问
        /// </summary>
        bool _openDynamicToken;
        /// <summary>
        /// Starts false, so dynamic token access is off for a new rule until it is enabled.
        /// </summary>
        public bool OpenDynamicToken
        {
            get
            {
                return _openDynamicToken;
            }
            set
            {
                if (_openDynamicToken != value)
                {
                    _openDynamicToken = value;
                    this.OnPropertyChanged("OpenDynamicToken");
                }
            }
        }
    }
}
