namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 漏洞风险等级
    /// </summary>
    public enum eLeakLevel
    {
        /// <summary>
        /// 正常级
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 低危
        /// </summary>
        Low = 1,
        /// <summary>
        /// 中危
        ///</summary>
        Center = 2,
        /// <summary>
        /// 高危
        /// </summary>
        High = 3,
        /// <summary>
        /// 严重
        /// </summary>
        Severely = 4,
        /// <summary>
        /// 紧急
        /// </summary>
        Urgent = 5,
        /// <summary>
        /// 其他
        /// </summary>
        Other = 6,
    }
}
