/*
 * Backs the dialog that edits one IP address range held as two address strings. The dialog's
 * result is set by the save and close commands. Save is allowed only for a filled, ordered pair.
 * Callers prefill IPAddressBegin and IPAddressEnd, show the dialog, and on a true result read
 * IPAddressRange. That "begin - end" string is what LoginRuleEditViewModel stores and later splits
 * apart again.
 */
using System;
using PC.Common;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// Ip地址段视图模型
    /// </summary>
    public class JIPRangeViewModel : DialogViewModel
    {
        private string ipAddressBegin;
        
        private string ipAddressEnd;
        

        /// <summary>
        /// Numeric form of the begin address from Resource.ConvertIPToInt, used only to compare
        /// order in canExecute_Save; an empty or null address counts as 0.
        /// </summary>
        private Int64 IntIPAddressBegin
        {
            get
            {
                if (string.IsNullOrEmpty(IPAddressBegin))
                {
                    return 0;
                }

                return Resource.ConvertIPToInt(IPAddressBegin);
            }
        }
        private Int64 IntIPAddressEnd
        {
            get
            {
                if (string.IsNullOrEmpty(IPAddressEnd))
                {
                    return 0;
                }

                return Resource.ConvertIPToInt(IPAddressEnd);
            }
        }

        public string IPAddressRange
        {
            get
            {
                return string.Format("{0} - {1}", IPAddressBegin, IPAddressEnd);
            }
        }
      
        public string IPAddressBegin
        {
            get
            {
                return this.ipAddressBegin;
            }
            set
            {
                // PropertyChanged fires only when the text actually differs, so assigning the same
                // address again raises nothing.
                if (this.ipAddressBegin != value)
                {
                    this.ipAddressBegin = value;
                    RaisePropertyChanged("IPAddressBegin");
                }
            }
        }

        public string IPAddressEnd
        {
            get
            {
                return this.ipAddressEnd;
            }
            set
            {
                if (this.ipAddressEnd != value)
                {
                    this.ipAddressEnd = value;
                    RaisePropertyChanged("IPAddressEnd");
                }
            }
        }

        /// <summary>
        /// construct
        /// </summary>
        public JIPRangeViewModel()
        {
            this.DlgTitle = "设置IP范围";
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
            if(string.IsNullOrEmpty(this.IPAddressBegin) || 
               string.IsNullOrEmpty(this.IPAddressEnd))
            {
                return false;
            }

            if(this.IPAddressBegin == "0.0.0.0" && this.IPAddressEnd == "0.0.0.0")
            {
                return false;
            }
            // Begin must not exceed end numerically; equal values pass, so a single address can be
            // entered as x - x.
            if(this.IntIPAddressBegin > this.IntIPAddressEnd)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 执行取消方法
        /// </summary>
        /// <param name="param"></param>
        protected override void execute_Closed(Object param)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 执行保存方法
        /// </summary>
        /// <param name="param"></param>
        protected override void execute_Save(Object param)
        {
            // A true result is what the adding and editing commands check before reading
            // IPAddressRange.
            this.DialogResult = true;
        }
    }
}
