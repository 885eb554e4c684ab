/*
 * A bindable record of machine details: operating system type, CPU, system name, memory, OS
 * version and public IP. Each setter stores a new value and calls OnPropertyChanged from BaseVO
 * with the property's own name, but only when the value differs, so assigning an equal value
 * raises no notification. The string fields start as "-", so a bound view shows a dash until a
 * real value arrives, while OS starts at its enum's default value.
 */
namespace DormeDor.ServerPage
{
    using System;
    using PC.Common;

    /// <summary>
    /// 系统信息
    /// </summary>
    public class ComputeInfoVO : BaseVO
    {
        /// <summary>
        /// 操作系统类型
        /// </summary>
        private OSType os;
        /// <summary>
        /// 操作系统类型
        /// </summary>
        public OSType OS
        {
            get
            {
                return os;
            }
            set
            {
                // Enum comparison by value; setting the same OSType again leaves subscribers
                // unnotified.
                if (os != value)
                {
                    os = value;

                    OnPropertyChanged("OS");
                }
            }
        }

        /// <summary>
        /// CPU型号
        /// </summary>
        public string CPU
        {
            get
            {
                return cpu;
            }

            set
            {
                // String != compares content, not reference, so assigning an equal string held in
                // a different object does not notify.
                if (cpu != value)
                {
                    cpu = value;
                    OnPropertyChanged("CPU");
                }
            }
        }

        /// <summary>
        /// 系统名称
        /// </summary>
        public string SystemName
        {
            get
            {
                return systemName;
            }

            set
            {
                if (systemName != value)
                {
                    systemName = value;
                    OnPropertyChanged("SystemName");
                }
            }
        }

        /// <summary>
        /// 物理内存：以G为单位，如果不到G，就以M为单位
        /// </summary>
        public string Memory
        {
            get
            {
                return memory;
            }

            set
            {
                if (memory != value)
                {
                    memory = value;
                    OnPropertyChanged("Memory");
                }
            }
        }
        /// <summary>
        /// OSversion
        /// </summary>
        public string os_version
        {
            get
            {
                return _os_version;
            }

            set
            {
                if (_os_version != value)
                {
                    _os_version = value;
                    // The notified name must match the property name exactly, including its
                    // lowercase and underscore, or bindings to os_version will not refresh.
                    OnPropertyChanged("os_version");
                }
            }
        }

        /// <summary>
        /// 公网IP
        /// </summary>
        public string IP
        {
            get
            {
                return ip;
            }

            set
            {
                if (ip != value)
                {
                    ip = value;
                    OnPropertyChanged("IP");
                }
            }
        }

        private string cpu = "-";
        private string systemName = "-";
        /// <summary>
        /// Memory is stored as given; the G or M formatting is up to whoever assigns it.
        /// </summary>
        private string memory = "-";
        /// <summary>
        /// 操作系统版本
        /// </summary>
        private string _os_version = "-";
        /// <summary>
        /// 公网ip
        /// </summary>
        private string ip = "-";
    }
}
