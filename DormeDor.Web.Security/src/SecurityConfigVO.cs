/*
 * A bindable record for one security switch: its rule type, name, on/off power flag, an
 * advanced-setting flag and a list of string values. Each setter raises PropertyChanged only when
 * the value actually changes. Banner_OnUI reads item[0] as the current value and replaces the list
 * contents and power after a successful save.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using System;
    using PC.Common;
    using System.Collections.ObjectModel;

    #endregion Using Directives

    public class SecurityConfigVO : BaseVO
    {
        private SecurityRuleType _id;
        private String _name;
        private Boolean _power;
        private Boolean _adv_setting;
        /// <summary>
        /// The list is never created in this class, so it stays null until a caller assigns it;
        /// code that reads item.Count first needs it set.
        /// </summary>
        ObservableCollection<String> _item;

        public SecurityRuleType id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("id");
                }
            }
        }

        public String name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("name");
                }
            }
        }

        public Boolean power
        {
            get { return _power; }
            set
            {
                if (_power != value)
                {
                    _power = value;
                    OnPropertyChanged("power");
                }
            }
        }

        public Boolean adv_setting
        {
            get { return _adv_setting; }
            set
            {
                if (_adv_setting != value)
                {
                    _adv_setting = value;
                    OnPropertyChanged("adv_setting");
                }
            }
        }

        /// <summary>
        /// Assigning a new collection raises "item". Adding or clearing elements raises only the
        /// collection's own change events, not this property notification.
        /// </summary>
        public ObservableCollection<String> item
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
