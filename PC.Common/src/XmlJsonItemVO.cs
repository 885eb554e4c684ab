/*
 * Bindable wrapper around one untyped item, notifying only when a different object reference is
 * assigned.
 */
using Newtonsoft.Json;

namespace PC.Common
{
    public class XmlJsonItemVO : BaseVO
    {
        private object _item;
        public object item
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
        
    }
}
