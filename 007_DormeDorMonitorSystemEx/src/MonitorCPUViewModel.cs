using GalaSoft.MvvmLight.Command;
using JRpc.SystemResourcesAnomalyDetection;
using PC.Common;
using System;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// Edits the CPU alarm rule of one machine, as MonitorNetworkViewModel does for the network
    /// rule: lastConfig holds the last state confirmed by the server and CPUConfig what the panel
    /// shows and edits; cancel and failed saves restore CPUConfig from lastConfig.
    /// </summary>
    public class MonitorCPUViewModel : DialogViewModel
    {
        private CpuAlarmConfigEx lastConfig;

        private CpuAlarmConfigEx cpuConfig;

        //取消编辑命令
        public RelayCommand<object> CancelCommand { get; private set; }

        public CpuAlarmConfigEx CPUConfig
        {
            get { return cpuConfig; }
            set
            {
                if (cpuConfig != value)
                {
                    cpuConfig = value;
                    RaisePropertyChanged(() => CPUConfig);
                }
            }
        }

        public MonitorCPUViewModel(string machineId)
            : base(machineId)
        {
            CPUConfig = new CpuAlarmConfigEx();
            lastConfig = new CpuAlarmConfigEx();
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
            caller.get_cpu_conf_info += (CpuAlarmConfig cpu_conf, ECR ec, object user_param) =>
            {
                if (cpu_conf == null)
                {
                    return;
                }
                Copy(JsonHelper.JsonCopy<CpuAlarmConfigEx>(cpu_conf), lastConfig);
            };
            caller.get_cpu_conf_info_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Copy(lastConfig, CPUConfig);
                    RemoveMaskEx();
                }));
            };
            caller.call_get_cpu_conf_info_async(this.hids, null);
        }

        /// <summary>
        /// "0" toggles power on a copy and saves it at once; "1" saves the edits unless method,
        /// duration and threshold match the last confirmed values.
        /// </summary>
        protected override void execute_Save(object param)
        {
            if (param != null && param.ToString() == "0")
            {
                var temp_vo = new CpuAlarmConfigEx();
                Copy(CPUConfig, temp_vo);
                temp_vo.power = !temp_vo.power;
                setConfig(temp_vo);
            }
            else if (param != null && param.ToString() == "1")
            {
                if (CPUConfig.alarm_method == lastConfig.alarm_method
                    && CPUConfig.duration == lastConfig.duration
                    && CPUConfig.max_used == lastConfig.max_used)
                {
                    return;
                }
                setConfig(CPUConfig);
            }
        }

        private void setConfig(CpuAlarmConfigEx param_config)
        {
            var config = JsonHelper.JsonCopy<CpuAlarmConfig>(param_config);
            var sent = JsonHelper.JsonCopy<CpuAlarmConfigEx>(param_config);
            ShowMaskEx();
            var caller = new SystemResourcesAnomalyDetection();
            caller.set_cpu_conf_info_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ec)
                    {
                        Copy(sent, lastConfig);
                        Copy(sent, CPUConfig);
                    }
                    else
                    {
                        Copy(lastConfig, CPUConfig);
                    }
                    RemoveMaskEx();
                }));
            };
            caller.call_set_cpu_conf_info_async(this.hids, config, null);
        }

        /// <summary>
        /// 取消编辑，power 只由立即保存修改，不在此恢复
        /// </summary>
        private void CancelEdit(object param)
        {
            bool power = CPUConfig.power;
            Copy(lastConfig, CPUConfig);
            CPUConfig.power = power;
        }

        private static void Copy(CpuAlarmConfigEx from, CpuAlarmConfigEx to)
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
