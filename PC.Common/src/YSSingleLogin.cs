/*
 * Runs one standalone login connection. Connect fills a reused MachineInfo from the host ids and
 * credentials and starts the login through Resource.RunWorkerAsync. It first initialises the login
 * framework if Resource reports it is not yet loaded. On success the machine id is queried, stored
 * in LoginMachine.newMachineId, and OnConnectSuccess is raised with LoginMachine when the query
 * ends. On failure the reason code is wrapped in an ECR and OnConnectFail is raised. Release
 * unsubscribes from the LoginBase events and drops the object.
 */
using JRpc.LoginBase;
using JRpc.ServerBaseInfo;
using PC.Common;

namespace PC.Common
{
    /// <summary>
    /// 单独登录连接管理类
    /// </summary>
    public class YSSingleLogin
    {
        /// <summary>
        /// 连接失败通知
        /// </summary>
        public event EventHandlerEx2 OnConnectFail;
        /// <summary>
        /// 连接成功通知
        /// </summary>
        public event EventHandlerEx2 OnConnectSuccess;
        /// <summary>
        /// 登录连接对象
        /// </summary>
        private LoginBase login = null;
        /// <summary>
        /// 登录机器信息
        /// </summary>
        private MachineInfo LoginMachine = null;

        /// <summary>
        /// 独立实例登陆构造函数
        /// </summary>
        public YSSingleLogin()
        {
            // The LoginBase is created once per instance and its events are wired here, so every
            // later Connect reuses the same connection object.
            login = new LoginBase();
            login.event_login_fails += new login_fails(login_event_login_fails);
            login.event_login_success += new login_success(login_event_login_success);
        }

        private void login_event_login_success()
        {
            // A new ServerBaseInfo is made on each success and queried with
            // LoginMachine.singlehids, so Connect must already have set LoginMachine.
            // OnConnectSuccess carries newMachineId only if get_machine_id fired before
            // get_machine_id_end.
            ServerBaseInfo server_base_info_impl = new ServerBaseInfo();
            //获取机器ID成功通知
            server_base_info_impl.get_machine_id += delegate(string machine_id, ECR ec, object user_param)
            {
                this.LoginMachine.newMachineId = machine_id;
            };
            //获取机器id完成
            server_base_info_impl.get_machine_id_end += delegate(ECR ec, object user_param)
            {
                if (OnConnectSuccess != null)
                {
                    // The end handler ignores ec, so the success event passes LoginMachine even
                    // when no machine id was received.
                    OnConnectSuccess(this, this.LoginMachine);
                }
            };
            //获取完整机器ID
            server_base_info_impl.call_get_machine_id_async(LoginMachine.singlehids, null);
        }
        /// <summary>
        /// 远程协助登陆失败
        /// </summary>
        /// <param name="reason"></param>
        private void login_event_login_fails(uint reason)
        {
            // The raw uint reason is wrapped in ECR before it is passed on.
            ECR ecr = new ECR(reason);
            if (OnConnectFail != null)
            {
                OnConnectFail(this, ecr);
            }
        }
        /// <summary>
        /// 异步连接
        /// </summary>
        /// <param name="hids"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="passwordAgain"></param>
        public void Connect(string[] hids, string userName, string password, string passwordAgain)
        {
            // LoginMachine is created on the first call and reused afterwards, so fields not
            // assigned below keep their earlier values.
            LoginMachine = LoginMachine == null ? new MachineInfo() : LoginMachine;

            //空值转为空字符串
            password = string.IsNullOrEmpty(password) ? "" : password;
            // Null and empty passwords both become an empty string.
            passwordAgain = string.IsNullOrEmpty(passwordAgain) ? "" : passwordAgain;

            // ip, mIp and name all take the address derived from hids, Port comes from the same
            // array, and onlineStatus is reset to 0.
            LoginMachine.ip = Resource.ConvertToIP(hids);
            LoginMachine.mIp = LoginMachine.ip;
            LoginMachine.Port = Resource.ConvertToPort(hids);
            LoginMachine.name = LoginMachine.ip;
            LoginMachine.onlineStatus = 0;
            LoginMachine.userName = userName;
            LoginMachine.password = password;
            LoginMachine.passwordAgain = passwordAgain;
            System.Action do_work = () =>
            {
                //做动态加载库
                if (!Resource.IsLoginFrameLoaded)
                {
                    // Resource.IsLoginFrameLoaded is shared, so init_frame is called on each
                    // Connect until one call returns true.
                    JRpc.LoginCloudBase.LoginCloudBase login_cloud = new JRpc.LoginCloudBase.LoginCloudBase();
                    Resource.IsLoginFrameLoaded = login_cloud.init_frame();
                }
                //进行连接
                login.start_login(LoginMachine.singlehids[0], LoginMachine.userName, string.Format("utf8:{0}", LoginMachine.password), LoginMachine.passwordAgain);
            };
            // The work, including start_login with the first entry of singlehids and the password
            // prefixed with utf8:, is handed to Resource.RunWorkerAsync instead of running inline.
            Resource.RunWorkerAsync(do_work, null);
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Release()
        {
            // Unsubscribing before clearing login means this instance no longer handles login
            // results; a second call finds login null and does nothing.
            if (login != null)
            {
                login.event_login_fails -= login_event_login_fails;
                login.event_login_success -= login_event_login_success;
                login = null;
            }

        }
    }
}
