/*
 * Bindable models for one security rule and its check settings. SecurityItemVO holds the rule
 * type, the rule text, which RuleSettingViewModel compiles as a regex, a description, and a
 * SecurityAttributeVO. SecurityAttributeVO holds an id and flags that choose which request parts
 * are checked: cookie, POST body, user agent and URL. Every setter compares with the current value
 * and raises PropertyChanged with the property's own name only when it changes.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using System;
    using JRpc;
    using JRpc.DataTransfer;
    using PC.Common;

    #endregion Using Directives

    public class SecurityItemVO : BaseVO
    {
        private SecurityRuleType rType;
        private String _rule;
        private String _description;
        /// <summary>
        /// The double underscore is needed because the public property is itself named _attributes.
        /// </summary>
        private SecurityAttributeVO __attributes;

        public SecurityRuleType RType
        {
            get { return rType; }
            set
            {
                if (rType != value)
                {
                    rType = value;
                    OnPropertyChanged("RType");
                }
            }
        }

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

        /// <summary>
        /// Replacing the attribute object raises "_attributes"; changes to flags inside the same
        /// object are reported only by that object.
        /// </summary>
        public SecurityAttributeVO _attributes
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

    public class SecurityAttributeVO : BaseVO
    {
        private String _id;
        private bool _check_cookie;
        private bool _check_post;
        /// <summary>
        /// Unlike the other checks, check_ua is a nullable bool, so it can be true, false or unset
        /// (null). The != comparison treats null as its own value, so setting null over false does
        /// raise a change.
        /// </summary>
        private bool? _check_ua;
        private bool _check_url;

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

        public bool check_cookie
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

        public bool check_post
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

        public bool? check_ua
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

        public bool check_url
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
}
