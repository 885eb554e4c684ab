namespace PC.Common
{
    /// <summary>
    /// 操作日志: one line of the cloud console's operation log panel.
    /// </summary>
    public class OperateLogVO : BaseVO
    {
        public string Log { get; set; }
        public bool Success { get; set; }
    }
}
