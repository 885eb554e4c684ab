namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 修复漏洞相关枚举
    /// </summary>
    public enum eVulFixStateType
    {

        /// <summary>
        /// 任务执行错误
        /// </summary>
        EVulfix_Error = 0,

        /// <summary>
        /// 开始扫描
        /// </summary>
        EVulfix_ScanBegin = 1,

        /// <summary>
        /// 正在扫描
        /// </summary>
        EVulfix_ScanProgress = 2,

        /// <summary>
        /// 开始下载
        /// </summary>
        EVulfix_DownloadBegin = 3,

        /// <summary>
        /// 正在下载
        /// </summary>
        EVulfix_DownloadProcess = 4,

        /// <summary>
        /// 下载完成
        /// </summary>
        EVulfix_DownloadEnd = 5,

        /// <summary>
        /// 下载失败
        /// </summary>
        EVulfix_DownloadError = 6,


        /// <summary>
        /// 校验失败
        /// </summary>
        EVulfix_Download_Check_Error = 13,

        /// <summary>
        /// 开始静默修复
        /// </summary>
        EVulfix_InstallBegin = 7,

        /// <summary>
        /// 开始鼠标修复（等待点击)
        /// </summary>
        EVulfix_InstallBeginUser = 8,

        /// <summary>
        /// 开始修复
        /// </summary>
        EVulfix_WAIT_REPAIRING = 14,

        /// <summary>
        /// 修复完成
        /// </summary>
        EVulfix_InstallEnd = 9,

        /// <summary>
        /// 修复失败
        /// </summary>
        EVulfix_InstallError = 10,

        /// <summary>
        /// 整个任务完成
        /// </summary>
        EVulfix_Task_Complete = 11,

        /// <summary>
        /// 整个任务失败
        /// </summary>
        EVulfix_Task_Error = 12,
    }
}
