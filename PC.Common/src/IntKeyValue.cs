/*
 * Bindable key/value pair with a string key and a long value, plus a subclass that adds a checked
 * flag and a free Tag object for lists of selectable items. Each setter raises OnPropertyChanged
 * only when the new value differs, so assigning the same value sends no notification.
 */
using System.Windows;

namespace PC.Common
{
    public class IntKeyValue : BaseVO
    {
        string key;

        /// <summary>
        /// 字典的Key
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                if (key != value)
                {
                    key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// Because the field is named value, the accessors must write this.value to tell it apart
        /// from the setter parameter.
        /// </summary>
        long value;

        /// <summary>
        /// 字典的Value
        /// </summary>
        public long Value
        {
            get { return this.value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
    }

    public class CheckIntKeyValue : IntKeyValue
    {
        bool isChecked;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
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

        object tag;

        /// <summary>
        /// 用于扩展，用户附加的信息
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set
            {
                // Objects are compared by reference here, so only a different instance raises a
                // change, even when it equals the old one.
                if (tag != value)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }
    }
}
