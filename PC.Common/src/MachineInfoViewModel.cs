using System.Collections.Generic;

namespace PC.Common
{
    /// <summary>
    /// Servers as the cloud console's batch scan reads them (MultiManage.call_get_IntelligenceLock_Model,
    /// which nothing calls).
    /// </summary>
    public static class MachineInfoViewModel
    {
        public static IEnumerable<MachineInfo> ConvertToModel(IEnumerable<MachineInfo> param_servers)
        {
            return param_servers ?? new List<MachineInfo>();
        }

        /// <summary>
        /// What this synchronises is not known from this source (README); it does nothing.
        /// </summary>
        public static void SyncAllSafeStatus()
        {
        }
    }
}
