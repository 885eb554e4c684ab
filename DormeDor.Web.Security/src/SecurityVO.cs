/*
 * String-typed models that mirror security rules in a JSON-like shape, where every check flag is a
 * string and not a bool. Json_SecurityItemVO2 holds rule, description and a base attribute object.
 * The VO3, VO4 and VO5 item classes redeclare _attributes with "new" to carry a richer attribute
 * type: VO3 adds id, VO4 adds check_ua, and VO5 adds both. Because these are hidden members and
 * not overrides, each subclass stores its attributes in its own field, separate from the base one.
 * Which _attributes is read depends on the static type used to access the object.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using System;
    using JRpc;
    using JRpc.DataTransfer;
    using PC.Common;

    #endregion Using Directives

    public class Json_SecurityItemVO2 : BaseVO
    {
        private String _rule;
        private String _description;

        /// <summary>
        /// Each derived item class keeps its own private field with this same name, so setting the
        /// base property does not fill the derived one.
        /// </summary>
        private Json_SecurityAttributeVO2 __attributes;
        public String rule
        {
            get { return _rule; }
            set
            {
                if (_rule != value)
                {
                    _rule = value;
                    OnPropertyChanged("rule");
                }
            }
        }

        public String description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("description");
                }
            }
        }

        public Json_SecurityAttributeVO2 _attributes
        {
            get { return __attributes; }
            set
            {
                if (__attributes != value)
                {
                    __attributes = value;
                    OnPropertyChanged("_attributes");
                }
            }
        }
    }

    /// <summary>
    /// Through a Json_SecurityItemVO2 reference, _attributes returns the base field, which stays
    /// null when only this class's property was set.
    /// </summary>
    public class Json_SecurityItemVO3 : Json_SecurityItemVO2
    {
        private Json_SecurityAttributeVO3 __attributes;
        /// <summary>
        /// Raises the same "_attributes" name as the base property, so a binding cannot tell which
        /// of the two fields changed.
        /// </summary>
        public new Json_SecurityAttributeVO3 _attributes
        {
            get { return __attributes; }
            set
            {
                if (__attributes != value)
                {
                    __attributes = value;
                    OnPropertyChanged("_attributes");
                }
            }
        }
    }

    /// <summary>
    /// The same pattern as VO3, but the attribute type adds check_ua instead of id.
    /// </summary>
    public class Json_SecurityItemVO4 : Json_SecurityItemVO2
    {
        private Json_SecurityAttributeVO4 __attributes;
        public new Json_SecurityAttributeVO4 _attributes
        {
            get { return __attributes; }
            set
            {
                if (__attributes != value)
                {
                    __attributes = value;
                    OnPropertyChanged("_attributes");
                }
            }
        }
    }

    /// <summary>
    /// The same pattern, with an attribute type that carries both id and check_ua.
    /// </summary>
    public class Json_SecurityItemVO5 : Json_SecurityItemVO2
    {
        private Json_SecurityAttributeVO5 __attributes;
        public new Json_SecurityAttributeVO5 _attributes
        {
            get { return __attributes; }
            set
            {
                if (__attributes != value)
                {
                    __attributes = value;
                    OnPropertyChanged("_attributes");
                }
            }
        }
    }

    /// <summary>
    /// The three checks shared by every item variant, each held as a string and not a bool, so any
    /// text value can be stored.
    /// </summary>
    public class Json_SecurityAttributeVO2 : BaseVO
    {
        private String _check_cookie;
        private String _check_post;
        private String _check_url;
        public String check_cookie
        {
            get { return _check_cookie; }
            set
            {
                if (_check_cookie != value)
                {
                    _check_cookie = value;
                    OnPropertyChanged("check_cookie");
                }
            }
        }

        public String check_post
        {
            get { return _check_post; }
            set
            {
                if (_check_post != value)
                {
                    _check_post = value;
                    OnPropertyChanged("check_post");
                }
            }
        }

        public String check_url
        {
            get { return _check_url; }
            set
            {
                if (_check_url != value)
                {
                    _check_url = value;
                    OnPropertyChanged("check_url");
                }
            }
        }
    }

    /// <summary>
    /// The base checks plus an id.
    /// </summary>
    public class Json_SecurityAttributeVO3 : Json_SecurityAttributeVO2
    {
        private String _id;
        public String id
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
    }

    /// <summary>
    /// The base checks plus the user-agent check, also held as a string.
    /// </summary>
    public class Json_SecurityAttributeVO4 : Json_SecurityAttributeVO2
    {
        private String _check_ua;
        public String check_ua
        {
            get { return _check_ua; }
            set
            {
                if (_check_ua != value)
                {
                    _check_ua = value;
                    OnPropertyChanged("check_ua");
                }
            }
        }
    }

    /// <summary>
    /// Declares both id and check_ua directly, instead of inheriting them from VO3 or VO4.
    /// </summary>
    public class Json_SecurityAttributeVO5 : Json_SecurityAttributeVO2
    {
        private String _id;
        private String _check_ua;
        public String id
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
        public String check_ua
        {
            get { return _check_ua; }
            set
            {
                if (_check_ua != value)
                {
                    _check_ua = value;
                    OnPropertyChanged("check_ua");
                }
            }
        }
    }
}
