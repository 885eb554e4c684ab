using GalaSoft.MvvmLight.Command;
using JRpc.SystemResourcesAnomalyDetection;
using PC.Common;
using System;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// Edits the memory alarm rule of one machine, as MonitorNetworkViewModel does for the network
    /// rule: lastConfig holds the last state confirmed by the server and MemoryConfig what the panel
    /// shows and edits; cancel and failed saves restore MemoryConfig from lastConfig.
    /// </summary>
    public class MonitorMemoryViewModel : DialogViewModel
    {
        private MemAlarmConfigEx lastConfig;

        private MemAlarmConfigEx memoryConfig;

        //取消编辑命令
        public RelayCommand<object> CancelCommand { get; private set; }

        public MemAlarmConfigEx MemoryConfig
        {
            get { return memoryConfig; }
            set
            {
                if (memoryConfig != value)
                {
                    memoryConfig = value;
                    RaisePropertyChanged(() => MemoryConfig);
                }
            }
        }

        public MonitorMemoryViewModel(string machineId)
            : base(machineId)
        {
            MemoryConfig = new MemAlarmConfigEx();
            lastConfig = new MemAlarmConfigEx();
            CancelCommand = new RelayCommand<object>(CancelEdit);
        }

        protected override void execute_ViewModel_Loaded(object param)
        {
            if (this.isLoaded == true)
            {
                return;
            }
            this.isLoaded = true;

            ShowMaskEx();
            var caller = new SystemResourcesAnomalyDetection();
            caller.get_mem_conf_info += (MemAlarmConfig mem_conf, ECR ec, object user_param) =>
            {
                if (mem_conf == null)
                {
                    return;
                }
                Copy(JsonHelper.JsonCopy<MemAlarmConfigEx>(mem_conf), lastConfig);
            };
            caller.get_mem_conf_info_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Copy(lastConfig, MemoryConfig);
                    RemoveMaskEx();
                }));
            };
            caller.call_get_mem_conf_info_async(this.hids, null);
        }

        /// <summary>
        /// "0" toggles power on a copy and saves it at once; "1" saves the edits unless method,
        /// duration and threshold match the last confirmed values.
        /// </summary>
        protected override void execute_Save(object param)
        {
            if (param != null && param.ToString() == "0")
            {
                var temp_vo = new MemAlarmConfigEx();
                Copy(MemoryConfig, temp_vo);
                temp_vo.power = !temp_vo.power;
                setConfig(temp_vo);
            }
            else if (param != null && param.ToString() == "1")
            {
                if (MemoryConfig.alarm_method == lastConfig.alarm_method
                    && MemoryConfig.duration == lastConfig.duration
                    && MemoryConfig.max_used == lastConfig.max_used)
                {
                    return;
                }
                setConfig(MemoryConfig);
            }
        }

        private void setConfig(MemAlarmConfigEx param_config)
        {
            var config = JsonHelper.JsonCopy<MemAlarmConfig>(param_config);
            var sent = JsonHelper.JsonCopy<MemAlarmConfigEx>(param_config);
            ShowMaskEx();
            var caller = new SystemResourcesAnomalyDetection();
            caller.set_mem_conf_info_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ec)
                    {
                        Copy(sent, lastConfig);
                        Copy(sent, MemoryConfig);
                    }
                    else
                    {
                        Copy(lastConfig, MemoryConfig);
                    }
                    RemoveMaskEx();
                }));
            };
            caller.call_set_mem_conf_info_async(this.hids, config, null);
        }

        /// <summary>
        /// 取消编辑，power 只由立即保存修改，不在此恢复
        /// </summary>
        private void CancelEdit(object param)
        {
            bool power = MemoryConfig.power;
            Copy(lastConfig, MemoryConfig);
            MemoryConfig.power = power;
        }

        private static void Copy(MemAlarmConfigEx from, MemAlarmConfigEx to)
        {
            to.power = from.power;
            to.alarm_interval = from.alarm_interval;
            to.alarm_method = from.alarm_method;
            to.duration = from.duration;
            to.max_used = from.max_used;
            to.sampling_interval = from.sampling_interval;
        }

        private void ShowMaskEx()
        {
            var temp_vm = DialogViewModel.CreateViewModel(MachineId, typeof(MainViewModel)) as MainViewModel;
            if (temp_vm == null)
            {
                return;
            }
            temp_vm.SubMask = true;
            temp_vm.ShowMaskEx();
        }

        private void RemoveMaskEx()
        {
            var temp_vm = DialogViewModel.CreateViewModel(MachineId, typeof(MainViewModel)) as MainViewModel;
            if (temp_vm == null)
            {
                return;
            }
            temp_vm.SubMask = false;
            temp_vm.RemoveMaskEx();
        }
    }
}
