/*
 * Bindable list-box entry holding a column type, a display string and an arbitrary tag; each
 * setter stores the value and calls OnPropertyChanged only when it differs from the stored one.
 */
namespace PC.Common
{
    public class ListBoxItemExVO : BaseVO
    {
        private eColumnType _type;
        public eColumnType type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("type");
                }
            }
        }

        private string _item;
        public string item
        {
            get { return _item; }
            set
            {
                if (_item != value)
                {
                    _item = value;
                    OnPropertyChanged("item");
                }
            }
        }

        private object _tag;
        public object tag
        {
            get
            {
                return _tag;
            }
            set
            {
                // tag compares by reference, so a new object with equal content still triggers
                // notification.
                if (_tag != value)
                {
                    _tag = value;
                    OnPropertyChanged("tag");
                }
            }
        }
    }
}
