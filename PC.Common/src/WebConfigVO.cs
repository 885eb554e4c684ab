/*
 * Holds bindable web-browsing protection settings: a white list, a warning method, a monitoring
 * level and a custom tip text, each raising OnPropertyChanged only when a new value differs.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace PC.Common
{
    public class WebConfigVO : BaseVO
    {
        private ObservableCollection<CheckKeyValue> _white_list;
        /// <summary>
        /// 白名单列表
        /// </summary>
        public ObservableCollection<CheckKeyValue> white_list
        {
            get
            {
                return _white_list;
            }
            set
            {
                // Comparison is by reference, so only assigning a different collection notifies
                // white_list; adding or removing items is reported by the collection's own change
                // events instead. The list starts null.
                if (this._white_list != value)
                {
                    this._white_list = value;
                    OnPropertyChanged("white_list");
                }
            }
        }

        /// <summary>
        /// The default 7 is 0x1|0x2|0x4, with all three of the documented bits set.
        /// </summary>
        private uint _warning_method = 7;
        /// <summary>
        /// 发现危险的浏览方式，(0x1=不处理，0x2=提示，0x4=阻止)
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

        private uint _monitor = 2;
        /// <summary>
        /// 浏览保护级别 0 禁用 1 白名单 2 高级白名单
        /// </summary>
        public uint Monitor
        {
            get
            {
                return _monitor;
            }
            set
            {
                if (_monitor != value)
                {
                    _monitor = value;
                    // The notification uses the capitalised name Monitor, matching the property
                    // rather than the snake_case style of its neighbours.
                    OnPropertyChanged("Monitor");
                }
            }
        }

        private string _tip_info;
        /// <summary>
        /// 自定义提示信息
        /// </summary>
        public string tip_info
        {
            get
            {
                return _tip_info;
            }
            set
            {
                if (_tip_info != value)
                {
                    _tip_info = value;
                    OnPropertyChanged("tip_info");
                }
            }
        }
    }
}
