/*
 * Bindable node for one alert-type setting. Each setter stores the new value and calls BaseVO's
 * OnPropertyChanged with the property name, but only when the value differs. SubItems lets nodes
 * nest into a tree.
 */
using System;
using System.Collections.Generic;

namespace PC.Common
{
    /// <summary>
    /// 报警类型设置对象
    /// </summary>
    public class AlertNotifyVO : BaseVO
    {
        private string name;
        private ulong _eType;
        /// <summary>
        /// Starts as true. Being Nullable&lt;bool&gt;, it can also be set to null, and the setter
        /// treats that as a change from either true or false.
        /// </summary>
        private Nullable<bool> isChecked = true;
        private List<AlertNotifyVO> subItems;

        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public ulong eType
        {
            get { return _eType; }
            set
            {
                if (_eType != value)
                {
                    _eType = value;
                    OnPropertyChanged("eType");
                }
            }
        }

        public Nullable<bool> IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        /// <summary>
        /// Only assigning a different list raises SubItems. Adding to or removing from the current
        /// List&lt;T&gt; raises nothing, because List&lt;T&gt; has no change notification.
        /// </summary>
        public List<AlertNotifyVO> SubItems
        {
            get { return subItems; }
            set
            {
                if (subItems != value)
                {
                    subItems = value;
                    OnPropertyChanged("SubItems");
                }
            }
        }



    }
}
