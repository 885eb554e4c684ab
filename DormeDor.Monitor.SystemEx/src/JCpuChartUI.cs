/*
 * Holds the alarm settings for CPU, memory and network monitoring as three change-notifying value
 * objects built on BaseVO. Each property setter stores a value and raises OnPropertyChanged only
 * when the new value differs, so WPF bindings and the view models that copy values field by field
 * don't get redundant notifications. The field initializers hold the defaults: alarm off,
 * alarm_interval 10, alarm_method 7, duration 900, sampling_interval 10, and thresholds of 60 for
 * CPU and memory and 5 for network. A view model can copy one instance into another field by field
 * to keep a server-confirmed snapshot beside an editable copy.
 */
using PC.Common;
using PC.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// CPU alarm settings, exposed through IUsageAlarmConfig so code written against that interface
    /// can treat them like the memory settings. Nothing here enforces a range: max_used accepts any
    /// uint, including values above 100.
    /// </summary>
    public class CpuAlarmConfigEx : BaseVO, IUsageAlarmConfig
    {

        #region 启动   警告

        /// <summary>
        /// 启动警告
        /// </summary>
        private bool _power;
        /// <summary>
        /// Master switch for the alarm; false until loaded or set, because the field has no
        /// initializer.
        /// </summary>
        public bool power
        {
            get { return _power; }
            set
            {
                // The equality check makes assigning an unchanged value a no-op, so copying a
                // whole config over an identical one raises no PropertyChanged events at all.
                if (_power != value)
                {
                    _power = value;
                    this.OnPropertyChanged("power");
                }
            }
        }
        #endregion

        #region 报警周期
        /// <summary>
        /// 报警周期，单位秒
        /// </summary>
        private uint _alarm_interval=10;
        /// <summary>
        /// Defaults to 10 seconds; 0 is accepted, since nothing checks the value.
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
        #endregion

        #region 报警方式

        /// <summary>
        /// 报警方式
        /// </summary>
        private uint _alarm_method=7;
        /// <summary>
        /// Defaults to 7 and is stored as a raw uint with no decoding in this class.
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
        #endregion

        #region 持续时间
        /// <summary>
        /// 持续时间，只有使用率超过阈值且持续时间超过duration的情况下才会报警
        /// </summary>
        private uint _duration = 900;
        /// <summary>
        /// Defaults to 900, and like every other setting it is stored without validation.
        /// </summary>
        public uint duration
        {
            get { return _duration; }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    this.OnPropertyChanged("duration");
                }
            }
        }
        #endregion

        #region CPU使用率阈值，超过该使用率则告警
        /// <summary>
        /// CPU使用率阈值，超过该使用率则告警
        /// </summary>
        private uint _max_used=60;
        /// <summary>
        /// Defaults to 60. A two-way binding to a chart's warning value can write this property, so
        /// a new value arrives through this setter and raises "max_used".
        /// </summary>
        public uint max_used
        {
            get { return _max_used; }
            set
            {
                if (_max_used != value)
                {
                    _max_used = value;
                    this.OnPropertyChanged("max_used");
                }
            }
        }
        #endregion

        #region 采样周期
        /// <summary>
        /// 采样周期
        /// </summary>
        private uint _sampling_interval=10;
        /// <summary>
        /// Defaults to 10; a value of 0 is stored as is.
        /// </summary>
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
        #endregion
    }

    /// <summary>
    /// Memory alarm settings with the same members, defaults and IUsageAlarmConfig contract as
    /// CpuAlarmConfigEx. Only the meaning of max_used differs: here it is a memory usage threshold
    /// rather than a CPU one.
    /// </summary>
    public class MemAlarmConfigEx : BaseVO, IUsageAlarmConfig
    {

        #region 启动   警告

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
        #endregion

        #region 报警周期
        /// <summary>
        /// 报警周期，单位秒
        /// </summary>
        private uint _alarm_interval=10;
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
        #endregion

        #region 报警方式

        /// <summary>
        /// 报警方式
        /// </summary>
        private uint _alarm_method=7;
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
        #endregion

        #region 持续时间
        /// <summary>
        /// 持续时间，只有使用率超过阈值且持续时间超过duration的情况下才会报警
        /// </summary>
        private uint _duration=900;
        public uint duration
        {
            get { return _duration; }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    this.OnPropertyChanged("duration");
                }
            }
        }
        #endregion

        #region 内存使用率阈值，超过该使用率则告警
        /// <summary>
        /// 内存使用率阈值，超过该使用率则告警
        /// </summary>
        private uint _max_used=60;
        public uint max_used
        {
            get { return _max_used; }
            set
            {
                if (_max_used != value)
                {
                    _max_used = value;
                    this.OnPropertyChanged("max_used");
                }
            }
        }
        #endregion

        #region 采样周期
        /// <summary>
        /// 采样周期
        /// </summary>
        private uint _sampling_interval=10;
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
        #endregion
    }

    /// <summary>
    /// Network alarm settings. This class does not implement IUsageAlarmConfig and has no max_used.
    /// Instead it carries two separate traffic thresholds, up_threshold and down_threshold, both
    /// defaulting to 5. MonitorNetworkViewModel keeps two instances of it and copies all seven
    /// properties between them and the RPC NetAlarmConfig type.
    /// </summary>
    public class NetAlarmConfigEx : BaseVO
    {

        #region 启动   警告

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
        #endregion

        #region 报警周期
        /// <summary>
        /// 报警周期，单位秒
        /// </summary>
        private uint _alarm_interval=10;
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
        #endregion

        #region 报警方式

        /// <summary>
        /// 报警方式
        /// </summary>
        private uint _alarm_method=7;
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
        #endregion

        #region 持续时间
        /// <summary>
        /// 持续时间，只有流入或流出流量超过阈值且持续时间超过duration的情况下才会报警
        /// </summary>
        private uint _duration=900;
        public uint duration
        {
            get { return _duration; }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    this.OnPropertyChanged("duration");
                }
            }
        }
        #endregion

        #region 全局流量的流出阈值，流出流量超过该阈值的情况下告警，单位KB/s
        /// <summary>
        /// 全局流量的流出阈值，流出流量超过该阈值的情况下告警，单位KB/s
        /// </summary>
        private uint _down_threshold=5;
        /// <summary>
        /// Defaults to 5. Changing it is one of the four edits that make MonitorNetworkViewModel's
        /// "1" save send the config to the server.
        /// </summary>
        public uint down_threshold
        {
            get { return _down_threshold; }
            set
            {
                if (_down_threshold != value)
                {
                    _down_threshold = value;
                    this.OnPropertyChanged("down_threshold");
                }
            }
        }
        #endregion

        #region 全局流量的流入阈值，流入流量超过该阈值的情况下告警，单位KB/s
        /// <summary>
        /// 全局流量的流入阈值，流入流量超过该阈值的情况下告警，单位KB/s
        /// </summary>
        private uint _up_threshold=5;
        /// <summary>
        /// Defaults to 5 and is compared against the last confirmed value in the same save check as
        /// down_threshold.
        /// </summary>
        public uint up_threshold
        {
            get { return _up_threshold; }
            set
            {
                if (_up_threshold != value)
                {
                    _up_threshold = value;
                    this.OnPropertyChanged("up_threshold");
                }
            }
        }
        #endregion

        #region 采样周期
        /// <summary>
        /// 采样周期
        /// </summary>
        private uint _sampling_interval=10;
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
        #endregion
    }
}
