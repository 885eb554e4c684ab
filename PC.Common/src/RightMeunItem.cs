/*
 * Holds an item's bindable state: a key, a display name, an enable flag and two spare values,
 * State and Tag. Each setter stores the value and calls OnPropertyChanged with the property's name
 * only when the value differs, so assigning the same value again raises nothing.
 */
using System.Windows;

namespace PC.Common
{
    public class RightMeunItem : BaseVO
    {
        private string key;
        /// <summary>
        /// 信息的唯一值
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                // Strings compare by value here, so setting an equal string does nothing. The name
                // passed to OnPropertyChanged must match the property exactly, or bound views miss
                // the update.
                if (key != value)
                {
                    key = value;
                    OnPropertyChanged("Key");
                }
            }
        }        
        
        private string name;
        /// <summary>
        /// 项的Name
        /// </summary>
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

        /// <summary>
        /// Starts as true, so a new item is enabled until told otherwise; State starts false and
        /// the string fields start null.
        /// </summary>
        private bool enable = true;
        /// <summary>
        /// 项是否可用，当值为false时，该项将不显示
        /// </summary>
        public bool Enable
        {
            get { return enable; }
            set
            {
                if (enable != value)
                {
                    enable = value;
                    OnPropertyChanged("Enable");
                }
            }
        }

        private bool state;
        /// <summary>
        /// 备用，对于切换多个状态的项，可以通过此值来控制项的显示和处理
        /// </summary>
        public bool State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        private string tag;
        /// <summary>
        /// 备用，对于切换多个状态的项，可以通过此值来控制项的显示和处理
        /// </summary>
        public string Tag
        {
            get { return tag; }
            set
            {
                if (tag != value)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }
    }
}
