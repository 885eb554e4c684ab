using System;
using JRpc.AsveSecModelControl;
using JRpc.WebScan;

namespace PC.Common
{
    /// <summary>
    /// Protection switches and scan preview of a server, by its machine id (cloud console). Zones of
    /// the agent: 1 self-protection, 2 OS hardening.
    /// </summary>
    public static class SafeModelViewModel
    {
        /// <summary>
        /// 操作系统加固 on or off; the callback gets the server (MachineInfo) as user_param.
        /// </summary>
        public static void call_set_pc_Reinforce(bool power, string machineId, Action<ECR, object> callBack)
        {
            call_set_zone_enabled(2u, power, machineId, callBack);
        }

        public static void call_set_zone_enabled(uint zone_id, bool power, string machineId, Action<ECR, object> callBack)
        {
            AsveSecModelControl tmp_proxy = new AsveSecModelControl();
            tmp_proxy.set_zone_enabled_end += (ec, user_param) => callBack(ec, user_param);
            tmp_proxy.call_set_zone_enabled_async(machineId.getHids(), zone_id, power, Resource.GetMachineInfo(machineId));
        }

        /// <summary>
        /// Pre-scan of the web scan: the number of items it will check, then the end. Of the
        /// arguments only user_param and the machine id are known to be used.
        /// </summary>
        public static void YS_AS_Antivirus_Scan_Preview(uint scan_type, bool is_preview, object user_param, Action<uint, ECR, object> callBack, Action<ECR, object> endCallBack, object reserve1, object reserve2, string machineId)
        {
            WebScan tmp_scan = new WebScan();
            tmp_scan.preview_start_scan += (result, count, ec, param) =>
            {
                if (result)
                {
                    callBack(count, ec, param);
                }
            };
            tmp_scan.preview_start_scan_end += (ec, param) => endCallBack(ec, param);
            tmp_scan.call_preview_start_scan_async(machineId.getHids(), user_param);
        }
    }
}
