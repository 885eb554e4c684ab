/*
 * Polls one machine's CPU usage over RPC and keeps a rolling history of samples for display. A
 * System.Timers.Timer drives AsyncGetCPUInfo every three seconds, but it only runs while
 * StartTimerCommand and StopTimerCommand count at least one attached view. Each poll stops the
 * timer until its RPC completes, then asks to restart it. A finished poll clamps the value,
 * appends a MonitorCPUVO to ItemsSource and broadcasts it as a MonitorCPUNotify message. Instances
 * come from CreateInstance, which reuses a view model DialogViewModel already holds for the same
 * machine and type.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows.Threading;

namespace PC.Common
{
    using System.Timers;

    public class MonitorCPUViewModel : DialogViewModel
    {
        public RelayCommand<object> StartTimerCommand { get; private set; }
        public RelayCommand<object> StopTimerCommand { get; private set; }
        protected Timer AsynThread { get; set; }
        public List<MonitorCPUVO> ItemsSource { get; private set; }
        /// <summary>
        /// Number of views that ran StartTimerCommand without yet running StopTimerCommand; e.g.
        /// two open views give 2, closing one leaves 1 and polling continues.
        /// </summary>
        int LoadedUIElementCount;
        protected int TimerInterval = 3000;

        /// <summary>
        /// Private so callers go through CreateInstance. The first poll below runs while the view
        /// count is still zero, so it does not start the timer by itself; repeated polling begins
        /// with StartTimerCommand.
        /// </summary>
        private MonitorCPUViewModel(string machineId)
            : base(machineId)
        {
            ItemsSource = new List<MonitorCPUVO>();

            StartTimerCommand = new RelayCommand<object>((execute) =>
                        {
                            LoadedUIElementCount += 1;
                            StartTimer();
                        });

            StopTimerCommand = new RelayCommand<object>((execute) =>
                        {
                            LoadedUIElementCount -= 1;
                            if (LoadedUIElementCount <= 0)
                            {
                                StopTimer();
                            }
                        });


            AsynThread = new Timer();
            AsynThread.Interval = TimerInterval;
            // Elapsed is raised on a thread-pool thread, so polling runs off the UI thread.
            AsynThread.Elapsed += (a, e) =>
            {
                AsyncGetCPUInfo();
            };

            this.AsyncGetCPUInfo();
        }

        public static MonitorCPUViewModel CreateInstance(string machineId)
        {
            var vm = DialogViewModel.GetViewModel(machineId, typeof(MonitorCPUViewModel)) as MonitorCPUViewModel;
            if (vm == null)
            {
                vm = new MonitorCPUViewModel(machineId);
            }
            return vm;
        }

        void AsyncGetCPUInfo()
        {
            // Without a machine id, or below with the machine missing, offline or lacking hids, no
            // RPC is made and the timer is left running so the check repeats on the next tick.
            if (string.IsNullOrEmpty(MachineId))
            {
                StartTimer();
                return;
            }
            MachineInfo tmp_server = Resource.GetMachineInfo(MachineId);
            if (tmp_server == null || tmp_server.onlineStatus != (Int32)eOnLineStatus.Online || tmp_server.hids == null)
            {
                StartTimer();
                return;
            }
            // Stopped while the request is outstanding so ticks cannot start overlapping requests;
            // both exits of the end handler ask to restart it.
            StopTimer();
            // -1 marks no sample; it survives if the per-value callback reports failure and is
            // then clamped to 0.
            Int32 tmp_cpu_use = -1;
            JRpc.SystemResourcesAnomalyDetection.SystemResourcesAnomalyDetection iface = new JRpc.SystemResourcesAnomalyDetection.SystemResourcesAnomalyDetection();
            iface.get_cur_cpu_state += (cpu_usage, ec, user_param) =>
            {
                if (!ec)
                    return;
                tmp_cpu_use = Convert.ToInt32(cpu_usage);
            };
            iface.get_cur_cpu_state_end += (ec, user_param) =>
            {
                if (!ec)
                {
                    StartTimer();
                    return;
                }
                // Clamped to 0..100, e.g. 137 becomes 100 and an unset -1 becomes 0.
                tmp_cpu_use = tmp_cpu_use > 100 ? 100 : tmp_cpu_use;
                tmp_cpu_use = tmp_cpu_use < 0 ? 0 : tmp_cpu_use;
                MonitorCPUVO vo = new MonitorCPUVO();
                vo.UseValue = tmp_cpu_use;
                vo.CreateTime = DateTime.Now;
                vo.Desc = string.Format("采样时间：{0}  当前使用率：{1}%", vo.CreateTime.ToString("HH:mm:ss"), tmp_cpu_use);
                ItemsSource.Add(vo);
                // Keeps only the 30 most recent samples; the 31st addition drops the oldest.
                if (ItemsSource.Count > 30)
                {
                    ItemsSource.RemoveAt(0);

                }
                StartTimer();
                // ItemsSource is a plain List that raises no change events, so listeners learn of
                // the sample through this message, tagged with the machine's newMachineId.
                IMessengerEx.Send<GalaSoft.MvvmLight.Messaging.NotificationMessage>(
                    new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, vo, tmp_server.newMachineId),
                    eNotifyType.MonitorCPUNotify);
            };
            iface.call_get_cur_cpu_state_async(tmp_server.hids, null);
        }

        protected virtual void StartTimer()
        {
            if (this.AsynThread == null)
                return;
            // Refuses to start while no view is attached; Start on a running timer leaves it
            // running.
            if (LoadedUIElementCount <= 0)
                return;
            try
            {
                this.AsynThread.Start();
            }
            catch
            {
            }
        }
        protected virtual void StopTimer()
        {
            if (this.AsynThread == null)
                return;
            try
            {
                this.AsynThread.Stop();
            }
            catch
            {
            }
        }
        public override void Dispose()
        {
            try
            {
                if (AsynThread != null)
                {
                    AsynThread.Stop();
                    AsynThread.Close();
                    AsynThread.Dispose();
                    // Nulling the timer turns later StartTimer and StopTimer calls, such as one
                    // from a pending RPC end handler, into no-ops.
                    AsynThread = null;
                }
            }
            catch
            {
            }
            base.Dispose();
        }
    }

    public class MonitorCPUVO : BaseVO
    {
        /// <summary>
        /// 使用数值
        /// </summary>
        public double UseValue
        {
            get { return useValue; }
            set
            {
                // Change notification is raised only when the value actually differs.
                if (useValue != value)
                {
                    useValue = value;
                    OnPropertyChanged("UseValue");
                }
            }
        }
        double useValue;
        /// <summary>
        /// 描述
        /// </summary>
        public String Desc
        {
            get { return desc; }
            set
            {
                if (desc != value)
                {
                    desc = value;
                    OnPropertyChanged("Desc");
                }
            }
        }
        String desc;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return createTime; }
            set
            {
                if (createTime != value)
                {
                    createTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }
        DateTime createTime;
    }
}
