/*
 * Carries bindable figures for a protection page: a day count, a total count and a today count,
 * the last two each with a separate display string. Every setter compares with the stored value
 * and calls OnPropertyChanged with the exact property name only on change.
 */
using System.Xml.Serialization;

namespace PC.Common
{
    /// <summary>
    /// 保护页面的mode
    /// </summary>
    public class ServerProtectVO : BaseVO
    {
        /// <summary>
        /// A fresh object starts at one day, zero for both counts and "-" for both display strings.
        /// </summary>
        private int _days = 1;
        /// <summary>
        /// 天数
        /// </summary>
        public int days
        {
            get
            {
                return _days;
            }
            set
            {
                if (_days != value)
                {
                    _days = value;
                    // The notification string matches the lowercase property name; renaming the
                    // property means changing this string too.
                    OnPropertyChanged("days");
                }
            }
        }

        private long _total_count;
        /// <summary>
        /// 总次数
        /// </summary>
        public long total_count
        {
            get
            {
                return _total_count;
            }
            set
            {
                if (_total_count != value)
                {
                    _total_count = value;
                    OnPropertyChanged("total_count");
                }
            }
        }

        /// <summary>
        /// Nothing here links this text to total_count. Whoever updates the number must also set
        /// this string, or the "-" placeholder stays.
        /// </summary>
        private string _total_count_desc = "-";
        /// <summary>
        /// 总次数
        /// </summary>
        public string total_count_desc
        {
            get
            {
                return _total_count_desc;
            }
            set
            {
                if (_total_count_desc != value)
                {
                    _total_count_desc = value;
                    OnPropertyChanged("total_count_desc");
                }
            }
        }

        private long _today_count;
        /// <summary>
        /// 今天的次数
        /// </summary>
        public long today_count
        {
            get
            {
                return _today_count;
            }
            set
            {
                if (_today_count != value)
                {
                    _today_count = value;
                    OnPropertyChanged("today_count");
                }
            }
        }

        /// <summary>
        /// Same pairing as total_count_desc: today_count and this text are set independently.
        /// </summary>
        private string _today_count_desc = "-";
        /// <summary>
        /// 今天的次数
        /// </summary>
        public string today_count_desc
        {
            get
            {
                return _today_count_desc;
            }
            set
            {
                if (_today_count_desc != value)
                {
                    _today_count_desc = value;
                    OnPropertyChanged("today_count_desc");
                }
            }
        }
    }
}
