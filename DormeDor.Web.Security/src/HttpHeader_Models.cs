/*
 * Data objects for HTTP header protection rules, where each setter raises change notification
 * through BaseVO only when the value actually changes. A stored rule pairs a pattern and
 * description with attributes that carry the server id. The Json_ types mirror them without the id
 * for add requests. Rule equality is decided by description, rule, http_key and max_len alone.
 */
using GalaSoft.MvvmLight;
using PC.Common;
using PC.Controls;
using System.Xml.Serialization;

namespace DormeDor.Web.Security
{
    /// <summary>
    /// One header rule: pattern, description and attributes, where the attributes hold the id,
    /// header name, length limit and flags.
    /// </summary>
    public class HttpHeaderProtectRuleVO : BaseVO
    {
        private string _rule;
        public string rule
        {
            get { return _rule; }
            set
            {
                // Setting the same value again raises no notification, and the name passed to
                // OnPropertyChanged must match the property name for bindings to refresh.
                if (_rule != value)
                {
                    _rule = value;
                    OnPropertyChanged("rule");
                }
            }
        }
        private string _description;
        public string description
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
        private HttpHeaderProtectRuleAttributeVO __attributes;
        public HttpHeaderProtectRuleAttributeVO _attributes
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
        /// <summary>
        /// 根据业务逻辑手工编写属性值比较，自动生成的不用
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            //先判断类型
            if (obj is HttpHeaderProtectRuleVO)
            {
                //类型先转换后才能进行属性的比较 
                HttpHeaderProtectRuleVO tmp_vo = (HttpHeaderProtectRuleVO)obj;
                //再判断属性值      
                if (tmp_vo.description == this.description &&
                        tmp_vo.rule == this.rule &&
                        tmp_vo._attributes?.http_key == this._attributes?.http_key &&
                        tmp_vo._attributes?.max_len == this._attributes?.max_len

                    )
                {
                    // Because of the null-conditional access, two rules whose _attributes are both
                    // null count as equal here. So does a rule with null _attributes and one whose
                    // http_key and max_len are both null. The id, is_official and bool are not
                    // compared, so rules with ids "3" and "7" but matching other fields are equal.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Null and every other type end here. A Json_HttpHeaderProtectRuleVO passes the type
            // check because it derives from this class.
            return false;
        }

        /// <summary>
        /// Throws if description, rule, http_key or max_len is null.
        /// </summary>
        public override int GetHashCode()
        {
            // It uses the same four fields that Equals compares, so rules that are equal also hash
            // alike, and the id has no effect.
            return this.description.GetHashCode() + this.rule.GetHashCode() + this._attributes.http_key.GetHashCode() + this._attributes.max_len.GetHashCode();
        }

    }
    /// <summary>
    /// Attributes sent when adding a rule; max_len defaults to "0" and is_official and bool to "1".
    /// </summary>
    public class Json_HttpHeaderProtectRuleAttributeVO : BaseVO
    {
        private string _http_key;
        public string http_key
        {
            get { return _http_key; }
            set
            {
                if (_http_key != value)
                {
                    _http_key = value;
                    OnPropertyChanged("http_key");
                }
            }
        }
        /// <summary>
        /// max_len is kept and compared as text, so "05" and "5" are unequal in Equals even though
        /// they give the same length.
        /// </summary>
        private string _max_len = "0";
        public string max_len
        {
            get { return _max_len; }
            set
            {
                if (_max_len != value)
                {
                    _max_len = value;
                    OnPropertyChanged("max_len");
                }
            }
        }
        private string _is_official = "1";
        public string is_official
        {
            get { return _is_official; }
            set
            {
                if (_is_official != value)
                {
                    _is_official = value;
                    OnPropertyChanged("is_official");
                }
            }
        }
        private string _bool = "1";
        /// <summary>
        /// The @ prefix lets the C# keyword serve as the property name, while the notification uses
        /// the plain name "bool".
        /// </summary>
        public string @bool
        {
            get { return _bool; }
            set
            {
                if (_bool != value)
                {
                    _bool = value;
                    OnPropertyChanged("bool");
                }
            }
        }
    }
    /// <summary>
    /// Adds the server-assigned id, which is only present on rules already stored.
    /// </summary>
    public class HttpHeaderProtectRuleAttributeVO : Json_HttpHeaderProtectRuleAttributeVO
    {
        private string _id;
        public string id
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
    /// Hides the base _attributes with the id-less type so the add payload carries no id.
    /// </summary>
    public class Json_HttpHeaderProtectRuleVO : HttpHeaderProtectRuleVO
    {
        private Json_HttpHeaderProtectRuleAttributeVO __attributes;
        /// <summary>
        /// This property has its own backing field. The base _attributes, which Equals and
        /// GetHashCode read, is only set through a base-typed reference, so attributes assigned
        /// here take no part in comparison or hashing.
        /// </summary>
        public new Json_HttpHeaderProtectRuleAttributeVO _attributes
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
}
