/*
 * Backs the dialog that edits one daily time window given as two "HH:mm" strings, starting as the
 * whole day from 00:00 to 23:59. Save is allowed only when the start is strictly earlier than the
 * end. The joined TimeRangeValue is stored by LoginRuleEditViewModel and split back apart when an
 * entry is edited.
 */
using System;
using PC.Common;

namespace DormeDor.LoginProtect
{
    public class JTimeRangeViewModel : DialogViewModel
    {
        private string timeBegin = "00:00";

        private string timeEnd = "23:59";

        /// <summary>
        /// Removes the colon and parses the rest, so "08:30" becomes 830 and numeric comparison
        /// follows clock order; int.Parse throws if anything but digits is left.
        /// </summary>
        private int IntTimeBegin
        {
            get
            {
                if (string.IsNullOrEmpty(TimeBegin))
                {
                    return 0;
                }

                return int.Parse(TimeBegin.Replace(":", ""));
            }
        }

        private int IntTimeEnd
        {
            get
            {
                if (string.IsNullOrEmpty(TimeEnd))
                {
                    return 0;
                }

                return int.Parse(TimeEnd.Replace(":", ""));
            }
        }

        /// <summary>
        /// Same " - " joining as the IP dialog, e.g. "08:00 - 18:00"; the edit command splits on
        /// the hyphen.
        /// </summary>
        public string TimeRangeValue
        {
            get
            {
                return string.Format("{0} - {1}", TimeBegin, TimeEnd);
            }
        }

        public string TimeBegin
        {
            get
            {
                return this.timeBegin;
            }
            set
            {
                if (this.timeBegin != value)
                {
                    this.timeBegin = value;
                    RaisePropertyChanged("TimeBegin");
                }
            }
        }

        public string TimeEnd
        {
            get
            {
                return this.timeEnd;
            }
            set
            {
                if (this.timeEnd != value)
                {
                    this.timeEnd = value;
                    RaisePropertyChanged("TimeEnd");
                }
            }
        }

        /// <summary>
        /// construct
        /// </summary>
        public JTimeRangeViewModel()
        {
            this.DlgTitle = "设置时间范围";
        }

        /// <summary>
        /// 重写添加到缓存列表方法
        /// </summary>
        protected override void AddToCacheList()
        {
        }

        /// <summary>
        /// 重写是否保存
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override bool canExecute_Save(Object param)
        {
            if(this.TimeBegin == this.TimeEnd)
            {
                return false;
            }

            // Start must be strictly before end, so a window crossing midnight is refused: 22:00 -
            // 06:00 gives 2200 >= 600 and returns false.
            if(this.IntTimeBegin >= this.IntTimeEnd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行保存方法
        /// </summary>
        /// <param name="param"></param>
        protected override void execute_Save(Object param)
        {
            // The adding and editing commands read TimeRangeValue only after this true result.
            this.DialogResult = true;
        }

        /// <summary>
        /// 执行取消方法
        /// </summary>
        /// <param name="param"></param>
        protected override void execute_Closed(Object param)
        {
            this.DialogResult = false;
        }
    }
}
