/*
 * Tracks a machine's installed and available software versions and asks the server to update
 * itself. NowVersion and NewVersion are filled from RPC replies, or in cloud mode first from the
 * cached machine record. Every assignment to either runs setMachineVersion, which recomputes
 * ExistNewVersion and writes the values back into the shared MachineInfo. AsyncUpdtServer checks
 * that the machine is online, fetches the available version if it is not yet known, then sends a
 * single update request. IsUpdting stays set until an online message for this machine arrives,
 * which clears it and re-checks the versions.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight;

namespace PC.Common
{
    public class ServerVersionViewModel : DialogViewModel
    {
        /// <summary>
        /// Recipient key for the online-message registration; it differs by login mode, stays null
        /// in any mode other than Cloud and Simple, and Dispose passes it when unregistering.
        /// </summary>
        string message_recipient_key;    
    
        private ServerVersionViewModel(string machineId)
            : base(machineId)
        {

            // Cloud mode takes the version from the cached machine record and listens for
            // CloudServerOnLine; Simple mode asks the server over RPC and listens for
            // SignleOnLine. Both route to OnServerOnLine.
            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                //云控需要加入服务上线时接受消息的 key
                message_recipient_key = string.Format("{0}_{1}", GetType().FullName, "SYVIZA-DORMEDOR-2015");
                MachineInfo server = Resource.GetMachineInfo(machineId);
                NowVersion = server.softwareVersion;
                IMessengerEx.Register(machineId, message_recipient_key, eNotifyType.CloudServerOnLine, new Action<GalaSoft.MvvmLight.Messaging.NotificationMessage>(OnServerOnLine));
            }
            else if (Resource.LoginMode == eLoginMode.Simple)
            {
                message_recipient_key = GetType().FullName;
                GetNowVersionAsync();
                IMessengerEx.Register(machineId, message_recipient_key, eNotifyType.SignleOnLine, new Action<GalaSoft.MvvmLight.Messaging.NotificationMessage>(OnServerOnLine));
            }
        }
        public static ServerVersionViewModel CreateInstance(string machineId)
        {
            var vm = DialogViewModel.GetViewModel(machineId, typeof(ServerVersionViewModel)) as ServerVersionViewModel;
            if (vm == null)
            {
                vm = new ServerVersionViewModel(machineId);
            }
            return vm;
        }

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
        bool existNewVersion = false;
        /// <summary>
        /// Set when the update request succeeds and cleared by OnServerOnLine; AsyncUpdtServer2
        /// refuses a second request while it is true.
        /// </summary>
        public bool IsUpdting
        {
            get { return isUpdting; }
            set
            {
                if (isUpdting != value)
                {
                    isUpdting = value;
                    RaisePropertyChanged("IsUpdting");
                }
            }
        }
        bool isUpdting = false;
        public string NowVersion
        {
            get { return nowVersion; }
            // No equality check: every assignment, even of the same value, raises change and
            // re-runs setMachineVersion.
            set
            {
                nowVersion = value;
                RaisePropertyChanged("NowVersion");
                setMachineVersion();
            }
        }
        string nowVersion;
        public string NewVersion
        {
            get { return newVersion; }
            private set
            {
                newVersion = value;
                RaisePropertyChanged("NewVersion");
                setMachineVersion();
            }
        }
        string newVersion;

        /// <summary>
        /// 通过RPC获取当前版本号  
        /// </summary>
        public void GetNowVersionAsync()
        {
            // The string from get_version is applied in get_version_end whatever ec reports; if no
            // string arrived, NowVersion becomes empty and ExistNewVersion false.
            string temp_crY_version = string.Empty;
            JRpc.QueryRpcInterface.QueryRpcInterface iface = new JRpc.QueryRpcInterface.QueryRpcInterface();
            iface.get_version += (str_version, ec, user_param) =>
             {
                 temp_crY_version = str_version;
             };
            iface.get_version_end += (ec, user_param) =>
             {
                 NowVersion = temp_crY_version;
                 JResult temp_result = new JResult();
                 temp_result.Result = ec;
                 temp_result.Message = ec.Desc();
                 //发送获取服务器版本号（为总服务器出来使用）
                 IMessengerEx.Send<GalaSoft.MvvmLight.Messaging.NotificationMessage>(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, temp_result, MachineId),
                              eNotifyType.ServerCheckVersionCompletedNotify);
             };
            iface.call_get_version_async(hids, null);
        }

        public void GetNewVersionByRPCAsync(Action<JResult> callBack)
        {
            string temp_crY_version = string.Empty;
            string temp_crY_new_version = string.Empty;
            JRpc.QueryRpcInterface.QueryRpcInterface iface = new JRpc.QueryRpcInterface.QueryRpcInterface();
            iface.check_update += (cur_version, new_version, ec, user_param) =>
            { 
                temp_crY_version = cur_version;
                temp_crY_new_version = new_version;
            };
            iface.check_update_end += (ec, user_param) =>
            {
                // The current version replaces NowVersion only when the reply carries one, while
                // NewVersion is always replaced, possibly with an empty string.
                if (!string.IsNullOrEmpty(temp_crY_version))
                {
                    NowVersion = temp_crY_version;
                }
                NewVersion = temp_crY_new_version;
                // A successful check naming no new version copies the current one, e.g. current
                // 2.1 with an empty new version leaves both at 2.1 rather than NewVersion empty.
                if (ec && string.IsNullOrEmpty(NewVersion))
                {
                    NewVersion = temp_crY_version;
                }
                JResult temp_result = new JResult();
                temp_result.Result = ec;
                temp_result.Message = ec.Desc();

                //发送获取服务器版本号（为总服务器出来使用） 
                IMessengerEx.Send<GalaSoft.MvvmLight.Messaging.NotificationMessage>(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, temp_result, MachineId),
                             eNotifyType.ServerCheckVersionCompletedNotify);

                // The callback runs after the broadcast, on the end handler's thread;
                // AsyncUpdtServer marshals its continuation with Dispatcher.BeginInvoke.
                if (callBack != null)
                {
                    callBack(temp_result);
                }
            };
            iface.call_check_update_async(hids, null);
        }
        void setMachineVersion()
        {
            // Either version missing means no update is reported; otherwise
            // JVersionHelper.JudgeVersion decides.
            if (string.IsNullOrEmpty(NowVersion) || string.IsNullOrEmpty(NewVersion))
            {
                ExistNewVersion = false;
            }
            else
            {
                ExistNewVersion = JVersionHelper.JudgeVersion(NowVersion, NewVersion);
            }
            MachineInfo machine = Resource.GetMachineInfo(MachineId);
            if (machine == null)
                return;
            // Only non-empty values are copied into the shared machine record, so an empty reply
            // does not erase a known version there.
            if (!string.IsNullOrEmpty(NowVersion))
            {
                if (machine.softwareVersion != NowVersion)
                {
                    machine.softwareVersion = NowVersion;
                }
            }
            if (!string.IsNullOrEmpty(NewVersion))
            {
                if (machine.NewVersion != NewVersion)
                {
                    machine.NewVersion = NewVersion;
                }
            }
        }

        public void AsyncUpdtServer(Action<JResult> callBack)
        {
            // An offline machine fails fast, with the ExistOnLine result handed straight to the
            // callback.
            var code = Resource.ExistOnLine(MachineId);
            var result = code;
            if (!result.Result)
            {
                if (callBack != null)
                {
                    callBack(result);
                }

                return;
            }
            // With no known target version, the check runs first and the update continues on the
            // dispatcher once it finishes, whatever its outcome.
            if (string.IsNullOrEmpty(NewVersion))
            {
                GetNewVersionByRPCAsync((tmp_result2) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                         {
                             AsyncUpdtServer2(callBack);
                         }));
                });
            }
            else
            {
                AsyncUpdtServer2(callBack);
            }
        }
        void AsyncUpdtServer2(Action<JResult> callBack)
        {
            JResult result = new JResult();
            // Checked again here since this also runs after an asynchronous version fetch.
            var code = Resource.ExistOnLine(MachineId);
            result = code;
            if (!result.Result)
            {
                if (callBack != null)
                {
                    callBack(result);
                }
                return;
            }
            // Stops when JudgeVersion does not confirm an update from NowVersion to NewVersion; a
            // callback, if given, receives a failure message.
            if (!JVersionHelper.JudgeVersion(NowVersion, NewVersion))
            {
                if (callBack != null)
                {
                    result.Result = false;
                    result.Message = "不存在最新版本";
                    callBack(result);
                }
                return;
            }

            // Blocks a second request while a previous update is still pending.
            if (IsUpdting)
            {
                if (callBack != null)
                {
                    result.Result = false;
                    result.Message = "服务器升级中";
                    callBack(result);
                }
                return;
            }
            JRpc.QueryRpcInterface.QueryRpcInterface iface = new JRpc.QueryRpcInterface.QueryRpcInterface();
            iface.start_update_end += (ec, user_param) =>
            {
                if (ec)
                {
                    result.Result = true;
                    result.Message = "更新请求发送成功.";
                    // Stays true until OnServerOnLine sees this machine come back.
                    IsUpdting = true;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        IMessengerEx.Send<GalaSoft.MvvmLight.Messaging.NotificationMessage>(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, MachineId, MachineId),
                                                    eNotifyType.ServerSendUpdtCompletedNotify);
                        // In Simple mode a disconnect message follows the completion message, both
                        // queued to the dispatcher.
                        if (Resource.LoginMode == eLoginMode.Simple)
                        {
                            IMessengerEx.Send<GalaSoft.MvvmLight.Messaging.NotificationMessage>(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, MachineId, MachineId),
                                 eNotifyType.SignleDisconnnet);

                        }

                    }));
                }
                else
                {
                    result.Result = false;
                    result.Message = ec.Desc();
                }
                // A given callback receives the result through the dispatcher, for success and
                // failure alike.
                if (callBack == null)
                    return;
                Dispatcher.BeginInvoke(new Action(() =>
                     {
                         callBack(result);
                     }));

            };
            iface.call_start_update_async(hids, NewVersion, null);
        }

        private void OnServerOnLine(GalaSoft.MvvmLight.Messaging.NotificationMessage notify)
        {
            // Online messages carry the machine id as Notification; messages for other machines
            // are ignored.
            if (notify.Notification != this.MachineId)
                return;
            IsUpdting = false;
            GetNewVersionByRPCAsync(null);
        }

        public override void Dispose()
        {
            // Both registrations are removed regardless of which login mode made one.
            IMessengerEx.Unregister(MachineId, message_recipient_key, eNotifyType.SignleOnLine);
            IMessengerEx.Unregister(MachineId, message_recipient_key, eNotifyType.CloudServerOnLine);
            base.Dispose();
        }
    }
}
