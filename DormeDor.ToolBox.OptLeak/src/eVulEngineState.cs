namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 系统漏洞引擎状态
    /// </summary>
    public enum eVulEngineState
    {
        /// <summary>
        /// 无执行
        /// </summary>
        ENUM_NO_RUNNING = 0,
        EVulEng_Stoped = ENUM_NO_RUNNING,

        /// <summary>
        /// 扫描完成
        /// </summary>
        ENUM_SCANNING_END = 1,

        /// <summary>
        /// 扫描取消完成
        /// </summary>
        ENUM_SCANNING_CANCELING_END = 2,

        /// <summary>
        /// 修复完成
        /// </summary>
        ENUM_REPAIRING_END = 3,

        /// <summary>
        /// 修复取消完成
        /// </summary>
        ENUM_REPAIRING_CANCELING_END = 4,

        /// <summary>
        /// 忽略完成
        /// </summary>
        ENUM_IGNORING_END = 5,

        /// <summary>
        /// 忽略取消完成
        /// </summary>
        ENUM_IGNOREING_CANCELING_END = 6,

        /// <summary>
        /// 工作状态
        /// </summary>
        ENUM_WORKING = 100,

        /// <summary>
        /// 正在扫描
        /// </summary>
        ENUM_SCANNING = 101,

        /// <summary>
        /// 正在取消扫描
        /// </summary>
        ENUM_SCANNING_CANCELING = 102,

        /// <summary>
        /// 正在修复
        /// </summary>
        ENUM_REPAIRING = 103,

        /// <summary>
        /// 正在取消修复
        /// </summary>
        ENUM_REPAIRING_CANCELING = 104,

        /// <summary>
        /// 正在忽略
        /// </summary>
        ENUM_IGNORING = 105,

        /// <summary>
        /// 正在取消忽略
        /// </summary>
        ENUM_IGNOREING_CANCELING = 106,

        /// <summary>
        /// 错误
        /// </summary>
        ENUM_ERROR = 107,
    }
}
