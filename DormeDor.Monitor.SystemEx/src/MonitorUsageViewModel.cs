using GalaSoft.MvvmLight.Command;
using PC.Common;
using System;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// The fields CpuAlarmConfigEx and MemAlarmConfigEx share: usage above max_used % for duration
    /// seconds raises an alarm.
    /// </summary>
    public interface IUsageAlarmConfig
    {
        bool power { get; set; }
        uint alarm_interval { get; set; }
        uint alarm_method { get; set; }
        uint duration { get; set; }
        uint max_used { get; set; }
        uint sampling_interval { get; set; }
    }

    /// <summary>
    /// Edits the CPU or memory alarm rule of one machine, as MonitorNetworkViewModel does for the
    /// network rule: lastConfig holds the last state confirmed by the server and config what the
    /// panel shows and edits; cancel and failed saves restore config from lastConfig. The derived
    /// view model names the RPC and the bound property (CPUConfig, MemoryConfig).
    /// </summary>
    public abstract class MonitorUsageViewModel<T> : DialogViewModel where T : class, IUsageAlarmConfig, new()
    {
        private readonly T lastConfig = new T();

        protected readonly T config = new T();

        //取消编辑命令
        public RelayCommand<object> CancelCommand { get; private set; }

        protected MonitorUsageViewModel(string machineId)
            : base(machineId)
        {
            CancelCommand = new RelayCommand<object>(CancelEdit);
        }

        /// <summary>
        /// Asks the server for the rule: item gets the answer (success only), end runs once after.
        /// </summary>
        protected abstract void CallGet(Action<object> item, Action<ECR> end);

        /// <summary>
        /// Sends the rule; end runs once with the result.
        /// </summary>
        protected abstract void CallSet(T param_config, Action<ECR> end);

        protected override void execute_ViewModel_Loaded(object param)
        {
            if (this.isLoaded == true)
            {
                return;
            }
            this.isLoaded = true;

            ShowMaskEx();
            CallGet(conf =>
            {
                if (conf != null)
                {
                    Copy(JsonHelper.JsonCopy<T>(conf), lastConfig);
                }
            }, ec =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Copy(lastConfig, config);
                    RemoveMaskEx();
                }));
            });
        }

        /// <summary>
        /// "0" toggles power on a copy and saves it at once; "1" saves the edits unless method,
        /// duration and threshold match the last confirmed values.
        /// </summary>
        protected override void execute_Save(object param)
        {
            if (param != null && param.ToString() == "0")
            {
                var temp_vo = new T();
                Copy(config, temp_vo);
                temp_vo.power = !temp_vo.power;
                setConfig(temp_vo);
            }
            else if (param != null && param.ToString() == "1")
            {
                if (config.alarm_method == lastConfig.alarm_method
                    && config.duration == lastConfig.duration
                    && config.max_used == lastConfig.max_used)
                {
                    return;
                }
                setConfig(config);
            }
        }

        private void setConfig(T param_config)
        {
            var sent = new T();
            Copy(param_config, sent);
            ShowMaskEx();
            CallSet(sent, ec =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ec)
                    {
                        Copy(sent, lastConfig);
                        Copy(sent, config);
                    }
                    else
                    {
                        Copy(lastConfig, config);
                    }
                    RemoveMaskEx();
                }));
            });
        }

        /// <summary>
        /// 取消编辑，power 只由立即保存修改，不在此恢复
        /// </summary>
        private void CancelEdit(object param)
        {
            bool power = config.power;
            Copy(lastConfig, config);
            config.power = power;
        }

        private static void Copy(IUsageAlarmConfig from, IUsageAlarmConfig to)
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
