/*
 * Drives the login to one terminal and keeps its MachineInfo in a static list shared by every
 * instance. Connect fills LoginMachine, optionally claims a per-ip mutex, and starts
 * LoginBase.start_login on a background worker. The login success and failure callbacks then run
 * the rest. The first success fetches the machine id and OS type with two async RPCs, stores the
 * entry in the shared list and raises OnConnectSuccess. Later failures retry up to ten times
 * before broadcasting a disconnect. Access to the shared list in exec_Loaded, getServerByKey and
 * getAllServers goes through one static lock, and Release undoes the mutex, list entry and cache
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using JRpc.LoginBase;
using System.Threading;
using JRpc.ServerBaseInfo;

namespace PC.Common
{
    /// <summary>
    /// -1 未知; 登录单台终端
    /// </summary>
    public class MainSingleViewModel : DialogViewModel
    {
        /// <summary>
        /// -1 未知; 最大重连次数限制
        /// </summary>
        private const int MaxConnectCount = 10;

        /// <summary>
        /// -1 未知; 重连间隔(毫秒)
        /// </summary>
        private const int ResetConnectTime = 10000;

        /// <summary>
        /// -1 未知; 单机登陆失败时间
        /// </summary>
        public event EventHandlerEx2 OnConnectFail;

        /// <summary>
        /// -1 未知; 登陆成功时间
        /// </summary>
        public event EventHandlerEx2 OnConnectSuccess;

        /// <summary>
        /// -1 未知; 登陆对象
        /// </summary>
        private LoginBase login;

        /// <summary>
        /// -1 未知; 是否已释放
        /// </summary>
        private bool isRelease;

        /// <summary>
        /// -1 未知; 单机登陆信息集合，用于单机登陆，可以不依赖终端VM模式
        /// </summary>
        private static List<MachineInfo> SingleItems { get; set; }

        /// <summary>
        /// -1 未知; 登入前目标机器
        /// </summary>
        public MachineInfo LoginMachine { get; private set; }

        /// <summary>
        /// -1 未知; 实际登陆次数
        /// </summary>
        public int ConnectCount { get; private set; }      

        /// <summary>
        /// -1 未知; 私有对象锁
        /// </summary>
        private static object SingleLoginLock = new object();

        /// <summary>
        /// -1 未知; 是否是第一次登陆
        /// </summary>
        private bool isFirstLogin = true;


        /// <summary>
        /// -1 未知; 构造函数
        /// </summary>
        /// <param name="machineId">终端ID</param>
        private MainSingleViewModel(string machineId)
            : base(machineId)
        {
            // SingleItems is static, so the first instance creates it and all later instances
            // share the same list.
            if (MainSingleViewModel.SingleItems == null)
            {
                MainSingleViewModel.SingleItems = new List<MachineInfo>();
            }

            // Registered under the constructor's machineId so this instance receives
            // password-again changes. Release unregisters with the current MachineId.
            IMessengerEx.Register(machineId, this, eNotifyType.PasswordAgainChangedNotify, OnPasswordAgainChanged);

            // Each instance owns its own LoginBase. Its fail and success callbacks drive the rest
            // of the login flow, while the disconnect handler does nothing.
            this.login = new LoginBase();
            this.login.event_login_fails += login_event_login_fails;
            this.login.event_login_success += login_event_login_success;
            this.login.event_login_disconnect += login_event_login_disconnect;
        }


        /// <summary>
        ///  -1 未知; 登陆断线触发
        /// </summary>
        /// <param name="reason">断线原因</param>
        void login_event_login_disconnect(uint reason)
        {

        }


        #region " 重连的ViewModel去重、初始化 "

        /// <summary>
        /// -1 未知;  唯一标识初始化VM
        /// </summary>    
        /// <param name="param">终端ID</param>
        /// <returns>单机登陆VM</returns>
        public static MainSingleViewModel CreateInstance(string param)
        {
            // Creates the shared view-model cache on first use so the lookup below cannot hit a
            // null list.
            if (DialogViewModel.cacheListVM == null)
            {
                DialogViewModel.cacheListVM = new List<ViewModelVO>();
            }
            // Reuses an existing view model registered under the same machine id, so repeated
            // requests for one terminal share a login object.
            ViewModelVO tmp_vm = DialogViewModel.cacheListVM.FirstOrDefault(A => A.MachineId == param);
            if (tmp_vm != null)
            {
                return tmp_vm.ViewModel as MainSingleViewModel;
            }
            else
            {
                // When nothing is cached, a new instance is built. This method does not add it to
                // cacheListVM.
                MainSingleViewModel tmp_new_vm = new MainSingleViewModel(param);
                return tmp_new_vm;
            }
        }

        #endregion


        #region " 关于AUTH后续调用 "

        /// <summary>
        /// -1 未知; 首次登陆成功，之后终端回调调用
        /// </summary>
        private void login_event_login_success()
        {
            // Marks the terminal online and resets the retry counter, so a later drop gets a fresh
            // budget of retries.
            this.setServerState(true);
            this.ConnectCount = 0;

            // Only the first success after Connect runs the initialization. Connect sets
            // isFirstLogin back to true each time.
            if (this.isFirstLogin)
            {
                this.isFirstLogin = false;
                this.first_login_success();
            }
            else
            {
                // Later successes are reconnects, so others are only told the terminal is back
                // online under its newMachineId.
                IMessengerEx.Send(new NotificationMessage(this, this.LoginMachine, this.LoginMachine.newMachineId), eNotifyType.SignleOnLine);
            }
        }

        /// <summary>
        /// -1 未知; 第一次登入获取基本参数
        /// </summary>
        private void first_login_success() //初始化
        {
            // Two RPCs are started. Each one's end callback calls tmp_get_all, so the count goes
            // 2→1→0, and exec_Loaded runs once, after both have finished.
            int tmp_rpc_count = 2;

            // -1 未知; 获取所有RPC调用返回
            Action tmp_get_all = () =>
            {
                tmp_rpc_count--;
                if (tmp_rpc_count <= 0)
                {
                    this.exec_Loaded();
                }
            };

            ServerBaseInfo tmp_rpcobj_get_machine_id = new ServerBaseInfo();
            tmp_rpcobj_get_machine_id.get_machine_id += ((string machine_id, ECR ec, object user_param) =>
            {
                // The machine id returned by the terminal replaces the one this instance was
                // created with. The cache entry is rewritten too, so later lookups and Release
                // find it under the new id.
                ViewModelVO tmp_vm = DialogViewModel.cacheListVM.FirstOrDefault(A => A.MachineId == this.MachineId && A.ViewName == this.GetType().FullName);
                if (tmp_vm != null)
                {
                    tmp_vm.MachineId = machine_id;
                }

                this.MachineId = machine_id;
                // newMachineId becomes the key for the shared SingleItems list and for later
                // notifications.
                this.LoginMachine.newMachineId = machine_id; //修改machine_id

            });
            tmp_rpcobj_get_machine_id.get_machine_id_end += ((ECR ec, object user_param) => tmp_get_all());
            // Uses singlehids, the direct "tcp:ip:port" address, regardless of the login mode.
            tmp_rpcobj_get_machine_id.call_get_machine_id_async(this.LoginMachine.singlehids, null);

            ServerBaseInfo tmp_rpcobj_get_os_type = new ServerBaseInfo();
            tmp_rpcobj_get_os_type.get_os_type += ((uint os_type, ECR ec, object user_param) =>
            {
                // The raw uint is converted to int and cast to OSType, so a value outside the enum
                // is still stored as is.
                this.LoginMachine.ServerOS = (OSType)Convert.ToInt32(os_type);
            });
            tmp_rpcobj_get_os_type.get_os_type_end += ((ECR ec, object user_param) => tmp_get_all());
            tmp_rpcobj_get_os_type.call_get_os_type_async(this.LoginMachine.singlehids, null);
        }


        /// <summary>
        /// -1 未知; 首次登陆后续的获取
        /// </summary>
        private void exec_Loaded()
        {
            // In cloud mode success is reported straight away. The terminal is not added to
            // SingleItems, and its status is not loaded.
            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                if (this.OnConnectSuccess != null)
                {
                    this.OnConnectSuccess(this, this.LoginMachine);
                }

                return;
            }

            bool tn = false;
            object x = default(object);
            try
            {
                // Under the shared lock, any older entry with the same newMachineId is removed
                // before adding, so the list keeps one entry per machine.
                Monitor.Enter(x = MainSingleViewModel.SingleLoginLock, ref tn);
                MainSingleViewModel.SingleItems.RemoveAll(A => A.newMachineId == this.LoginMachine.newMachineId);
                MainSingleViewModel.SingleItems.Add(this.LoginMachine);
            }
            finally { if (tn) { Monitor.Exit(x); } }

            // OnConnectSuccess is raised only from LoadStatus's callback, after the status load.
            Resource.LoadStatus(this.LoginMachine, (tmp_result) =>
            {
                if (this.OnConnectSuccess != null)
                {
                    this.OnConnectSuccess(this, this.LoginMachine);
                }
            });

        }

        #endregion


        #region " 关于SERVER_AUTH的调用 "

        /// <summary>
        /// 登陆处理 
        /// </summary>
        /// <param name="reason">失败原因</param>
        private void login_event_login_fails(uint reason)
        {
            // The terminal is marked offline before deciding what to do about the failure.
            this.setServerState(false);

            // After Release, failures no longer trigger retries. They only broadcast a disconnect.
            if (this.isRelease)
            {
                IMessengerEx.Send(new NotificationMessage(this, this.LoginMachine, this.LoginMachine.newMachineId), eNotifyType.SignleDisconnnet);
                return;
            }

            ECR tmp_ec = new ECR(reason);
            if (isFirstLogin) //第一次登陆失败
            {
                this.first_login_fail(tmp_ec);
            }
            else //重连登陆失败
            {
                // Gives up once ConnectCount reaches 10. That allows ten retries after the first
                // drop: the counter goes 0,1,…,9 as each retry starts.
                if (this.ConnectCount >= MaxConnectCount)
                {
                    IMessengerEx.Send(new NotificationMessage(this, this.LoginMachine, this.LoginMachine.newMachineId), eNotifyType.SignleDisconnnet);
                    return;
                }

                // The first retry (ConnectCount 0) is immediate. Each later one blocks this
                // callback's thread for 10 seconds first.
                if (this.ConnectCount >= 1)
                {
                    Thread.Sleep(ResetConnectTime);
                }
                // Restarts the login with the stored credentials, using the same address and
                // "utf8:" password prefix as Connect.
                this.login.start_login(this.LoginMachine.singlehids[0], this.LoginMachine.userName, string.Format("utf8:{0}", this.LoginMachine.password), this.LoginMachine.passwordAgain);
                this.ConnectCount++;
                IMessengerEx.Send(new NotificationMessage(this, this.LoginMachine, this.LoginMachine.newMachineId), eNotifyType.SignleOffLine);
            }
        }

        /// <summary>
        /// 第一次登陆出错处理
        /// </summary>
        /// <param name="ecr">错误码</param>
        /// <param name="error">错误信息</param>
        private void first_login_fail(ECR ecr, string error="")
        {
            // Frees the per-ip mutex claimed in Connect so a later attempt for this address is not
            // refused.
            JMutex.ReleaseMutex(this.LoginMachine.ip); //已经被占用，开启失败
            if (this.OnConnectFail != null)
            {
                // Subscribers get the error string when one was given, otherwise the ECR. The
                // message bus is used only when nobody subscribed.
                this.OnConnectFail(this, string.IsNullOrEmpty(error) ? (object)ecr : error);
            }
            else
            {
                IMessengerEx.Send(new NotificationMessage(this.LoginMachine, ecr, error), eNotifyType.SignleLoginFail);
            }
        }

        #endregion


        #region " 登陆检测 "

        /// <summary>
        /// -1 未知; 连接，异步模式
        /// </summary>
        /// <param name="hids">连接地址</param>
        /// <param name="userName">用户名</param>
        /// <param name="password">密码</param>
        /// <param name="passwordAgain">确认密码</param>
        public void Connect(string[] hids, string userName, string password, string passwordAgain)
        {
            // Clears the released flag so failures after this call lead to retries again.
            this.isRelease = false;

            // LoginMachine is created once and then reused, so a second Connect overwrites the
            // same object other code may already hold.
            if (this.LoginMachine == null)
            {
                this.LoginMachine = new MachineInfo();
            }
            // Null passwords become "" before storing, so the "utf8:" prefix is never followed by
            // the word null.
            password = string.IsNullOrEmpty(password) ? "" : password;
            passwordAgain = string.IsNullOrEmpty(passwordAgain) ? "" : passwordAgain;
            this.LoginMachine.ip = Resource.ConvertToIP(hids);
            this.LoginMachine.mIp = this.LoginMachine.ip;
            this.LoginMachine.Port = Resource.ConvertToPort(hids);
            // The name holds the IP only until a real name is assigned elsewhere.
            this.LoginMachine.name = this.LoginMachine.ip; //此时暂时将IP赋值为name
            this.LoginMachine.onlineStatus = (int)eOnLineStatus.Offline;
            this.LoginMachine.userName = userName;
            this.LoginMachine.password = password;
            this.LoginMachine.passwordAgain = passwordAgain;

            // In this mode an existing mutex for the ip means that address is already logged in:
            // the failure is reported and no login starts. Otherwise the mutex is claimed here and
            // released by first_login_fail or Release.
            if (Resource.LoginMode == eLoginMode.OfflinePasswordAgain)
            {
                if (JMutex.ExistMutex(this.LoginMachine.ip))
                {
                    this.first_login_fail(null, "该IP地址(或域名)的客户端已登录.");
                    return;
                }
                else
                {
                    JMutex.CreateMutex(this.LoginMachine.ip); //成功加入
                }
            }
            // Ensures the next success runs the first-login initialization even on an instance
            // that has connected before.
            this.isFirstLogin = true;

            // Runs on Resource's background worker. The login framework is initialized once,
            // guarded by Resource.IsLoginFrameLoaded, before the first start_login. With ip "host"
            // and port 5555 the address passed is "tcp:host:5555".
            Action tmp_action = () =>
            {
                if (!Resource.IsLoginFrameLoaded)
                {
                    JRpc.LoginCloudBase.LoginCloudBase tmp_login = new JRpc.LoginCloudBase.LoginCloudBase();
                    Resource.IsLoginFrameLoaded = tmp_login.init_frame(); //先初始化登陆框架
                }
                this.login.start_login(this.LoginMachine.singlehids[0], this.LoginMachine.userName, string.Format("utf8:{0}", this.LoginMachine.password), this.LoginMachine.passwordAgain);           
            };

            Resource.RunWorkerAsync(tmp_action, null);
        }

        #endregion


        #region " 内存单机初始化Single "

        /// <summary>
        /// -1 未知; 设置此台服务器的在线状态
        /// </summary>
        /// <param name="isOnLine">是否在线</param>
        private void setServerState(bool isOnLine)
        {
            // Writes to LoginMachine and also to the shared-list entry with the same newMachineId.
            // The two can be the same object once exec_Loaded has added LoginMachine.
            this.LoginMachine.onlineStatus = isOnLine ? (int)eOnLineStatus.Online : (int)eOnLineStatus.Offline;

            MachineInfo tmp_server = MainSingleViewModel.getServerByKey(this.LoginMachine.newMachineId);
            if (tmp_server != null)
            {
                tmp_server.onlineStatus = this.LoginMachine.onlineStatus;
            }
        }

        /// <summary>
        /// -2 未知; 修订单台连接密码(确认密码)
        /// </summary>
        /// <param name="notify">通知消息</param>
        private void OnPasswordAgainChanged(NotificationMessage notify)
        {
            // The message's Target carries the machine id and its Notification the new
            // password-again value.
            string tmp_machine_id = notify.Target.ToString();
            string tmp_change_password = notify.Notification;

            // The value is persisted through SingleUserHelper, then applied to the shared entry
            // and to this instance's machine if the ids match.
            SingleUserHelper.SetPasswordAgain(tmp_machine_id, tmp_change_password);
            MachineInfo tmp_server = MainSingleViewModel.getServerByKey(tmp_machine_id);
            if (tmp_server != null)
            {
                tmp_server.passwordAgain = tmp_change_password;
            }

            if (this.LoginMachine.newMachineId == tmp_machine_id)
            {
                this.LoginMachine.passwordAgain = tmp_change_password;
            }
        }

        #endregion


        #region " 释放资源 "

        /// <summary>
        /// -1 未知; 释放(除非关闭程序，正常情形不会释放)
        /// </summary>
        public override void Dispose()
        {
            // Release runs first so the instance is marked released and leaves the shared lists
            // before the handlers are detached.
            this.Release();
            if (this.login != null)
            {
                // Detaches the fail and success handlers so this LoginBase no longer calls back
                // into a disposed view model.
                this.login.event_login_fails -= login_event_login_fails;
                this.login.event_login_success -= login_event_login_success;
            }
            base.Dispose();
        }

        /// <summary>
        /// -2 未知; 释放掉占用的信息，可重登陆
        /// </summary>
        public void Release()
        {
            // Set before anything else so any failure callback that arrives afterward only
            // broadcasts a disconnect instead of retrying.
            this.isRelease = true;
            if (this.LoginMachine != null)
            {
                JMutex.ReleaseMutex(this.LoginMachine.ip);
            }

            // Both the shared list and the view-model cache are cleaned by the current MachineId.
            // That is the terminal's own id once the first login has replaced it.
            if (!string.IsNullOrEmpty(this.MachineId))
            {
                MainSingleViewModel.SingleItems.RemoveAll(A => { return A.newMachineId == this.MachineId; });

                DialogViewModel.cacheListVM.RemoveAll(A => A.MachineId == this.MachineId && A.ViewName == this.GetType().FullName);
            }

            IMessengerEx.Unregister(this.MachineId, this, eNotifyType.PasswordAgainChangedNotify);
        }

        /// <summary>
        /// -1 未知; 关闭软件 mainwindow Closing
        /// </summary>
        public static void ReleaseAll()
        {
            // ToList takes a copy because Release removes entries from cacheListVM, which would
            // break a live enumeration.
            List<ViewModelVO> tmp_vms = DialogViewModel.cacheListVM.Where(A => A.ViewName == typeof(MainSingleViewModel).FullName).ToList();
            if (tmp_vms == null || tmp_vms.Count == 0)
            {
                return;
            }

            tmp_vms.ForEach(A =>
            {
                if (A.ViewModel != null && A.ViewModel is MainSingleViewModel)
                {
                    (A.ViewModel as MainSingleViewModel).Release();
                }
            });
        }

        #endregion


        #region " 获取台信息 getServerByKey "

        /// <summary>
        /// -1 未知; 获取单台登陆服务器信息
        /// </summary>
        /// <param name="machineId">哈希后的MachineId</param>
        /// <returns>服务器信息</returns>
        public static MachineInfo getServerByKey(string machineId)
        {
            // Reads the shared list under the same lock used by exec_Loaded. Returns null when the
            // list is missing or empty, or when no entry has that newMachineId.
            object x = default(object);
            bool tn = false;
            try
            {
                Monitor.Enter(x = MainSingleViewModel.SingleLoginLock, ref tn);

                return MainSingleViewModel.SingleItems == null || MainSingleViewModel.SingleItems.Count == 0 ? null : MainSingleViewModel.SingleItems.FirstOrDefault(A => A.newMachineId == machineId);
            }
            finally { if (tn) { Monitor.Exit(x); } }
        }

        /// <summary>
        /// -1 未知; 获取集群终端信息
        /// </summary>
        /// <returns>单机登陆信息集合</returns>
        public static List<MachineInfo> getAllServers()
        {
            // Creates the list if needed and returns the shared list itself, not a copy. Callers
            // read and change it after the lock is released.
            bool tn = false;
            object x = default(object);
            try
            {
                Monitor.Enter(x = MainSingleViewModel.SingleLoginLock, ref tn);

                if (MainSingleViewModel.SingleItems == null)
                {
                    MainSingleViewModel.SingleItems = new List<MachineInfo>();
                }
                return SingleItems;
            }
            finally { if (tn) { Monitor.Exit(x); } }
        }

        #endregion

    }
}
