using System;

namespace PC.Common
{
    /// <summary>
    /// 日志
    /// </summary>
    public class ClientLogVO : BaseVO
    {
        /// <summary>
        /// The whole exception is stored and is serialized into the log entry as JSON.
        /// </summary>
        public Exception Message { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 客户端的版本号
        /// </summary>
        public string ClientVersion { get; set; }
        
        /// <summary>
        /// 客户端 操作系统
        /// </summary>
        public string OSVersion { get; set; }

        /// <summary>
        /// 当前进程的使用详情
        /// </summary>
        public UseProcessVO ProcessDesc { get; set; }

        /// <summary>
        /// 程序开始执行时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// log创建的时间
        /// </summary>
        public string CreateTime { get; set; }
    }
}
