namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 系统漏洞类型
    /// </summary>
    enum eSysVulType
    {
        /// <summary>
        /// 未安装操作系统补丁
        /// </summary>
        InstalledLeak,

        /// <summary>
        /// 已忽略漏洞
        /// </summary>
        IgnoreLeak,

        /// <summary>
        /// 超时补丁信息
        /// </summary>
        TimeoutLeak,

        /// <summary>
        /// 已过期漏洞
        /// </summary>
        ExpiredLeak,
    }
}
