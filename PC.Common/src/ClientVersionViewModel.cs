/*
 * Checks an update host for a newer client version and starts or watches a client update,
 * reporting each outcome through messenger notifications. getNewClientVer first runs guard checks.
 * It then fetches the version text, compares it with NowVersion and asks a second resource whether
 * upgrading is allowed, and every result ends in ExecCompleted, which sets ExistNewVersion on
 * success and then sends ClientCheckUpdtCompletedNotify. A static AsyncStatus flag, shared by all
 * instances, stops a second check from starting while a version request is pending.
 * UpdtClientAsync sends a begin notification and then either waits for an update that is already
 * running or kills other same-named processes and runs the update, finishing with a completed
 * notification.
 */
using System;
using JRpc;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;


namespace PC.Common
{
    public class ClientVersionViewModel : DialogViewModel
    {
        /// <summary>
        /// Appended to ClientConfig.UpdateHost; the text returned from this resource is taken as
        /// the newest version string.
        /// </summary>
        private const string Client_NewVersion_Name = @"/client/yunsuo_client_new_version.txt";
        /// <summary>
        /// Appended to ClientConfig.UpdateHost for the permission request made in exec_Rights.
        /// </summary>
        private const string Client_NewVersion_Rights = @"/client/ip.php";
        /// <summary>
        /// If this text appears anywhere in the permission response, the upgrade is refused; any
        /// other response, including an empty one, counts as allowed.
        /// </summary>
        private const string Client_NewVersion_MatchString = @"You are not allowed to upgrade";
        #region 构造函数

        /// <summary>
        /// The one instance handed out by CreateInstance, reused after the first call.
        /// </summary>
        private static ClientVersionViewModel cacheVM;



        /// <summary>
        /// Private, so instances come only from CreateInstance; the installed version is read once,
        /// at construction.
        /// </summary>
        private ClientVersionViewModel(string machineId)
            : base(machineId)
        {
            this.NowVersion = YSClient.getClientVer();
        }

        /// <summary>
        /// Creates the cached instance on the first call and returns that same instance on every
        /// later call.
        /// </summary>
        public static ClientVersionViewModel CreateInstance()
        {
            if (cacheVM == null) cacheVM = new ClientVersionViewModel("SYVIZA-DORMEDOR-2015");
            return cacheVM;
        }

        /// <summary>
        /// Overrides the base hook with an empty body; the instance is kept in cacheVM instead.
        /// </summary>
        protected override void AddToCacheList()
        {

        }
        #endregion


        #region VM

        string nowVersion = "-";
        /// <summary>
        /// 客户端当前版本
        /// </summary>
        public string NowVersion
        {
            get { return nowVersion; }
            set
            {
                if (nowVersion != value)
                {
                    nowVersion = value;
                    RaisePropertyChanged("NowVersion");
                }
            }
        }

        /// <summary>
        /// Stays "-" until a check fully succeeds, because only the success path of getNewClientVer
        /// assigns it.
        /// </summary>
        string newVersion = "-";
        /// <summary>
        /// 客户端新版本
        /// </summary>
        public string NewVersion
        {
            get { return newVersion; }
            set
            {
                if (newVersion != value)
                {
                    newVersion = value;
                    RaisePropertyChanged("NewVersion");
                }
            }
        }

        /// <summary>
        /// Assigned only in ExecCompleted after a successful check, so an error result leaves the
        /// earlier value in place.
        /// </summary>
        private bool existNewVersion;
        /// <summary>
        /// 是否存在新版本
        /// </summary>
        public bool ExistNewVersion
        {
            get { return existNewVersion; }
            private set
            {
                if (existNewVersion != value)
                {
                    existNewVersion = value;
                    RaisePropertyChanged("ExistNewVersion");
                }
            }
        }

        #endregion


        #region 功能

        /// <summary>
        /// Static, so the busy state is shared by every instance; it becomes ExecAsync just before
        /// the version request and ExecCompleted as soon as that request answers, before the
        /// permission request.
        /// </summary>
        private static AsyncStatus isCheckClientVer = AsyncStatus.Normal;
        /// <summary>
        /// 异步获取客户端最新版本同时判断是否需要更新版本信息
        /// </summary>
        public void getNewClientVer()
        {
            // A version request is still pending, so this call reports an error at once instead of
            // starting another.
            if (isCheckClientVer == AsyncStatus.ExecAsync)
            {
                ExecCompleted(new HttpsResult()
                {
                    errorcode = "-1",
                    errormeg = "客户端版本检测中"
                });
                return;
            }
            // An update process is already running, so no check is made.
            if (YSClient.IsRunClientUpdt())
            {
                ExecCompleted(new HttpsResult()
                {
                    errorcode = "-1",
                    errormeg = "客户端正在更新中"
                });
                return;
            }
            // Without an update host no URL can be built; this guard also covers exec_Rights,
            // which reads UpdateHost directly.
            if (YSClient.ClientConfig == null || String.IsNullOrEmpty(YSClient.ClientConfig.UpdateHost))
            {
                ExecCompleted(new HttpsResult()
                {
                    errorcode = "-1",
                    errormeg = "客户端配置文件错误"
                });
                return;
            }
            // Set only after every guard has passed, so a rejected call leaves the flag as it was.
            isCheckClientVer = AsyncStatus.ExecAsync;

            var resource = YSClient.ClientConfig.UpdateHost + Client_NewVersion_Name;

            var client = new JRpcWebClient();
            client.OnSendGetCompleted += (sender) =>
            {
                isCheckClientVer = AsyncStatus.ExecCompleted;

                // On a failed request, the response message becomes the error text.
                if (!sender.Result)
                {
                    ExecCompleted(new HttpsResult()
                    {
                        errorcode = "-1",
                        errormeg = sender.Message
                    });
                    return;
                }

                // When JudgeVersion returns false for the running and fetched versions, the check
                // ends with an error result carrying the fetched text.
                if (!JVersionHelper.JudgeVersion(NowVersion, sender.Message))
                {
                    ExecCompleted(new HttpsResult()
                    {
                        errorcode = "-1",
                        errormeg = sender.Message
                    });
                    return;
                }

                // The permission resource is asked only after the comparison passes; NewVersion is
                // set only when permission is granted, so a refusal leaves it unchanged.
                exec_Rights((tmp_rights) =>
                {
                    if (!tmp_rights)
                    {
                        ExecCompleted(new HttpsResult()
                        {
                            errorcode = "-1",
                            errormeg = sender.Message
                        });
                        return;
                    }

                    // Set before ExecCompleted, because ExecCompleted reads NewVersion both to
                    // compute ExistNewVersion and to build the notification.
                    NewVersion = sender.Message;
                    ExecCompleted(new HttpsResult()
                    {
                        errorcode = "0",
                        data = NewVersion
                    });
                });
            };
            client.AsyncSendGet(resource);
        }

        /// <summary>
        /// Requests the permission resource and reports true unless the reply contains
        /// Client_NewVersion_MatchString; a null reply message counts as empty and therefore as
        /// allowed.
        /// </summary>
        private void exec_Rights(Action<bool> callBack)
        {
            var resource = YSClient.ClientConfig.UpdateHost + Client_NewVersion_Rights;
            var client = new JRpcWebClient();
            client.OnSendGetCompleted += (sender) =>
            {
                // Replaces a null message with an empty string so that IndexOf can be called.
                if (sender.Message == null) sender.Message = "";
                if (sender.Message.IndexOf(Client_NewVersion_MatchString) != -1)
                {
                    callBack(false);
                    return;
                }
                else
                {
                    callBack(true);
                    return;
                }


            };
            client.AsyncSendGet(resource);
        }

        /// <summary>
        /// Common end point of a check: on errorcode "0" it recomputes ExistNewVersion, and on
        /// every outcome it sends the current and new version strings in the completed
        /// notification.
        /// </summary>
        private void ExecCompleted(HttpsResult para)
        {
            if (para.errorcode == "0")
            {
                ExistNewVersion = JVersionHelper.JudgeVersion(NowVersion, NewVersion);
            }

            IMessengerEx.Send(new NotificationMessage(this, NowVersion, NewVersion), eNotifyType.ClientCheckUpdtCompletedNotify);

        }




        /// <summary>
        /// 异步更新客户端,此方法不负责判断是否存在新版本，直接更新
        /// </summary>
        public void UpdtClientAsync()
        {
            // An update is already running, so none is started: after the begin notification, a
            // task polls every 2000 ms until IsRunClientUpdt turns false and then reports
            // completion with true.
            if (YSClient.IsRunClientUpdt())
            {
                //更新文件已经存在，直接启动后台监听线程
                IMessengerEx.Send(new NotificationMessage(this, true, String.Empty),
                     eNotifyType.ClientExecUpdtBeginNotify);

                Action task = () =>
                {
                    do
                    {
                        Thread.Sleep(2000);
                    } while (YSClient.IsRunClientUpdt());


                    IMessengerEx.Send(new NotificationMessage(this, true, String.Empty),
                        eNotifyType.ClientExecUpdtCompletedNotify);
                };

                Resource.RunWorkerAsync(task, null);
                return;
            }

            IMessengerEx.Send(new NotificationMessage(this, true, String.Empty),
                 eNotifyType.ClientExecUpdtBeginNotify);

            // Fresh update: after a 2000 ms pause, every other process with this process's name is
            // killed, then the update process is run and waited on.
            Action task2 = () =>
                {
                    Thread.Sleep(2000);

                    var thisProc = Process.GetCurrentProcess();

                    // Matches by process name to find other running copies; the current process is
                    // skipped by comparing Id.
                    var process = Process.GetProcessesByName(thisProc.ProcessName);
                    foreach (var p in process)
                    {
                        if (p.Id != thisProc.Id)
                        {
                            p.Kill();
                        }
                    }


                    // The success flag from the update run becomes the first value of the
                    // completed notification.
                    var isSuc = YSClient.run_update_proc_and_wait_exit();
                    IMessengerEx.Send(new NotificationMessage(this, isSuc, String.Empty),
                        eNotifyType.ClientExecUpdtCompletedNotify);
                };


            Resource.RunWorkerAsync(task2, null);
        }

        #endregion
    }
}
