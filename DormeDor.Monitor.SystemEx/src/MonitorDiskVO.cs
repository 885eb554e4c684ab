/*
 * Describes one disk for monitoring: its identity (device_id, desc, fs_type), its size and free
 * space in bytes, and its alarm settings, including a percentage threshold and a has_config flag.
 * Every property follows the same pattern: the setter stores the value and raises
 * OnPropertyChanged only on a real change. Unlike the alarm config classes, no field has an
 * initializer, so a new instance starts with null strings, zero sizes, zero intervals and false
 * flags.
 */
using PC.Common;
using PC.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// The object holds no computed values. A caller that derives a free-space percentage from
    /// free_bytes_size and total_bytes_size has to handle total_bytes_size being 0, which is its
    /// default.
    /// </summary>
    public class MonitorDiskVO : BaseVO
    {
        /// <summary>
        /// 磁盘列表项索引（磁盘标识）
        /// </summary>
        private string _device_id;
        /// <summary>
        /// Comparison with != on strings uses value equality, so assigning an equal string, even a
        /// different instance, raises no notification.
        /// </summary>
        public string device_id
        {
            get { return _device_id; }
            set
            {
                if (_device_id != value)
                {
                    _device_id = value;
                    this.OnPropertyChanged("device_id");
                }
            }
        }
        /// <summary>
        /// 磁盘描述
        /// </summary>
        private string _desc;
        public string desc
        {
            get { return _desc; }
            set
            {
                if (_desc != value)
                {
                    _desc = value;
                    this.OnPropertyChanged("desc");
                }
            }
        }

        /// <summary>
        /// 文件系统类型
        /// </summary>
        private string _fs_type;
        public string fs_type
        {
            get { return _fs_type; }
            set
            {
                if (_fs_type != value)
                {
                    _fs_type = value;
                    this.OnPropertyChanged("fs_type");
                }
            }
        }

        /// <summary>
        /// 磁盘剩余空间大小（字节）
        /// </summary>
        private long _free_bytes_size;
        /// <summary>
        /// Stored as a signed long. For example, 10 GB is 10737418240 bytes, which already exceeds
        /// the range of int.
        /// </summary>
        public long free_bytes_size
        {
            get { return _free_bytes_size; }
            set
            {
                if (_free_bytes_size != value)
                {
                    _free_bytes_size = value;
                    this.OnPropertyChanged("free_bytes_size");
                }
            }
        }

        /// <summary>
        /// 磁盘总大小（字节）
        /// </summary>
        private long _total_bytes_size;
        public long total_bytes_size
        {
            get { return _total_bytes_size; }
            set
            {
                if (_total_bytes_size != value)
                {
                    _total_bytes_size = value;
                    this.OnPropertyChanged("total_bytes_size");
                }
            }
        }

        /// <summary>
        /// 启动警告
        /// </summary>
        private bool _power;
        public bool power
        {
            get { return _power; }
            set
            {
                if (_power != value)
                {
                    _power = value;
                    this.OnPropertyChanged("power");
                }
            }
        }

        /// <summary>
        /// 报警周期，单位秒
        /// </summary>
        private uint _alarm_interval;
        /// <summary>
        /// Defaults to 0 here, not to the 10 used by the CPU, memory and network configs.
        /// </summary>
        public uint alarm_interval
        {
            get { return _alarm_interval; }
            set
            {
                if (_alarm_interval != value)
                {
                    _alarm_interval = value;
                    this.OnPropertyChanged("alarm_interval");
                }
            }
        }

        /// <summary>
        /// 报警方式
        /// </summary>
        private uint _alarm_method;
        /// <summary>
        /// Defaults to 0, where the other alarm configs default to 7.
        /// </summary>
        public uint alarm_method
        {
            get { return _alarm_method; }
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
        /// 采样周期
        /// </summary>
        private uint _sampling_interval;
        public uint sampling_interval
        {
            get { return _sampling_interval; }
            set
            {
                if (_sampling_interval != value)
                {
                    _sampling_interval = value;
                    this.OnPropertyChanged("sampling_interval");
                }
            }
        }

        /// <summary>
        /// 阈值，百分比。剩余空间低于阈值会告警
        /// </summary>
        private uint _threshold;
        /// <summary>
        /// Holds a percentage with no range check, so values above 100 are stored as they are. The
        /// default is 0.
        /// </summary>
        public uint threshold
        {
            get { return _threshold; }
            set
            {
                if (_threshold != value)
                {
                    _threshold = value;
                    this.OnPropertyChanged("threshold");
                }
            }
        }

        /// <summary>
        /// 是否存在配置
        /// </summary>
        private bool _has_config;
        /// <summary>
        /// False until set explicitly; this class never sets it from the other properties.
        /// </summary>
        public bool has_config
        {
            get { return _has_config; }
            set
            {
                if (_has_config != value)
                {
                    _has_config = value;
                    this.OnPropertyChanged("has_config");
                }
            }
        }

    }


}
