/*
 * Holds one terminal's connection details, login credentials and displayed status so a view can
 * bind to them. Every writable property stores into its private field and raises OnPropertyChanged
 * with its own name only when the new value differs, so assigning the same value again is silent.
 * The two read-only address arrays are computed on each read. singlehids builds a "tcp:ip:port"
 * entry from ip and Port. hids picks between that entry and the cloud user's address depending on
 * Resource.LoginMode. MainSingleViewModel fills one instance per login and keys its shared list by
 * newMachineId.
 */
using System;

namespace PC.Common
{
    /// <summary>
    /// -1 未知; 终端信息--单机登陆VM一一对应
    /// </summary>
    public class MachineInfo : BaseVO
    {
        /// <summary>
        /// -1 未知; HIDS序列化用
        /// </summary>
        public string[] hids
        {
            // Computed on every read, so a change to the login mode or cloud user shows up at once
            // and no change notification is raised for it.
            get
            {
                // In OfflinePasswordAgain mode the terminal is reached directly, so the same
                // single-address array as singlehids is returned.
                if (Resource.LoginMode == eLoginMode.OfflinePasswordAgain) return singlehids;
                // Otherwise the target comes from the cloud login: {cloud ip, session} when a
                // cloud user with a non-empty ip exists, else a one-element array holding an empty
                // string. The array is never null and never empty.
                return Resource.LoginCloudUser == null || string.IsNullOrEmpty(Resource.LoginCloudUser.ip) ? new string[] { "" } : new string[] { Resource.LoginCloudUser.ip, this.session };
            }
        }

        /// <summary>
        /// -1 未知; 单机版Hids序列化用
        /// </summary>
        public string[] singlehids
        {
            // Computed on each read from ip and Port, so later changes to either are reflected
            // without notification.
            get
            {
                // With ip "host" and the default Port 5555 this yields {"tcp:host:5555"}. A null
                // or empty ip yields {""} rather than an empty array, so callers indexing [0]
                // still get an element.
                return string.IsNullOrEmpty(this.ip) ? new string[] { "" } : new string[] { string.Format("tcp:{0}:{1}", this.ip, this.Port) };
            }
        }

        /// <summary>
        /// -1 未知; hash MachineId
        /// </summary>
        private string _newMachineId;
        /// <summary>
        /// Key used by MainSingleViewModel to find this entry in its shared list. It is filled from
        /// the machine id returned after the first successful login, so it stays null until then.
        /// </summary>
        public string newMachineId
        {
            get
            {
                return this._newMachineId;
            }
            set
            {
                // String != compares by value here, so reassigning an equal string raises no
                // PropertyChanged.
                if (this._newMachineId != value)
                {
                    this._newMachineId = value;
                    this.OnPropertyChanged("newMachineId");
                }
            }
        }

        /// <summary>
        /// -1 未知; GroupID
        /// </summary>
        private string groupId;
        /// <summary>
        /// Notification is raised only when the value actually changes, the same as the other
        /// setters.
        /// </summary>
        public string GroupID
        {
            get
            {
                return this.groupId;
            }
            set
            {
                if (this.groupId != value)
                {
                    this.groupId = value;
                    this.OnPropertyChanged("GroupID");
                }
            }
        }

        /// <summary>
        /// -1 未知; 终端IP
        /// </summary>
        private string _ip;
        /// <summary>
        /// Used as the host in singlehids and as the key passed to JMutex when MainSingleViewModel
        /// guards against logging into the same address twice. Connect derives it from the address
        /// array.
        /// </summary>
        public string ip
        {
            get
            {
                return this._ip;
            }
            set
            {
                if (this._ip != value)
                {
                    this._ip = value;
                    this.OnPropertyChanged("ip");
                }
            }
        }

        /// <summary>
        /// -1 未知; 终端IP名称(机器IP)
        /// </summary>
        private string mip;
        /// <summary>
        /// Connect copies ip into this property, so both start equal. Setting it later does not
        /// touch ip.
        /// </summary>
        public string mIp
        {
            get
            {
                return this.mip;
            }
            set
            {
                if (this.mip != value)
                {
                    this.mip = value;
                    this.OnPropertyChanged("mIp");
                }
            }
        }

        /// <summary>
        /// -1 未知; Port
        /// </summary>
        private int port = 5555;
        /// <summary>
        /// Defaults to 5555 until Connect replaces it with the port parsed from the address array.
        /// It is the number placed after the second colon in singlehids.
        /// </summary>
        public int Port
        {
            get
            {
                return this.port;
            }
            set
            {
                if (this.port != value)
                {
                    this.port = value;
                    this.OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// -1 未知; 终端机器名称
        /// </summary>
        private string _name;
        /// <summary>
        /// Connect first sets this to the ip so the list has something to show before a real name
        /// is known.
        /// </summary>
        public string name
        {
            get
            {
                return this._name;
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value;
                    this.OnPropertyChanged("name");
                }
            }
        }

        /// <summary>
        /// -1 未知; session
        /// </summary>
        private string _session;
        /// <summary>
        /// Used as the second element of hids when logging in through a cloud user.
        /// </summary>
        public string session
        {
            get
            {
                return this._session;
            }
            set
            {
                if (this._session != value)
                {
                    this._session = value;
                    this.OnPropertyChanged("session");
                }
            }
        }

        /// <summary>
        /// -1 未知; 操作系统属性
        /// </summary>
        private OSType serverOS = OSType.None;
        /// <summary>
        /// Starts as OSType.None and is set from the numeric os type returned by the first-login
        /// RPC in MainSingleViewModel.
        /// </summary>
        public OSType ServerOS
        {
            get
            {
                return this.serverOS;
            }
            set
            {
                if (this.serverOS != value)
                {
                    this.serverOS = value;
                    this.OnPropertyChanged("ServerOS");
                }
            }
        }

        /// <summary>
        /// -1 未知; 操作系统版本
        /// </summary>
        private string _os_version="-";
        /// <summary>
        /// Starts as "-" so a placeholder is shown before any version is known.
        /// </summary>
        public string os_version
        {
            get
            {
                return this._os_version;
            }
            set
            {
                if (this._os_version != value)
                {
                    this._os_version = value;
                    this.OnPropertyChanged("os_version");
                }
            }
        }

        /// <summary>
        /// -1 未知; 多客户端登陆是否选中
        /// </summary>
        private bool isChecked;
        /// <summary>
        /// Selection flag for multi-terminal login lists. Changing it raises PropertyChanged for
        /// binding.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    this.OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// -1 未知; 登陆状态
        /// </summary>
        private int _onlineStatus;
        /// <summary>
        /// Stored as an int holding an eOnLineStatus value. MainSingleViewModel writes Offline on
        /// Connect and Online or Offline from the login callbacks.
        /// </summary>
        public int onlineStatus
        {
            get
            {
                return this._onlineStatus;
            }
            set
            {
                if (this._onlineStatus != value)
                {
                    this._onlineStatus = value;
                    this.OnPropertyChanged("onlineStatus");
                }
            }
        }

        /// <summary>
        /// -1 未知; 单机登陆客户端用户名
        /// </summary>
        private string _userName = string.Empty;
        /// <summary>
        /// Starts as an empty string rather than null. Connect overwrites it with the name passed
        /// in.
        /// </summary>
        public string userName
        {
            get
            {
                return this._userName;
            }
            set
            {
                if (this._userName != value)
                {
                    this._userName = value;
                    this.OnPropertyChanged("userName");
                }
            }
        }

        /// <summary>
        /// -1 未知; 单机登陆客户端密码
        /// </summary>
        private string _password = string.Empty;
        /// <summary>
        /// Starts empty, and Connect turns a null or empty argument into "". The login call sends
        /// it prefixed with "utf8:".
        /// </summary>
        public string password
        {
            get
            {
                return this._password;
            }
            set
            {
                if (this._password != value)
                {
                    this._password = value;
                    this.OnPropertyChanged("password");
                }
            }
        }

        /// <summary>
        /// -1 未知; 单机登陆客户端密码确认
        /// </summary>
        private string _passwordAgain = string.Empty;
        /// <summary>
        /// Connect normalizes it to "" the same way as password. It is also updated by the
        /// password-again-changed notification in MainSingleViewModel.
        /// </summary>
        public string passwordAgain
        {
            get
            {
                return this._passwordAgain;
            }
            set
            {
                if (this._passwordAgain != value)
                {
                    this._passwordAgain = value;
                    this.OnPropertyChanged("passwordAgain");
                }
            }
        }

        /// <summary>
        /// -1 未知; 客户端初始化状态，包含:是否已经初始化，是否登陆过
        /// </summary>
        private bool initStatus;
        /// <summary>
        /// Notifies only on a real change of the flag.
        /// </summary>
        public bool InitStatus
        {
            get
            {
                return this.initStatus;
            }
            set
            {
                if (this.initStatus != value)
                {
                    this.initStatus = value;
                    this.OnPropertyChanged("InitStatus");
                }
            }
        }

        /// <summary>
        /// -1 未知; 终端免疫力评分
        /// </summary>
        private string _scanScore;
        /// <summary>
        /// Kept as a string, so the comparison and notification are by text value.
        /// </summary>
        public string scanScore
        {
            get
            {
                return this._scanScore;
            }
            set
            {
                if (this._scanScore != value)
                {
                    this._scanScore = value;
                    this.OnPropertyChanged("scanScore");
                }
            }
        }

        /// <summary>
        /// -1 未知; 终端免疫力描述(状态)
        /// </summary>
        private string _scanDesc;
        /// <summary>
        /// Same change-only notification as scanScore.
        /// </summary>
        public string scanDesc
        {
            get
            {
                return this._scanDesc;
            }
            set
            {
                if (this._scanDesc != value)
                {
                    this._scanDesc = value;
                    this.OnPropertyChanged("scanDesc");
                }
            }
        }

        /// <summary>
        /// -1 未知; 客户端版本
        /// </summary>
        private string _softwareVersion="-";
        /// <summary>
        /// Starts as "-" as a placeholder until a version is assigned.
        /// </summary>
        public string softwareVersion
        {
            get
            {
                return this._softwareVersion;
            }
            set
            {
                if (this._softwareVersion != value)
                {
                    this._softwareVersion = value;
                    this.OnPropertyChanged("softwareVersion");
                }
            }
        }

        /// <summary>
        /// -1 未知; 可升级版本
        /// </summary>
        private string newVersion="-";
        /// <summary>
        /// Starts as "-". Stays independent of softwareVersion.
        /// </summary>
        public string NewVersion
        {
            get
            {
                return this.newVersion;
            }
            set
            {
                if (this.newVersion != value)
                {
                    this.newVersion = value;
                    this.OnPropertyChanged("NewVersion");
                }
            }
        }

        /// <summary>
        /// -1 未知; 消息数量
        /// </summary>
        private int messageCount;
        /// <summary>
        /// Int counter. Raises PropertyChanged only when the count changes.
        /// </summary>
        public int MessageCount
        {
            get
            {
                return this.messageCount;
            }
            set
            {
                if (this.messageCount != value)
                {
                    this.messageCount = value;
                    this.OnPropertyChanged("MessageCount");
                }
            }
        }

        /// <summary>
        /// -1 未知; 终端创建时间
        /// </summary>
        private DateTime createTime;
        /// <summary>
        /// Defaults to DateTime.MinValue until assigned. DateTime != compares the value, so an
        /// equal time raises nothing.
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return this.createTime;
            }
            set
            {
                if (this.createTime != value)
                {
                    this.createTime = value;
                    this.OnPropertyChanged("CreateTime");
                }
            }
        }

        /// <summary>
        /// -1 未知; 客户端防护综合状态
        /// </summary>
        private uint _protectState = 99;
        /// <summary>
        /// Starts at 99 rather than 0. Notification is raised only on change.
        /// </summary>
        public uint ProtectState
        {
            get
            {
                return this._protectState;
            }
            set
            {
                if (this._protectState != value)
                {
                    this._protectState = value;
                    this.OnPropertyChanged("ProtectState");
                }
            }
        }

    }
}
