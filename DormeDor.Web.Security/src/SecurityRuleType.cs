namespace DormeDor.Web.Security
{
    /// <summary>
    /// Rule identifiers. The dialog selects behaviour by these values, and they are converted with
    /// Helper.ConvertEx into the XPath element name of the remote configuration.
    /// </summary>
    public enum SecurityRuleType
    {

        /// <summary>
        ///  所有规则
        /// </summary>
        rule_all = 0,

        /// <summary>
        /// 防sql攻击
        /// </summary>
        rule_sql_inject = 1,

        /// <summary>
        /// 防xss攻击
        /// </summary>
        rule_xss_attach = 2,

        /// <summary>
        /// 防web插件漏洞攻击
        /// </summary>
        rule_app_attach = 3,

        /// <summary>
        ///  自定义规则
        /// </summary>
        rule_user_custom = 4,

        /// <summary>
        ///  溢出规则检测开关
        /// </summary>
        anti_overflow_filter_on = 100,

        /// <summary>
        /// 文件名解析漏洞检测开关
        /// </summary>
        anti_filename_parse_vul_filter_on = 101,

        /// <summary>
        /// IE畸形DOC检测开关
        /// </summary>
        anti_explorer_malform_file_filter_on = 102,

        /// <summary>
        /// 访问控制规则开关
        /// </summary>
        anti_method_filter_on = 103,

        /// <summary>
        /// 防下载
        /// </summary>
        anti_download_filter_on = 104,

        /// <summary>
        /// 主动防御
        /// </summary>
        active_defense_on = 105,

        /// <summary>
        ///  防扫描器
        /// </summary>
        deny_scanner = 106,

        /// <summary>
        /// banner隐藏
        /// </summary>
        banner_on = 107,

        /// <summary>
        /// 防伪造X-Forwarded-For
        /// </summary>
        rule_x_forwarded_for_check = 108,

        /// <summary>
        /// 响应保护开关
        /// </summary>
        response_protect_on = 109,

        /// <summary>
        /// 防伪造密匙
        /// </summary>
        rule_http_key_check = 110,

        /// <summary>
        /// 禁止下载的文件类型
        /// </summary>
        rule_dis_down_ext = 200,

        /// <summary>
        /// 主动防御文件类型
        /// </summary>
        active_defense_on_ext = 201,
    };
}
