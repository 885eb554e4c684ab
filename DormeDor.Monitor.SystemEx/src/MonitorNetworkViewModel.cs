/*
 * Manages the network alarm settings of one machine, keeping two NetAlarmConfigEx instances.
 * NetConfig is the editable copy the view binds to, and lastConfig is the last state read from or
 * accepted by the server. Loading and saving go through asynchronous
 * SystemResourcesAnomalyDetection calls. Their end callbacks marshal to the dispatcher before
 * touching NetConfig, and they show and remove a mask held by the machine's MainViewModel. A
 * successful save updates both copies, a failed one rolls NetConfig back to lastConfig, and cancel
 * restores NetConfig from lastConfig. Alert notification options come separately from
 * ServerNotifyViewModel and are fetched again when a matching server message arrives.
 */
using GalaSoft.MvvmLight.Command;
using JRpc.SystemResourcesAnomalyDetection;
using PC.Common;
using System;
using System.Linq;
using System.Windows;
using PC.Controls;
using System.Collections.Generic;

namespace DormeDor.Monitor.SystemEx
{
    public class MonitorNetworkViewModel : DialogViewModel
    {
        #region 变量
        private ServerNotifyViewModel notify_vm;

        /// <summary>
        /// The baseline for three things: the "1" save's change check, the rollback after a failed
        /// save and CancelEdit. It changes only when a load reports data or a save succeeds.
        /// </summary>
        private NetAlarmConfigEx lastConfig;

        private NetAlarmConfigEx netConfig;
        
        private AlertNotifyVO alertSource;       
        #endregion

        #region 绑定的属性
        //取消编辑命令
        public RelayCommand<object> CancelCommand { get; private set; }
        /// <summary>
        /// The setter notifies only when the instance is replaced. Code in this class changes
        /// NetConfig's properties in place instead, so bindings to paths such as
        /// NetConfig.up_threshold stay attached to the same object.
        /// </summary>
        public NetAlarmConfigEx NetConfig
        {
            get { return netConfig; }
            set
            {
                if (netConfig != value)
                {
                    netConfig = value;
                    RaisePropertyChanged(() => NetConfig);
                }
            }
        }

        public AlertNotifyVO AlertSource
        {
            get { return alertSource; }
            set
            {
                if (alertSource != value)
                {
                    alertSource = value;
                    RaisePropertyChanged(() => AlertSource);
                }
            }
        }

        #endregion

        #region 初始化
        public MonitorNetworkViewModel(string machineId)
            : base(machineId)
        {
            NetConfig = new NetAlarmConfigEx();
            lastConfig = new NetAlarmConfigEx();
            notify_vm = ServerNotifyViewModel.CreateInstance(machineId);
            // Registers for notifications keyed by machine id. Dispose removes this registration.
            IMessengerEx.Register(machineId, this, eNotifyType.ServerMessageTypeChangedNotify, OnServerMessageTypeChangedNotify);

            CancelCommand = new RelayCommand<object>(CancelEdit);
        }

        protected override void execute_ViewModel_Loaded(object param)
        {
            //确保数据只请求一次
            if (this.isLoaded == true)
            {
                return;
            }
            this.isLoaded = true;

            ShowMaskEx();

            //获取通知选项
            getNotifySource();

            //获取策略
            var caller = new SystemResourcesAnomalyDetection();
            // Fills only lastConfig, not the bound NetConfig, so this callback does not touch UI
            // state even if it runs off the UI thread. If the server returns null, lastConfig
            // keeps the class defaults, and the end callback then writes those defaults into
            // NetConfig: power off, alarm_interval 10, alarm_method 7, duration 900, both
            // thresholds 5 and sampling_interval 10.
            caller.get_net_conf_info += (NetAlarmConfig cpu_conf, ECR ec, object user_param) =>
            {
                if (cpu_conf == null)
                {
                    return;
                }
                lastConfig.power = cpu_conf.power;
                lastConfig.alarm_interval = cpu_conf.alarm_interval;
                lastConfig.alarm_method = cpu_conf.alarm_method;
                lastConfig.duration = cpu_conf.duration;
                lastConfig.up_threshold = cpu_conf.up_threshold;
                lastConfig.down_threshold = cpu_conf.down_threshold;
                lastConfig.sampling_interval = cpu_conf.sampling_interval;
            };
            // Runs regardless of ec and copies the snapshot into NetConfig on the dispatcher
            // thread, because the view is bound to it. The mask shown before the call is removed
            // only here.
            caller.get_net_conf_info_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    NetConfig.power = lastConfig.power;
                    NetConfig.alarm_interval = lastConfig.alarm_interval;
                    NetConfig.alarm_method = lastConfig.alarm_method;
                    NetConfig.duration = lastConfig.duration;
                    NetConfig.up_threshold = lastConfig.up_threshold;
                    NetConfig.down_threshold = lastConfig.down_threshold;
                    NetConfig.sampling_interval = lastConfig.sampling_interval;
                    RemoveMaskEx();
                }));
            };

            caller.call_get_net_conf_info_async(this.hids, null);
        }
        #endregion
        #region 保存操作
        /// <summary>
        /// "0" toggles power. It sends a copy with power flipped and leaves NetConfig unchanged
        /// until setConfig reports the outcome. For example, with power true, false is sent: on
        /// success NetConfig.power becomes false, and on failure NetConfig is reset to lastConfig.
        /// "1" sends the edited values. A null parameter or any other value does nothing.
        /// </summary>
        protected override void execute_Save(object param)
        {
            if (param != null && param.ToString() == "0")
            {
                var temp_vo = new NetAlarmConfigEx()
                {
                    power = NetConfig.power,
                    alarm_interval = NetConfig.alarm_interval,
                    alarm_method = NetConfig.alarm_method,
                    duration = NetConfig.duration,
                    up_threshold = NetConfig.up_threshold,
                    down_threshold = NetConfig.down_threshold,
                    sampling_interval = NetConfig.sampling_interval
                };
                temp_vo.power = !temp_vo.power;
                setConfig(temp_vo);
            }
            else if (param != null && param.ToString() == "1")
            {
                // Only these four fields are compared. An edit that changes only alarm_interval or
                // sampling_interval returns here without sending anything, while raising
                // up_threshold from 5 to 8 passes the check and is sent.
                if (NetConfig.alarm_method == lastConfig.alarm_method
                    && NetConfig.duration == lastConfig.duration
                    && NetConfig.up_threshold == lastConfig.up_threshold
                    && NetConfig.down_threshold == lastConfig.down_threshold)
                {
                    return;
                }
                setConfig(NetConfig);
            }
        }

        /// <summary>
        /// param_config may be NetConfig itself (the "1" path) or a temporary copy (the "0" path).
        /// It is converted to the RPC NetAlarmConfig type, and the mask stays up until the result
        /// has been applied on the dispatcher.
        /// </summary>
        private void setConfig(NetAlarmConfigEx param_config)
        {
            var config = new NetAlarmConfig()
            {
                power = param_config.power,
                alarm_interval = param_config.alarm_interval,
                alarm_method = param_config.alarm_method,
                duration = param_config.duration,
                up_threshold = param_config.up_threshold,
                down_threshold = param_config.down_threshold,
                sampling_interval = param_config.sampling_interval
            };
            ShowMaskEx();
            var caller = new SystemResourcesAnomalyDetection();
            caller.set_net_conf_info_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // When ec evaluates true, the sent values become the new baseline and are
                    // copied into NetConfig. When NetConfig was the source, that copy raises
                    // nothing, because each setter ignores equal values.
                    if (ec)
                    {
                        lastConfig.power = param_config.power;
                        lastConfig.alarm_interval = param_config.alarm_interval;
                        lastConfig.alarm_method = param_config.alarm_method;
                        lastConfig.duration = param_config.duration;
                        lastConfig.up_threshold = param_config.up_threshold;
                        lastConfig.down_threshold = param_config.down_threshold;
                        lastConfig.sampling_interval = param_config.sampling_interval;

                        NetConfig.power = param_config.power;
                        NetConfig.alarm_interval = param_config.alarm_interval;
                        NetConfig.alarm_method = param_config.alarm_method;
                        NetConfig.duration = param_config.duration;
                        NetConfig.up_threshold = param_config.up_threshold;
                        NetConfig.down_threshold = param_config.down_threshold;
                        NetConfig.sampling_interval = param_config.sampling_interval;
                    }
                    else
                    {
                        // After a failed save, every field, including power, is rolled back to the
                        // last confirmed values, discarding the user's edits or the requested
                        // power toggle.
                        NetConfig.power = lastConfig.power;
                        NetConfig.alarm_interval = lastConfig.alarm_interval;
                        NetConfig.alarm_method = lastConfig.alarm_method;
                        NetConfig.duration = lastConfig.duration;
                        NetConfig.up_threshold = lastConfig.up_threshold;
                        NetConfig.down_threshold = lastConfig.down_threshold;
                        NetConfig.sampling_interval = lastConfig.sampling_interval;
                    }

                    RemoveMaskEx();
                }));
            };
            caller.call_set_net_conf_info_async(this.hids, config, null);

        }
        #endregion
        #region 取消操作
        /// <summary>
        /// 取消编辑
        /// </summary>
        /// <param name="param"></param>
        private void CancelEdit(object param)
        {
            // power is deliberately not restored: it changes only through the "0" save path, which
            // already resets it on failure.
            NetConfig.alarm_interval = lastConfig.alarm_interval;
            NetConfig.alarm_method = lastConfig.alarm_method;
            NetConfig.duration = lastConfig.duration;
            NetConfig.up_threshold = lastConfig.up_threshold;
            NetConfig.down_threshold = lastConfig.down_threshold;
            NetConfig.sampling_interval = lastConfig.sampling_interval;
        }
        #endregion
        #region 获取通知选项
        private void getNotifySource()
        {
            if (notify_vm == null)
            {
                return;
            }
            // The callback marshals onto the dispatcher because it updates AlertSource, which the
            // view can bind to.
            notify_vm.getNotifyMeunItemsAsync((HttpsResult tmp_result) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    //获取到数据
                    if (AlertSource == null)
                    {
                        // AlertSource is created before the data check, so the view has an object
                        // even when the server returns nothing. Later results update this same
                        // instance rather than replacing it.
                        AlertSource = new AlertNotifyVO();
                    }
                    if (tmp_result == null || tmp_result.data == null || String.IsNullOrEmpty(tmp_result.data.ToString()))
                    {
                        return;
                    }
                    //一级分类
                    var tranData = JsonHelper.FromJsonString<List<AlertNotifyVO>>(tmp_result.data.ToString());
                    // The result is a list of top-level categories. It is flattened through their
                    // SubItems, and the first sub-item whose eType equals the constant is chosen.
                    // If none matches, AlertSource keeps its previous values.
                    AlertNotifyVO source = tranData.SelectMany(A => A.SubItems).FirstOrDefault<AlertNotifyVO>(A => A.eType == 0x400000000);
                    if (source == null)
                    {
                        return;
                    }
                    AlertSource.Name = source.Name;
                    AlertSource.eType = source.eType;
                    AlertSource.IsChecked = source.IsChecked;
                }));
            });
        }
        #endregion
        #region 服务端属性变化通知
        private void OnServerMessageTypeChangedNotify(GalaSoft.MvvmLight.Messaging.NotificationMessage notify)
        {
            // The messenger's Notification text carries a machine id, and notifications for other
            // machines are ignored.
            if (notify.Notification != this.MachineId)
            {
                return;
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                getNotifySource();
            }));
        }
        #endregion
        #region 释放
        public override void Dispose()
        {
            // Undoes the registration made in the constructor, so the messenger no longer calls
            // this instance after disposal.
            IMessengerEx.Unregister(this.MachineId, this, eNotifyType.ServerMessageTypeChangedNotify);
            base.Dispose();
        }
        #endregion

        #region 遮罩层
        #region 显示遮罩层
        private void ShowMaskEx()
        {
            // The mask belongs to the machine's MainViewModel, which is looked up by MachineId. If
            // none is returned, no mask is shown and the operation proceeds anyway.
            var temp_vm = DialogViewModel.CreateViewModel(MachineId, typeof(MainViewModel)) as MainViewModel;
            if (temp_vm == null)
            {
                return;
            }
            // SubMask is set before ShowMaskEx is called.
            temp_vm.SubMask = true;
            temp_vm.ShowMaskEx();
        }
        #endregion
        #region 关闭遮罩层
        private void RemoveMaskEx()
        {
            var temp_vm = DialogViewModel.CreateViewModel(MachineId, typeof(MainViewModel)) as MainViewModel;
            if (temp_vm == null)
            {
                return;
            }
            // SubMask is cleared before RemoveMaskEx is called, mirroring ShowMaskEx.
            temp_vm.SubMask = false;
            temp_vm.RemoveMaskEx();
        }
        #endregion
        #endregion
    }
}
