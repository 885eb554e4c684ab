/*
 * Bindable key/value pair with string key and value, plus CheckKeyValue, which adds IsChecked and
 * a free Tag for selectable lists. Setters raise OnPropertyChanged only on a real change, and
 * strings compare by content, so assigning an equal string raises nothing.
 */
using System.Windows;

namespace PC.Common
{
    public class KeyValue : BaseVO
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
        /// In the accessors, this.value is this field and bare value is the setter parameter.
        /// </summary>
        string value;

        /// <summary>
        /// 字典的Value
        /// </summary>
        public string Value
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

    public class CheckKeyValue : KeyValue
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
                // Reference comparison on object, so a distinct but equal instance still counts as
                // a change.
                if (tag != value)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }
    }


}
