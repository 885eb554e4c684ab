/*
 * Keeps counters, limits and flags in two BaseVO classes, CommSiteMonitor and CommSiteConnect,
 * whose properties all follow one pattern. Each getter returns a private field. Each setter writes
 * the field and passes the property's own name to OnPropertyChanged only when the new value
 * differs, so assigning the current value again does nothing. The name strings must match the
 * property names exactly, including lower-case ones such as request_per and net_in_total. Rates
 * and totals are held as long, while the peak rates are held as uint.
 */
using PC.Common;


namespace DormeDor.Monitor.Web
{
    public class CommSiteMonitor : BaseVO
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                // String != compares content, so assigning an equal string built elsewhere passes
                // nothing to OnPropertyChanged.
                if (name != value)
                {
                    name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Starts true, unlike isPay, isHasConfig and power, which start false.
        /// </summary>
        private bool isFlow = true;
        public bool IsFlow
        {
            get { return isFlow; }
            set
            {
                if (isFlow != value)
                {
                    isFlow = value;
                    this.OnPropertyChanged("IsFlow");
                }
            }
        }

        private bool isPay;
        public bool IsPay
        {
            get { return isPay; }
            set
            {
                if (isPay != value)
                {
                    isPay = value;
                    this.OnPropertyChanged("IsPay");
                }
            }
        }

        /// <summary>
        /// Starts at 0. It is uint, so negative counts cannot be stored.
        /// </summary>
        private uint _request_per = 0;

        /// <summary>
        /// 每秒请求数。
        /// </summary>
        public uint request_per
        {
            get
            {
                return _request_per;
            }
            set
            {
                if (_request_per != value)
                {
                    _request_per = value;
                    this.OnPropertyChanged("request_per");
                }
            }
        }

        /// <summary>
        /// Starts at 7 rather than 0, the same starting value IISPoolMonitor gives its
        /// alarm_method.
        /// </summary>
        private uint _alarm_method = 7;
        /// <summary>
        /// 发送告警方式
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

        private uint alarm_RequestsOrMem_usage;
        public uint Alarm_RequestsOrMem_usage
        {
            get { return alarm_RequestsOrMem_usage; }
            set
            {
                if (alarm_RequestsOrMem_usage != value)
                {
                    alarm_RequestsOrMem_usage = value;
                    this.OnPropertyChanged("Alarm_RequestsOrMem_usage");
                }
            }
        }
        /// <summary>
        /// The rate and total are long, while max_net_in_per below is uint. Copying a rate into the
        /// peak needs an explicit cast, and the peak cannot hold values below 0 or above
        /// uint.MaxValue (4294967295).
        /// </summary>
        private long _net_in_per = 0;

        public long net_in_per
        {
            get
            {
                return _net_in_per;
            }
            set
            {
                if (_net_in_per != value)
                {
                    _net_in_per = value;
                    this.OnPropertyChanged("net_in_per");
                }
            }
        }

        private long _net_in_total = 0;

        public long net_in_total
        {
            get
            {
                return _net_in_total;
            }
            set
            {
                if (_net_in_total != value)
                {
                    _net_in_total = value;
                    this.OnPropertyChanged("net_in_total");
                }
            }
        }
        private uint _max_net_in_per = 0;

        public uint max_net_in_per
        {
            get
            {
                return _max_net_in_per;
            }
            set
            {
                if (_max_net_in_per != value)
                {
                    _max_net_in_per = value;
                    this.OnPropertyChanged("max_net_in_per");
                }
            }
        }

        private long _net_out_per = 0;

        public long net_out_per
        {
            get
            {
                return _net_out_per;
            }
            set
            {
                if (_net_out_per != value)
                {
                    _net_out_per = value;
                    this.OnPropertyChanged("net_out_per");
                }
            }
        }

        private long _net_out_total = 0;

        public long net_out_total
        {
            get
            {
                return _net_out_total;
            }
            set
            {
                if (_net_out_total != value)
                {
                    _net_out_total = value;
                    this.OnPropertyChanged("net_out_total");
                }
            }
        }
        /// <summary>
        /// Also uint against the long net_out_per, with the same cast and range limits as
        /// max_net_in_per.
        /// </summary>
        private uint _max_net_out_per = 0;

        public uint max_net_out_per
        {
            get
            {
                return _max_net_out_per;
            }
            set
            {
                if (_max_net_out_per != value)
                {
                    _max_net_out_per = value;
                    this.OnPropertyChanged("max_net_out_per");
                }
            }
        }

        /// <summary>
        /// Starts at 0. Nothing in this class resets it.
        /// </summary>
        private uint _today_pv = 0;
        public uint today_pv
        {
            get
            {
                return _today_pv;
            }
            set
            {
                if (_today_pv != value)
                {
                    _today_pv = value;
                    this.OnPropertyChanged("today_pv");
                }
            }
        }


        private bool isHasConfig;
        public bool IsHasConfig
        {
            get { return isHasConfig; }
            set
            {
                if (isHasConfig != value)
                {
                    isHasConfig = value;
                    this.OnPropertyChanged("IsHasConfig");
                }
            }
        }

        private bool power;

        public bool Power
        {
            get { return power; }
            set
            {
                if (power != value)
                {
                    power = value;
                    this.OnPropertyChanged("Power");
                }
            }
        }

        private object tag;
        public object Tag
        {
            get { return tag; }
            set
            {
                // For object operands, != compares references. A number boxed twice, for example 5
                // and 5, counts as a change and is passed to OnPropertyChanged.
                if (tag != value)
                {
                    tag = value;
                    this.OnPropertyChanged("Tag");
                }
            }
        }
    }

    /// <summary>
    /// Pairs a current connection count with a limit and an alarm flag. Nothing in this class
    /// compares the count with the limit.
    /// </summary>
    public class CommSiteConnect : BaseVO
    {
        private uint _connections = 0;

        public uint Connections
        {
            get
            {
                return _connections;
            }

            set
            {
                if (_connections != value)
                {
                    _connections = value;
                    this.OnPropertyChanged("Connections");
                }
            }
        }

        /// <summary>
        /// The limit starts at 120, while the count starts at 0.
        /// </summary>
        private uint max_Connections = 120;
        public uint Max_Connections
        {
            get { return max_Connections; }
            set
            {
                if (max_Connections != value)
                {
                    max_Connections = value;
                    this.OnPropertyChanged("Max_Connections");
                }
            }
        }

        /// <summary>
        /// Starts false.
        /// </summary>
        private bool _alarm_power;
        public bool Alarm_Power
        {
            get
            {
                return _alarm_power;
            }
            set
            {
                if (_alarm_power != value)
                {
                    _alarm_power = value;
                    this.OnPropertyChanged("Alarm_Power");
                }
            }
        }
    }
}
