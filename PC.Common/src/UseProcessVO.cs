namespace PC.Common
{
    /// <summary>
    /// 当前使用进程详情
    /// </summary>
    public class UseProcessVO : BaseVO
    {
        /// <summary>
        /// 当前进程ID
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// 物理内存
        /// </summary>
        public string WorkingMemory { get; set; }

        /// <summary>
        /// 私有内存
        /// </summary>
        public string PrivateMemory { get; set; }

        /// <summary>
        /// 虚拟内存
        /// </summary>
        public string VirtualMemory { get; set; }

        /// <summary>
        /// 占用线程数
        /// </summary>
        public int ThreadCount { get; set; }
    }
}
