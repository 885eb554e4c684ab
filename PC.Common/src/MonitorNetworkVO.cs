/*
 * Bindable record of a node's upstream and downstream traffic. Each direction carries a raw count,
 * a double extension value and text descriptions, and the record also holds a creation time. Every
 * setter stores the value and raises PropertyChanged through BaseVO only when the value actually
 * changes.
 */
using System;

namespace PC.Common
{
    /// <summary>
    /// 节点网速
    /// </summary>
    public class MonitorNetworkVO : BaseVO
    {
        /// <summary>
        /// Backing fields; the raw flows are long counts, while the extension values are doubles.
        /// </summary>
        private long _up_flow;
        private string _up_flow_desc;
        private double _up_flow_ex;
        private string _up_flow_ex_desc;

        private long _down_flow;
        private string _down_flow_desc;
        private double _down_flow_ex;
        private string _down_flow_ex_desc;

        /// <summary>
        /// Holds the default DateTime until set, so a new instance reports DateTime.MinValue.
        /// </summary>
        private DateTime createTime;

        /// <summary>
        /// 上行流量
        /// </summary>
        public long up_flow
        {
            get { return _up_flow; }
            set
            {
                // Skipping equal values means that repeated identical samples raise no event.
                if (_up_flow != value)
                {
                    _up_flow = value;
                    // The name passed must match the property name exactly, or bindings on up_flow
                    // are not refreshed; renaming the property means changing this string too.
                    OnPropertyChanged("up_flow");
                }
            }
        }
        /// <summary>
        /// 上行流量描述
        /// </summary>
        public string up_flow_desc
        {
            get { return _up_flow_desc; }
            set
            {
                // String != compares contents, so assigning an equal but distinct string raises
                // nothing; going from null to empty counts as a change.
                if (_up_flow_desc != value)
                {
                    _up_flow_desc = value;
                    OnPropertyChanged("up_flow_desc");
                }
            }
        }
        /// <summary>
        /// 上行扩展流量
        /// </summary>
        public double up_flow_ex
        {
            get { return _up_flow_ex; }
            set
            {
                // Exact double comparison: any difference, however small, raises the event, and
                // NaN never equals itself, so assigning NaN always notifies.
                if (_up_flow_ex != value)
                {
                    _up_flow_ex = value;
                    OnPropertyChanged("up_flow_ex");
                }
            }
        }
        /// <summary>
        ///  上行扩展流量描述
        /// </summary>
        public string up_flow_ex_desc
        {
            get { return _up_flow_ex_desc; }
            set
            {
                if (_up_flow_ex_desc != value)
                {
                    _up_flow_ex_desc = value;
                    OnPropertyChanged("up_flow_ex_desc");
                }
            }
        }
        /// <summary>
        /// 下行流量
        /// </summary>
        public long down_flow
        {
            get { return _down_flow; }
            set
            {
                // Same change check as up_flow, applied to the downstream count.
                if (_down_flow != value)
                {
                    _down_flow = value;
                    OnPropertyChanged("down_flow");
                }
            }
        }
        /// <summary>
        /// 下行的流量描述
        /// </summary>
        public string down_flow_desc
        {
            get { return _down_flow_desc; }
            set
            {
                if (_down_flow_desc != value)
                {
                    _down_flow_desc = value;
                    OnPropertyChanged("down_flow_desc");
                }
            }
        }
        /// <summary>
        /// 下行的扩展流量值
        /// </summary>
        public double down_flow_ex
        {
            get { return _down_flow_ex; }
            set
            {
                if (_down_flow_ex != value)
                {
                    _down_flow_ex = value;
                    OnPropertyChanged("down_flow_ex");
                }
            }
        }
        /// <summary>
        /// 下行扩展流量的描述
        /// </summary>
        public string down_flow_ex_desc
        {
            get { return _down_flow_ex_desc; }
            set
            {
                if (_down_flow_ex_desc != value)
                {
                    _down_flow_ex_desc = value;
                    OnPropertyChanged("down_flow_ex_desc");
                }
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return createTime; }
            set
            {
                // DateTime equality compares ticks only, so values that differ only in Kind count
                // as equal.
                if (createTime != value)
                {
                    createTime = value;
                    // Notifies under the property name CreateTime, not the field name createTime.
                    OnPropertyChanged("CreateTime");
                }
            }
        }
    }
}
