using System;
using System.Windows;

namespace DormeDor.Log
{
    /// <summary>
    /// One row of the log grid: an RPC QueryLogInfo plus the server it came from and its parsed time.
    /// </summary>
    public class QueryLogInfoEx
    {
        public string server { get; set; }

        public string time { get; set; }

        public string type { get; set; }

        public string desc { get; set; }

        public string machineId { get; set; }

        public DateTime LogTime { get; set; }

        public Window ParentWindow { get; set; }
    }
}
