/*
 * Holds one row of the application pool list: a name, on/off and configured flags, current and
 * peak CPU and memory readings, an alarm method and a free Tag. Each setter stores the value and
 * passes the property name to OnPropertyChanged only when it differs from the stored one.
 * MonitorAppPoolUI casts list items to this type and matches them by Name to restore the selection
 * after its source changes.
 */
using PC.Common;

namespace DormeDor.Monitor.Web
{
    public class IISPoolMonitor:BaseVO
    {

        /// <summary>
        /// Declared apart from its alarm_method property further down. It starts at 7, as in
        /// CommSiteMonitor.
        /// </summary>
        private uint _alarm_method = 7;

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // MonitorAppPoolUI reselects rows by this value through FirstOrDefault. If two
                // items share a name, the first of them is picked.
                if (name != value)
                {
                    name = value;
                    this.OnPropertyChanged("Name");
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

        /// <summary>
        /// CPU readings are uint and start at 0.
        /// </summary>
        private uint _cpu_usage = 0;
        public uint cpu_usage
        {
            get { return _cpu_usage; }
            set
            {
                if (_cpu_usage != value)
                {
                    _cpu_usage = value;
                    this.OnPropertyChanged("cpu_usage");
                }
            }
        }

        private uint _max_cpu_usage = 0;
        public uint max_cpu_usage
        {
            get { return _max_cpu_usage; }
            set
            {
                if (_max_cpu_usage != value)
                {
                    _max_cpu_usage = value;
                    this.OnPropertyChanged("max_cpu_usage");
                }
            }
        }

        /// <summary>
        /// Memory readings are long, so they can exceed the uint range that the CPU readings use.
        /// </summary>
        private long _mem_used = 0;
        public long mem_used
        {
            get { return _mem_used; }
            set
            {
                if (_mem_used != value)
                {
                    _mem_used = value;
                    this.OnPropertyChanged("mem_used");
                }
            }
        }

        private long _max_mem_used = 0;
        public long max_mem_used
        {
            get { return _max_mem_used; }
            set
            {
                if (_max_mem_used != value)
                {
                    _max_mem_used = value;
                    this.OnPropertyChanged("max_mem_used");
                }
            }
        }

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

        private object tag;
        public object Tag
        {
            get { return tag; }
            set
            {
                // != on object compares references, so equal values boxed separately still count
                // as a change.
                if (tag != value)
                {
                    tag = value;
                    this.OnPropertyChanged("Tag");
                }
            }
        }
    }
}
