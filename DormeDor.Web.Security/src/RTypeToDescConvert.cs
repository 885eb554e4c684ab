/*
 * A one-way WPF converter that turns a SecurityRuleType into a short Chinese display label. Rule
 * types it does not list, and values of any other type, become an empty string.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using System;
    using System.Windows.Data;

    #endregion Using Directives

    public class RTypeToDescConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Unboxing a null or a value of another type throws, and the catch below turns
                // that into an empty label.
                SecurityRuleType sc = (SecurityRuleType)value;
                switch (sc)
                {
                    case SecurityRuleType.rule_all:
                        return "所有规则";
                    case SecurityRuleType.rule_sql_inject:
                        return "SQL防注入";
                    case SecurityRuleType.rule_xss_attach:
                        return "XSS防护";
                    case SecurityRuleType.rule_app_attach:
                        return "防漏洞攻击";
                    case SecurityRuleType.rule_user_custom:
                        return "自定义规则";
                    // Every rule type not listed above, including the *_on switches, shows no
                    // label.
                    default:
                        return "";
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the value unchanged and does not map a label back to an enum, so two-way
        /// bindings write back the display text.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion IValueConverter 成员
    }
}
