/*
 * View model for a per-machine server protection dialog that finds out whether disk-zone
 * protection and the IP blacklist driver are available, and lets the user restart the server.
 * AsyncLoaded fires two RPC queries side by side, each setting a bindable flag in its end handler,
 * and a shared Interlocked counter posts the caller's callback to the UI dispatcher once both have
 * finished. ResetSystem first asks the cloud whether restarting is allowed, while
 * Cloud_ResetSystem skips that check; both end in ResetSystemEx, which checks the machine is
 * online, refuses overlapping restarts, runs the restart RPC on a worker and uploads an operation
 * log. CreateInstance reuses whatever DialogViewModel.GetViewModel returns for the machine ID.
 */
using System;
using System.Windows.Threading;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using JRpc;
using JRpc.AsveSecModelControl;
using JRpc.IpBlackListManager;

namespace PC.Common
{
    /// <summary>
    /// ServerFilterViewModel界面数据封装
    /// </summary>
    public class ServerFilterViewModel: DialogViewModel
    {
        /// <summary>
        /// 是否已经加载过数据
        /// </summary>
        private bool isInit;

        /// <summary>
        /// 服务器是否正在重启
        /// </summary>
        private bool tmp_is_reset;

        /// <summary>
        /// 硬盘防护是否已加载
        /// </summary>
        private bool isInitDrive;
        /// <summary>
        /// 硬盘防护是否已加载
        /// </summary>
        public bool IsInitDrive
        {
            get { return isInitDrive; }
            // Private setter: only the zone query updates this flag, and it notifies only on a
            // change.
            private set
            {
                if ( isInitDrive != value )
                {
                    isInitDrive = value;
                    RaisePropertyChanged( "IsInitDrive" );
                }
            }
        }

        /// <summary>
        /// 服务器驱动是否存在
        /// </summary>
        private bool ipDriveExist;
        /// <summary>
        /// 服务器驱动是否存在
        /// </summary>
        public bool IpDriveExist
        {
            get { return ipDriveExist; }
            private set
            {
                if (ipDriveExist != value)
                {
                    ipDriveExist = value;
                    RaisePropertyChanged( "IpDriveExist" );
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// 单例类，构造函数为私有
        /// </summary>
        /// <param name="machineId"></param>
        private ServerFilterViewModel(string machineId)
            : base(machineId)
        {
        }

        /// <summary>
        /// 用户创建单例
        /// 单例类，该方法必须是线程安全的
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns></returns>
        public static ServerFilterViewModel CreateInstance(string machineId)
        {
            //查询是否已经创建该机器的ViewModel
            ServerFilterViewModel instance = DialogViewModel.GetViewModel(machineId, typeof(ServerFilterViewModel)) as ServerFilterViewModel;
            //如果为空则创建
            if (instance == null)
            {
                // A new instance is returned when none is found; nothing in this method stores it.
                instance = new ServerFilterViewModel(machineId);
            }
            //创建成功后返回
            return instance;
        }

        /// <summary>
        /// 处理异步操作
        /// </summary>
        public void AsyncLoaded(bool reload = false, Action callBack = null)
        {
            // When isInit is true and reload is false, both queries are skipped and the callback
            // runs at once on the caller's thread, not through the dispatcher as on the loading
            // path.
            if ( !reload && isInit )
            {
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }

            // Counter shared by both completion delegates; Interlocked.Increment hands each a
            // distinct value, so if each query completes once, exactly one delegate sees 2
            // whichever finishes first.
            int tmp_count = 0;

            query_all_zones(delegate
            {
                int tmp_done = System.Threading.Interlocked.Increment(ref tmp_count);
                // Example: the zones query ends first, tmp_done is 1 and nothing happens; the
                // blacklist query then ends, tmp_done is 2 and the callback is posted.
                AsyncLoadedCompleted(tmp_done, callBack);
            });

            query_ip_persis_blacklist(delegate
            {
                int tmp_done = System.Threading.Interlocked.Increment(ref tmp_count);
                AsyncLoadedCompleted(tmp_done, callBack);
            });
        }

        /// <summary>
        /// 处理异步操作
        /// </summary>
        private void AsyncLoadedCompleted(int tmp_count, Action callBack = null)
        {
            // Only the second completion, with count 2, goes on; without a callback there is
            // nothing to do.
            if ( tmp_count < 2 || callBack == null )
            {
                return;
            }

            // BeginInvoke queues the callback on the UI thread without waiting, so the RPC end
            // handler returns at once and the callback can touch UI objects.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    callBack();
                })
            );
        }

        /// <summary>
        /// 查询所有受控区域的状态
        /// </summary>
        private void query_all_zones(Action callBack)
        {
            AsveSecModelControl ctrl = new AsveSecModelControl();
            //查询所有受控区域的状态。
            ctrl.query_all_zones += delegate(ZoneInfo[] zones, ECR ec, object user_param)
            {
                // A null or empty zone array means drive protection is not loaded; any returned
                // zone sets IsInitDrive true.
                if (zones == null || zones.Length <= 0)
                {
                    IsInitDrive = false;
                    return;
                }

                IsInitDrive = true;
            };

            ctrl.query_all_zones_end += delegate(ECR ec, object user_param)
            {
                // ECR converts to bool for success; on failure the flag is cleared and the error
                // logged, with the machine's name when Resource knows the machine.
                if ((bool)ec == false)
                {
                    IsInitDrive = false;

                    MachineInfo machineInfo = Resource.GetMachineInfo(MachineId);
                    if (machineInfo == null)
                    {
                        ClientLog.ConsoleLog("服务器驱动异常：" + ec.Desc());
                    }
                    else
                    {
                        ClientLog.ConsoleLog(String.Format("服务器[{0}]驱动异常：{1}", machineInfo.name, ec.Desc()));
                    }
                }
                
                // Called whatever the outcome, so AsyncLoaded's counter still advances after a
                // failed query.
                callBack();
            };

            // Handlers are attached before the call so no result arrives unobserved.
            ctrl.call_query_all_zones_async( hids );
        }

        /// <summary>
        /// 查询IP黑名单防护情况
        /// </summary>
        /// <param name="callBack"></param>
        private void query_ip_persis_blacklist(Action callBack)
        {
            IpBlackListManager ctrl = new IpBlackListManager();
            ctrl.query_ip_persis_blacklist_end += delegate(ECR ecr, object user_param)
            {
                //驱动不存在时不显示按钮
                if (ecr.Equals(ec.T_M_SERVER_AGENT.M_IP_BLACKLIST_MANAGER.I_IP_BLACKLIST_MANAGER.e.E_FAIL_IP_BLACKLIST_DRI_NOT_EXISTS))
                {
                    IpDriveExist = false;
                }
                else
                {
                    IpDriveExist = true;
                }

                callBack();
            };

            ctrl.call_query_ip_persis_blacklist_async(hids);
        }
        /// <summary>
        /// 用户可自由调用该接口重启服务器应用
        /// </summary>
        public void ResetSystem(Action<JResult> callBack = null)
        {
            CloudAPIHelper.ExistResetServerRightsAsync(delegate(HttpsResult tmp_httpResult)
            {
                // Any code other than "0" is a refusal: the cloud's errormeg goes back as the
                // message and no restart is attempted.
                if(tmp_httpResult.errorcode != "0"/*不允许重启服务器*/)
                {
                    if(callBack != null)
                    {
                        callBack(new JResult { Result = false, Message = tmp_httpResult.errormeg });
                    }

                    return;
                }
                else
                {
                    ResetSystemEx(callBack);
                }
            });
        }

        /// <summary>
        /// 用户可自由调用该接口重启服务器应用
        /// </summary>
        public void Cloud_ResetSystem(Action<JResult> callBack = null)
        {
            // Skips the cloud permission check that ResetSystem makes.
            ResetSystemEx(callBack);
        }

        /// <summary>
        /// 用户可自由调用该接口重启服务器应用
        /// </summary>
        private void ResetSystemEx(Action<JResult> callBack = null)
        {
            // The JResult from ExistOnLine is reused as the reply for every outcome, so its
            // Message is overwritten on the busy and finished paths.
            JResult exist = Resource.ExistOnLine(MachineId);
            if (!exist.Result)
            {
                if (callBack != null)
                {
                    callBack(exist);
                }
                return;
            }

            // While a restart is outstanding, a second request returns at once with Result still
            // true from the online check and a busy message.
            if (tmp_is_reset == true)
            {
                exist.Message = "服务器正在重启中.";
                if (callBack != null)
                {
                    callBack(exist);
                }
                return;
            }

            // Set before the worker starts and cleared only inside the restart_computer_end
            // handler.
            tmp_is_reset = true;

            Resource.RunWorkerAsync(() =>
            {
                JRpc.ServerBaseInfo.ServerBaseInfo ctrl = new JRpc.ServerBaseInfo.ServerBaseInfo();
                ctrl.restart_computer_end += delegate(ECR ec, object user_param)
                {
                    tmp_is_reset = false;

                    // Result and Message now reflect the RPC outcome, replacing the online-check
                    // values.
                    exist.Result = (bool)ec;
                    exist.Message = ec.Desc();

                    if (callBack != null)
                    {
                        callBack(exist);
                    }

                    // The attempt and its outcome are uploaded to the cloud log after the caller's
                    // callback has run.
                    ClientLog.UploadLogToCloudCenter(MachineId,
                                                "ServerBaseInfo.call_restart_computer",
                                                "重启服务器",
                                                OperationLogType.Restart,
                                                exist.Result, exist.Message);
                };
                ctrl.call_restart_computer(hids, true, false);
            },
            null);
        }

        public override void Dispose()
        {
            base.Dispose();

            // After base disposal, the machine record's InitStatus is reset to false when Resource
            // still knows the machine.
            var machine = Resource.GetMachineInfo(MachineId);
            if (machine != null)
            {
                machine.InitStatus = false;
            }
        }
    }
}
