using JRpc.SystemResourcesAnomalyDetection;
using PC.Common;
using System;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// Edits the CPU alarm rule of one machine (MonitorCPUUI binds CPUConfig).
    /// </summary>
    public class MonitorCPUViewModel : MonitorUsageViewModel<CpuAlarmConfigEx>
    {
        public MonitorCPUViewModel(string machineId)
            : base(machineId)
        {
        }

        public CpuAlarmConfigEx CPUConfig
        {
            get { return config; }
        }

        /// <summary>
        /// item receives the raw CpuAlarmConfig read from the machine, and end receives the call
        /// status.
        /// </summary>
        protected override void CallGet(Action<object> item, Action<ECR> end)
        {
            var caller = new SystemResourcesAnomalyDetection();
            caller.get_cpu_conf_info += (CpuAlarmConfig cpu_conf, ECR ec, object user_param) => item(cpu_conf);
            caller.get_cpu_conf_info_end += (ECR ec, object user_param) => end(ec);
            caller.call_get_cpu_conf_info_async(this.hids, null);
        }

        protected override void CallSet(CpuAlarmConfigEx param_config, Action<ECR> end)
        {
            var caller = new SystemResourcesAnomalyDetection();
            caller.set_cpu_conf_info_end += (ECR ec, object user_param) => end(ec);
            // The JSON copy turns the edited CpuAlarmConfigEx into the CpuAlarmConfig the call
            // takes.
            caller.call_set_cpu_conf_info_async(this.hids, JsonHelper.JsonCopy<CpuAlarmConfig>(param_config), null);
        }
    }
}
