/*
 * Polls one machine's memory usage over RPC on a System.Timers.Timer and keeps the latest 30
 * samples. Views run StartTimerCommand when loaded and StopTimerCommand when unloaded, and a
 * shared counter lets the timer run only while at least one view is active. Each poll stops the
 * timer, issues the asynchronous memory query, and restarts the timer from the completion handler,
 * so polls do not pile up behind a slow reply. Every new sample is appended to ItemsSource and
 * also sent as a notification message.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JRpc.SystemResourcesAnomalyDetection;
using System;
using System.Collections.Generic;
using System.Timers;

namespace PC.Common
{
    /// <summary>
    /// 监控内存视图模型.
    /// </summary>
    public class MonitorMemoryViewModel : DialogViewModel
    {
        /// <summary>
        /// Number of loaded views using this instance. StartTimerCommand increments it,
        /// StopTimerCommand decrements it, and StartTimer refuses to run while it is zero or below.
        /// </summary>
        int LoadedUIElementCount;
        /// <summary>
        /// 启动获取内存信息线程
        /// </summary>
        public RelayCommand<object> StartTimerCommand { get; private set; }
        /// <summary>
        ///   停止获取内存信息线程
        /// </summary>
        public RelayCommand<object> StopTimerCommand { get; private set; }
        /// <summary>
        /// 线程
        /// </summary>
        protected Timer AsynThread { get; set; }
        /// <summary>
        /// 获取内存信息间隔
        /// </summary>
        protected int TimerInterval = 3000;
        /// <summary>
        /// 数据集
        /// </summary>
        public List<MonitorMemoryVO> ItemsSource
        {
            get;
            private set;
        }
        /// <summary>
        /// Private; instances come from CreateInstance. The first query runs here, before any view
        /// is counted, so its completion cannot start the timer while the counter is still zero.
        /// </summary>
        MonitorMemoryViewModel(string machineId) : base(machineId)
        {
            ItemsSource = new List<MonitorMemoryVO>();
            /// <summary>
            ///  启动获取内存信息线程
            /// </summary>
            StartTimerCommand = new RelayCommand<object>((execute) =>
            {
                LoadedUIElementCount++;
                StartTimer();

            });
            /// <summary>
            ///   停止获取内存信息线程
            /// </summary>
            StopTimerCommand = new RelayCommand<object>((execute) =>
            {
                // Stopping only at zero keeps polling while another view bound to the same
                // instance is still loaded. For example, two views load (count 2) and one unloads
                // (count 1), so the timer keeps running.
                LoadedUIElementCount--;
                if (LoadedUIElementCount <= 0)
                {
                    StopTimer();
                }
            });
            /// <summary>
            /// 线程
            /// </summary>
            AsynThread = new Timer();
            /// <summary>
            /// 获取内存信息间隔
            /// </summary>
            AsynThread.Interval = TimerInterval;
            /// <summary>
            /// 异步获取
            /// </summary>
            AsynThread.Elapsed += (a, e) => { AsyncGetMemoryInfo(); };
            /// <summary>
            /// 异步获取
            /// </summary>
            AsyncGetMemoryInfo();
        }
        /// <summary>
        /// 创建一个实例.
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns></returns>
        public static MonitorMemoryViewModel CreateInstance(string machineId)
        {
            // Builds a new instance only when GetViewModel yields none of this type. Views that
            // get the same instance share its counter, timer and sample list.
            MonitorMemoryViewModel vm = GetViewModel(machineId, typeof(MonitorMemoryViewModel)) as MonitorMemoryViewModel;

            if (vm == null)
            {
                vm = new MonitorMemoryViewModel(machineId);
            }

            return vm;
        }

        /// <summary>
        /// 获取内存信息.
        /// </summary>
        void AsyncGetMemoryInfo()
        {
            // Without a machine id there is nothing to query. Restarting the timer retries on the
            // next interval, once a view is loaded.
            if (string.IsNullOrEmpty(MachineId))
            {
                StartTimer();
                return;
            }
            var tmp_server = Resource.GetMachineInfo(MachineId);

            // Offline machines and machines without hids are skipped the same way, which keeps
            // polling alive until the query can be made.
            if (tmp_server == null || tmp_server.onlineStatus != (Int32)eOnLineStatus.Online || tmp_server.hids == null)
            {
                StartTimer();
                return;
            }
            // Stopping before the asynchronous call keeps further ticks from starting a second
            // query while this one is pending. Every exit of the completion handler restarts the
            // timer.
            StopTimer();
            MemViewDataInfo tmp_mem_info = null;
            SystemResourcesAnomalyDetection tmp_call = new SystemResourcesAnomalyDetection();
            // Keeps the memory info only when its result code converts to true. The end handler
            // below reads it once the call finishes.
            tmp_call.get_cur_mem_state += (mem_info, ec, user_param) =>
            {
                if ((bool)ec)
                {
                    tmp_mem_info = mem_info;
                }
            };
            tmp_call.get_cur_mem_state_end += delegate(ECR ec, object user_param)
            {
                // A failed call, or no captured data, skips the sample but still restarts the
                // timer, so one bad reply does not end polling.
                if (!(bool)ec)
                {
                    StartTimer();
                    return;
                }
                if(tmp_mem_info==null)
                {
                    StartTimer(); return;
                }
                var tmp_model = new MonitorMemoryVO();
                tmp_model.CreateTime = DateTime.Now;
                tmp_model.free_bytes_size = tmp_mem_info.free_bytes_size;
                tmp_model.total_bytes_size = tmp_mem_info.total_bytes_size;
                // Used share in percent. For example, total 8,000,000,000 and free 2,000,000,000
                // bytes give 6,000,000,000 / 8,000,000,000 * 100 = 75.
                tmp_model.UseValue = (double)(tmp_model.total_bytes_size - tmp_model.free_bytes_size) / tmp_model.total_bytes_size * 100;
                tmp_model.UseValue = Resource.SubDouble2(tmp_model.UseValue);
                tmp_model.Desc = string.Format("采样时间：{0}  使用内存：{1}", tmp_model.CreateTime.ToString("HH:mm:ss"),
                     Resource.ConvertToMemory(tmp_model.total_bytes_size - tmp_model.free_bytes_size));
                ItemsSource.Add(tmp_model);
                // When the 31st sample is added the oldest is dropped, so the list holds at most
                // the 30 newest, oldest first. The list raises no change events; listeners learn
                // of samples through the message below.
                if (ItemsSource.Count > 30)
                {
                    //只取30个数据  
                    ItemsSource.RemoveAt(0);
                }

                StartTimer();

                // The message carries the sample and the machine record's newMachineId rather than
                // MachineId.
                IMessengerEx.Send(new NotificationMessage(this, tmp_model, tmp_server.newMachineId), eNotifyType.MonitorMemortNotify);

            };
            tmp_call.call_get_cur_mem_state_async(tmp_server.hids, null);

        }

        /// <summary>
        /// 启动线程
        /// </summary>
        protected virtual void StartTimer()
        {
            // Returns without starting once Dispose has cleared the timer, or while no view is
            // loaded. Exceptions from Start are swallowed.
            if (AsynThread == null)
                return;
            if (LoadedUIElementCount <= 0)
            {
                return;
            }
            try
            {
                AsynThread.Start();
            }
            catch { }
        }
        /// <summary>
        /// 停止线程
        /// </summary>
        protected virtual void StopTimer()
        {
            if (AsynThread == null)
                return;
            try
            {
                AsynThread.Stop();
            }
            catch { }
        }
        /// <summary>
        /// 析构函数.
        /// </summary>

        public override void Dispose()
        {
            // Stops and releases the timer, then nulls it. Later StartTimer and StopTimer calls,
            // including those from a still-pending query's handler, then return early.
            try
            {
                if (AsynThread != null)
                {
                    AsynThread.Stop();
                    AsynThread.Close();
                    AsynThread.Dispose();
                    AsynThread = null;
                }
            }
            catch
            { }
            base.Dispose();
        }

    }
    /// <summary>
    /// 内存监控VO
    /// </summary>
    public class MonitorMemoryVO : BaseVO
    {
        double useValue;
        /// <summary>
        /// 占用百分比
        /// </summary>
        public double UseValue
        {
            get
            {
                return useValue;
            }
            // Raises OnPropertyChanged only when the value actually changes. The other setters
            // below follow the same rule.
            set
            {
                if (useValue != value)
                {
                    useValue = value;
                    OnPropertyChanged("UseValue");
                }
            }
        }
        long _free_bytes_size;
        /// <summary>
        /// 可用内存（单位字节）.
        /// </summary>
        public long free_bytes_size
        {
            get
            {
                return _free_bytes_size;
            }
            set
            {
                if (_free_bytes_size != value)
                {
                    _free_bytes_size = value;
                    OnPropertyChanged("free_bytes_size");
                }
            }
        }
        long _total_bytes_size;
        /// <summary>
        /// 机器总内存.
        /// </summary>
        public long total_bytes_size
        {
            get
            {
                return _total_bytes_size;
            }
            set
            {
                if (_total_bytes_size != value)
                {
                    _total_bytes_size = value;
                    OnPropertyChanged("total_bytes_size");
                }
            }
        }
        string desc;
        /// <summary>
        /// 描述
        /// </summary>
        public string Desc
        {
            get
            {
                return desc;
            }
            set
            {
                if (desc != value)
                {
                    desc = value;

                    OnPropertyChanged("Desc");
                }
            }
        }
        DateTime createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return createTime;
            }
            set
            {
                if (createTime != value)
                {
                    createTime = value;

                    OnPropertyChanged("CreateTime");
                }
            }
        }
    }
}
