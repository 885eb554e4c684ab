/*
 * Supplies the memory-specific server calls to the generic MonitorUsageViewModel, which keeps
 * config and uses CallGet and CallSet; MemoryConfig exposes that config to MonitorMemoryUI's
 * bindings.
 */
using JRpc.SystemResourcesAnomalyDetection;
using PC.Common;
using System;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// Edits the memory alarm rule of one machine (MonitorMemoryUI binds MemoryConfig).
    /// </summary>
    public class MonitorMemoryViewModel : MonitorUsageViewModel<MemAlarmConfigEx>
    {
        public MonitorMemoryViewModel(string machineId)
            : base(machineId)
        {
        }

        /// <summary>
        /// Read-only: the property returns the base class's config, so bindings reach that object
        /// directly.
        /// </summary>
        public MemAlarmConfigEx MemoryConfig
        {
            get { return config; }
        }

        /// <summary>
        /// Each fetched rule is passed to item as an object, and the call's ECR goes to end;
        /// neither is dispatched to the UI thread here.
        /// </summary>
        protected override void CallGet(Action<object> item, Action<ECR> end)
        {
            var caller = new SystemResourcesAnomalyDetection();
            caller.get_mem_conf_info += (MemAlarmConfig mem_conf, ECR ec, object user_param) => item(mem_conf);
            caller.get_mem_conf_info_end += (ECR ec, object user_param) => end(ec);
            caller.call_get_mem_conf_info_async(this.hids, null);
        }

        protected override void CallSet(MemAlarmConfigEx param_config, Action<ECR> end)
        {
            var caller = new SystemResourcesAnomalyDetection();
            caller.set_mem_conf_info_end += (ECR ec, object user_param) => end(ec);
            // The server call takes MemAlarmConfig, so the edited rule goes through
            // JsonHelper.JsonCopy first.
            caller.call_set_mem_conf_info_async(this.hids, JsonHelper.JsonCopy<MemAlarmConfig>(param_config), null);
        }
    }
}
