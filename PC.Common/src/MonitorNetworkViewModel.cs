/*
 * Polls one machine's current network traffic and keeps the newest 30 samples. Views drive it
 * through StartTimerCommand and StopTimerCommand, which count loaded elements, and the timer
 * restarts only while that count is positive. Each timer tick calls AsyncGetNetworkInfo, which
 * stops the timer and makes an asynchronous call for the machine's hids. In the end callback it
 * appends a formatted sample, restarts the timer and sends a notification. Instances are shared
 * through CreateInstance and the DialogViewModel cache.
 */
using System;
using System.Collections.Generic;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using JRpc.SystemResourcesAnomalyDetection;
using System.Windows;
using GalaSoft.MvvmLight;
using System.Windows.Threading;

namespace PC.Common
{
    /// <summary>
    /// 监控网络的ViewModel
    /// <remarks>不实现IJrpcInvoker接口，直接由线程调用取数据</remarks>
    /// </summary>
    public class MonitorNetworkViewModel : DialogViewModel
    {
        #region 成员变量
        // 记录当前Load的UIElement的个数
        private Int32 LoadedUIElementCount = 0;
        // 异步取数线程
        protected System.Timers.Timer AsynThread { get; set; }

        // Thread 存储时间间隔
        protected Int32 TimerInterval = 3000;

        /// <summary>
        /// 开启定时器命令
        /// </summary>
        public RelayCommand<Object> StartTimerCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 结束定时器命令
        /// </summary>
        public RelayCommand<Object> StopTimerCommand
        {
            get;
            private set;
        }

        

        /// <summary>
        /// Grows by one sample per successful poll and is trimmed to the newest 30. It is a plain
        /// List, which raises no collection change events.
        /// </summary>
        public List<MonitorNetworkVO> ItemsSource { get; private set; }

        #endregion

        #region 构造函数

        /// <summary>
        /// Private, so callers go through CreateInstance, which reuses a cached instance.
        /// base(machineId) registers this instance in the DialogViewModel cache.
        /// </summary>
        private MonitorNetworkViewModel(String machineId)
            : base(machineId)
        {
            ItemsSource = new List<MonitorNetworkVO>();

            //启动定时器命令
            StartTimerCommand = new RelayCommand<Object>((execute) =>
            {
                // Each view that starts the timer adds one to the count. Example: two views start
                // it, giving a count of 2. When one stops, the count is 1 and the timer keeps
                // running. The second stop brings it to 0 and stops the timer.
                LoadedUIElementCount++;
                StartTimer();
            });

            //停止定时器命令
            StopTimerCommand = new RelayCommand<Object>((execute) =>
            {
                LoadedUIElementCount--;
                if(LoadedUIElementCount<=0)
                    StopTimer();
            });
            // 取数线程初始化
            AsynThread = new System.Timers.Timer();
            // TimerInterval is read only here, so changing it after construction does not affect
            // this timer.
            AsynThread.Interval = TimerInterval;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so each poll and its
            // callbacks run off the UI thread.
            AsynThread.Elapsed += (a,e) =>
            {
                // 异步线程取 system_resources_anomaly_detection接口 
                // api::get_cur_net_state
                AsyncGetNetworkInfo();
            };
            // One poll runs straight away during construction. Because the count is still 0, that
            // poll does not start the timer unless a view has started it in the meantime.
            AsyncGetNetworkInfo();

        }

        public static MonitorNetworkViewModel CreateInstance(String machineId)
        {
            // 使用缓存对象的ViewModel
            MonitorNetworkViewModel vm_instance = DialogViewModel.GetViewModel(machineId, typeof(MonitorNetworkViewModel)) as MonitorNetworkViewModel;
            // Relies on GetViewModel's exact type match, so only a MonitorNetworkViewModel cached
            // for this machine is reused.
            if (vm_instance == null)
            {
                // 没有缓存对象，则新建对象
                vm_instance = new MonitorNetworkViewModel(machineId);
                
            }
            return vm_instance;
        }


        #endregion

        #region 执行方法

        private void AsyncGetNetworkInfo()
        {
            // No call is made when there is no machine id, or when the machine is unknown, has no
            // hids or is not online. In those cases the timer is left to retry after the next
            // interval, as long as views are loaded.
            if (String.IsNullOrEmpty(this.MachineId))
            {
                StartTimer();
                return;
            }
            // 取配置机器的信息
            MachineInfo tmp_server = Resource.GetMachineInfo(this.MachineId);
            if (tmp_server == null || tmp_server.hids == null || tmp_server.onlineStatus != (Int32)eOnLineStatus.Online)
            {
                StartTimer();
                return;
            }
            else
            {
                // The timer is stopped while the call is pending, so ticks do not start
                // overlapping calls; the end callback restarts it.
                StopTimer();
            }
            MonitorNetworkVO new_net_info = null;
            SystemResourcesAnomalyDetection tmp_srad = new SystemResourcesAnomalyDetection();
            // The data handler only captures one sample into new_net_info; multiplying by 8 means
            // a received value of 1000 is stored as 8000.
            tmp_srad.get_cur_net_state += ((NetViewDataInfo net_info, ECR ec, Object user_param) =>
            {
                // 获取网络数据
                    if ((Boolean)ec == false || net_info == null)
                    {
                        return;
                    }
                    new_net_info = new MonitorNetworkVO
                    {
                        // 以位为单位
                        up_flow = net_info.up_flow * 8,
                        down_flow = net_info.down_flow * 8
                    };

            });
            // The end handler reads what the data handler captured. It restarts the timer on every
            // path, so a failed call or a missing sample still leads to another poll.
            tmp_srad.get_cur_net_state_end += ((ECR ec, Object user_param) =>
            {
                if ((Boolean)ec == false)
                {
                    StartTimer();
                    return;
                }
                if (new_net_info == null)
                {
                    StartTimer();
                    return;
                }
                // The rate fields keep the multiplied values, and the _ex fields divide by 8.0
                // again. Example: a received up_flow of 1000 gives up_flow 8000 and up_flow_ex
                // 1000.
                var tmp_net_vo = new MonitorNetworkVO
                {
                    down_flow = new_net_info.down_flow,
                    down_flow_ex = new_net_info.down_flow / 8.0,
                    up_flow = new_net_info.up_flow,
                    up_flow_ex = new_net_info.up_flow / 8.0
                };
                //给予时间
                tmp_net_vo.CreateTime = DateTime.Now;
                //添加描述
                SetDesc(tmp_net_vo);
                ItemsSource.Add(tmp_net_vo);
                // A sliding window: the 31st sample pushes out the oldest, so at most 30 remain.
                if (ItemsSource.Count > 30)
                {
                    ItemsSource.RemoveAt(0);
                }
                StartTimer();
                //发送通知
                IMessengerEx.Send(new NotificationMessage(this, tmp_net_vo, tmp_server.newMachineId), eNotifyType.MonitorNetworkNotify);
            });
            // The call is addressed by the machine's hids. The user parameter is null because the
            // handlers capture what they need in closures.
            tmp_srad.call_get_cur_net_state_async(tmp_server.hids, null);
        }

        /// <summary>
        /// 添加格式化描述信息
        /// </summary>
        /// <param name="tmp_network_vo"></param>
        private void SetDesc(MonitorNetworkVO tmp_network_vo)
        {
            // Each of the four values switches to the larger unit at 1024 * 1024 and otherwise
            // uses the smaller one, rounded to two places. The _ex values get the byte units MB/S
            // and KB/S. Example: an up_flow of 8000 gives 8000 / 1024 = 7.8125, shown as 7.81
            // Kbps, and 2097152 gives 2 Mbps.
            string tmp_desc = "";
            //取出实时上行
            if (tmp_network_vo.up_flow >= (1024 * 1024))
            {
                double temp = Math.Round((double)((Double)tmp_network_vo.up_flow / (1024.0 * 1024.0)), 2);
                tmp_desc = temp + " Mbps";
            }
            else
            {
                double temp = Math.Round((double)((Double)tmp_network_vo.up_flow / (1024.0)), 2);
                tmp_desc = temp + " Kbps";
            }
            tmp_network_vo.up_flow_desc = tmp_desc;
            //取出平均上行
            tmp_desc = String.Empty;
            if (tmp_network_vo.up_flow_ex >= (1024 * 1024))
            {
                double temp = Math.Round((double)(tmp_network_vo.up_flow_ex / (1024 * 1024)), 2);
                tmp_desc = temp + " MB/S";
            }
            else
            {
                double temp = Math.Round((double)(tmp_network_vo.up_flow_ex / (1024)), 2);
                tmp_desc = temp + " KB/S";
            }
            tmp_network_vo.up_flow_ex_desc = tmp_desc;
            //取出实时下行
            tmp_desc = String.Empty;
            if (tmp_network_vo.down_flow >= (1024 * 1024))
            {
                double temp = Math.Round((double)((Double)tmp_network_vo.down_flow / (1024.0 * 1024.0)), 2);
                tmp_desc = temp + " Mbps";
            }
            else
            {
                double temp = Math.Round((double)((Double)tmp_network_vo.down_flow / (1024.0)), 2);
                tmp_desc = temp + " Kbps";
            }
            tmp_network_vo.down_flow_desc = tmp_desc;
            //取出平均下行
            tmp_desc = String.Empty;
            if (tmp_network_vo.down_flow_ex >= (1024 * 1024))
            {
                double temp = Math.Round((double)(tmp_network_vo.down_flow_ex / (1024 * 1024)), 2);
                tmp_desc = temp + " MB/S";
            }
            else
            {
                double temp = Math.Round((double)(tmp_network_vo.down_flow_ex / (1024)), 2);
                tmp_desc = temp + " KB/S";
            }
            tmp_network_vo.down_flow_ex_desc = tmp_desc;
        }

        /// <summary>
        /// Does nothing while no view has started the timer, or after Dispose has cleared it.
        /// Exceptions from Start are swallowed.
        /// </summary>
        protected virtual void StartTimer()
        {
            if (AsynThread == null)
                return;
            if (LoadedUIElementCount <= 0)
                return;
            try
            {
                AsynThread.Start();
            }
            catch
            { }
        }
        protected virtual void StopTimer()
        {
            if (AsynThread == null)
                return; 
            try
            {
                AsynThread.Stop();
            }
            catch
            { }
        }

        #endregion

        /// <summary>
        /// Stops and releases the timer before base.Dispose drops the cache entry. Setting
        /// AsynThread to null makes later StartTimer and StopTimer calls return early.
        /// </summary>
        public override void Dispose()
        {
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
}
