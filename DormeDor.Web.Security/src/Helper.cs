/*
 * Maps a SecurityRuleType to the key name used for its extra data. Three rule types map to a
 * different name; every other value maps to its own enum name.
 */
namespace DormeDor.Web.Security
{
    using System;

    internal static class Helper
    {
        public static string ConvertEx(this SecurityRuleType type)
        {
            string rTypeName = String.Empty;
            switch (type)
            {
                // Instead of the switch's own name, this returns the enum name of
                // rule_dis_down_ext.
                case SecurityRuleType.anti_download_filter_on:
                    rTypeName = SecurityRuleType.rule_dis_down_ext.ToString();
                    break;
                case SecurityRuleType.active_defense_on:
                    rTypeName = SecurityRuleType.active_defense_on_ext.ToString();
                    break;
                // This case returns a fixed literal, not the name of any enum member.
                case SecurityRuleType.response_protect_on:
                    rTypeName = "response_protect_code";
                    break;
                default:
                    rTypeName = type.ToString();
                    break;
            }
            return rTypeName;
        }
    }
}
