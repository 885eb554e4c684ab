/*
 * Wraps a LoginCloudBase session in one shared instance and turns its callbacks into events raised
 * on the WPF dispatcher thread. Connect stores the credentials and starts the first login on a
 * background worker. The constructor's handlers then use isFirstLogin to choose between
 * first-login events and reconnect events. After a failed reconnect the handler waits
 * ResetConnectTime and tries again, counting attempts in connectCount until MaxConnectCount is
 * reached, while a disconnect retries at once. Each successful login copies the server's user data
 * into Resource.LoginCloudUser before announcing it.
 */
using System;
using JRpc.LoginCloudBase;
using System.Windows;

namespace PC.Common
{
    public class YSCloudLogin
    {
        /// <summary>
        /// 最大重新连接次数
        /// </summary>
        public const int MaxConnectCount = 10;
        /// <summary>
        /// 重新连接云时间间隔
        /// </summary>
        private const int ResetConnectTime = 10000;

        private static YSCloudLogin CacheInstance;
        private LoginCloudBase cloud_login = null;
        /// <summary>
        /// Credentials from the latest Connect, reused by every automatic retry; they must be set
        /// before any reconnect path runs.
        /// </summary>
        private CloudUser cacheUser { get; set; }
        /// <summary>
        /// 是否第一次登录
        /// </summary>
        private bool isFirstLogin;
        /// <summary>
        /// 重新连接次数
        /// </summary>
        private int connectCount = 0;

        /// <summary>
        /// The second argument differs by event: an error string for the fail and disconnect
        /// events, Resource.LoginCloudUser for both success events, the retry count for
        /// OnLoginResetFail, and a session id for the server events.
        /// </summary>
        public event EventHandlerEx2 OnLoginSuccess;
        public event EventHandlerEx2 OnLoginFail;
        public event EventHandlerEx2 OnLoginResetSuccess;
        public event EventHandlerEx2 OnLoginResetFail;
        public event EventHandlerEx2 OnLoginDisconnect;
        public event EventHandlerEx2 OnServerOnLine;

        public event EventHandlerEx2 OnServerOffLine;

        /// <summary>
        /// The first call builds the instance and wires its callbacks. Later calls return the same
        /// object, so handlers added by different callers all collect on it.
        /// </summary>
        public static YSCloudLogin CreateInstance()
        {
            if (CacheInstance == null)
            {
                CacheInstance = new YSCloudLogin();
            }
            return CacheInstance;
        }

        private YSCloudLogin()
        {
            cloud_login = new LoginCloudBase();
            cloud_login.event_login_cloud_success += new login_cloud_success((string login_result, string login_port) =>
            {
                // The reply must carry errorcode "0" and non-null data; otherwise OnLoginFail
                // fires and isFirstLogin is left as it was.
                HttpsResult result = JsonHelper.FromJsonString<HttpsResult>(login_result);
                if (result.errorcode != "0" || result.data == null)
                {
                    string tmp_error_msg = "云中心数据异常.";
                    // BeginInvoke queues the handler on the UI thread and returns at once, so
                    // subscribers may touch WPF objects.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnLoginFail != null)
                        {
                            OnLoginFail(this,tmp_error_msg);
                        }
                    }));
                    return;
                }

                CloudUser tmpCloudUser = JsonHelper.FromJsonString<CloudUser>(result.data.ToString());
                if (tmpCloudUser == null)
                {
                    string tmp_error_msg = "云中心数据异常.";
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnLoginFail != null)
                        {
                            OnLoginFail(this,tmp_error_msg);
                        }
                    }));
                    return;
                }

                // The address becomes a tcp: string, with the port appended when one is given: ip
                // host and port 8000 give "tcp:host:8000".
                if (string.IsNullOrEmpty(login_port))
                {
                    tmpCloudUser.ip = string.Format("tcp:{0}", tmpCloudUser.ip);
                }
                else
                {
                    tmpCloudUser.ip = string.Format("tcp:{0}:{1}", tmpCloudUser.ip, login_port);
                }

                if (string.IsNullOrEmpty(tmpCloudUser.lastLoginIp))
                {
                    tmpCloudUser.lastLoginIp = "未知";
                }
                if (string.IsNullOrEmpty(tmpCloudUser.lastLoginTime))
                {
                    tmpCloudUser.lastLoginTime = "未知";
                }
                else
                {
                    // MaxConnectCount (10) also serves as the digit width here. The text is
                    // right-padded with zeros or cut to ten characters, so "16000" becomes
                    // "1600000000" and a thirteen-digit value keeps its first ten digits. Text
                    // that is not all digits makes Convert.ToInt64 throw.
                    if (tmpCloudUser.lastLoginTime.Length < MaxConnectCount)
                    {
                        int padCount = MaxConnectCount - tmpCloudUser.lastLoginTime.Length;
                        for (int i = 0; i < padCount; i++)
                        {
                            tmpCloudUser.lastLoginTime += "0";
                        }
                    }
                    if (tmpCloudUser.lastLoginTime.Length > MaxConnectCount)
                    {
                        tmpCloudUser.lastLoginTime = tmpCloudUser.lastLoginTime.Substring(0, MaxConnectCount);
                    }
                    tmpCloudUser.lastLoginTime = Resource.ConvertToDateTime(Convert.ToInt64(tmpCloudUser.lastLoginTime)).ToString("yyyy-MM-dd HH:mm:ss");
                }

                // The shared user is created once from cacheUser; later logins reuse it and
                // refresh only the fields assigned below.
                if (Resource.LoginCloudUser == null)
                {
                    Resource.LoginCloudUser = new CloudUser();
                    Resource.LoginCloudUser.userid = cacheUser.userid;
                    Resource.LoginCloudUser.userName = cacheUser.userid;
                    Resource.LoginCloudUser.password = cacheUser.password;
                }

                // A user id whose last '@' piece has no '#' counts as a main account: "a#b@c"
                // gives true and "a@b#c" gives false.
                string[] splits = Resource.LoginCloudUser.userid.Split(new string[]{"@"},StringSplitOptions.RemoveEmptyEntries);
                if (splits != null && splits.Length > 0)
                {
                    string tmp_user = splits[splits.Length - 1];
                    Resource.LoginCloudUser.isMainAccount = tmp_user.IndexOf("#") == -1;
                }

                Resource.LoginCloudUser.ip = tmpCloudUser.ip;
                Resource.LoginCloudUser.accessToken = tmpCloudUser.accessToken;
                Resource.LoginCloudUser.lastLoginTime = tmpCloudUser.lastLoginTime;
                Resource.LoginCloudUser.lastLoginIp = tmpCloudUser.lastLoginIp;
                Resource.LoginCloudUser.platformType = tmpCloudUser.platformType;
                // A success clears the retry count, so a later run of failures gets the full
                // MaxConnectCount attempts again.
                connectCount = 0;

                // Clearing isFirstLogin here makes every later success, such as one after a retry,
                // arrive as OnLoginResetSuccess.
                if (isFirstLogin)
                {
                    isFirstLogin = false;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnLoginSuccess != null)
                        {
                            OnLoginSuccess(this,Resource.LoginCloudUser);
                        }
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnLoginResetSuccess != null)
                        {
                            OnLoginResetSuccess(this,Resource.LoginCloudUser);
                        }
                    }));
                }
            });

            cloud_login.event_login_cloud_fails += new login_cloud_fails((ECR reason, string reason_str) =>
            {
                // The library's own text is used when present; otherwise the reason's Desc()
                // supplies the message.
                string tmp_error_msg = string.IsNullOrEmpty(reason_str) ? reason.Desc() : reason_str;
                // A failed first login is reported once and not retried.
                if (isFirstLogin)
                {
                    isFirstLogin = false;
                    Application.Current.Dispatcher.BeginInvoke(new Action(()=>
                    {
                        if (OnLoginFail != null)
                        {
                            OnLoginFail(this,tmp_error_msg);
                        }
                    }));
                }
                else
                {
                    // Retries stop once connectCount reaches MaxConnectCount. Counts 0 to 9 each
                    // report OnLoginResetFail and schedule another attempt, so a failure at count
                    // 10, after ten retries, raises OnLoginDisconnect.
                    if (connectCount >= MaxConnectCount)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (OnLoginDisconnect != null)
                            {
                                OnLoginDisconnect(this,tmp_error_msg);
                            }
                        }));
                    }
                    else
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (OnLoginResetFail != null)
                            {
                                OnLoginResetFail(this,connectCount);
                            }
                        }));
                        // The count is raised only when the delayed retry actually starts, after
                        // ResetConnectTime milliseconds.
                        Resource.ThreadSleep(ResetConnectTime, () =>
                        {
                            connectCount++;
                            cloud_login.start_login_cloud(cacheUser.userid, cacheUser.password, "");
                        });
                    }
                }
            });
            cloud_login.event_login_cloud_disconnect += new login_cloud_disconnect((ECR reason) =>
            {
                // During the first login, a drop is reported as a failure without clearing
                // isFirstLogin.
                if (isFirstLogin)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnLoginFail != null)
                        {
                            OnLoginFail(this,reason.Desc());
                        }
                    }));
                }
                else
                {
                    // Reconnects here start immediately, without the delay or the MaxConnectCount
                    // check used by the fail handler; the limit applies only if the attempt then
                    // fails.
                    connectCount++;
                    cloud_login.start_login_cloud(cacheUser.userid, cacheUser.password, "");
                }
            });

            // Server online and offline notices are passed through with their session id.
            cloud_login.event_server_online += new server_online((string session_id) =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (OnServerOnLine != null)
                    {
                        OnServerOnLine(this, session_id);
                    }
                }));
            });

            cloud_login.event_server_offline += new server_offline((string session_id) =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (OnServerOffLine != null)
                    {
                        OnServerOffLine(this, session_id);
                    }
                }));
            });
        }

        public void Connect(string userId, string password)
        {
            // Resetting both fields before the work is queued makes the next outcome count as a
            // first login with a fresh retry budget.
            isFirstLogin = true;
            connectCount = 0;
            Action workAction = () =>
            {
                // Frame initialisation happens once per process. The result is kept in
                // Resource.IsLoginFrameLoaded, and a failure ends this attempt with OnLoginFail.
                if (!Resource.IsLoginFrameLoaded)
                {
                    Resource.IsLoginFrameLoaded = cloud_login.init_frame();
                }

                if (!Resource.IsLoginFrameLoaded)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (OnLoginFail != null)
                        {
                            OnLoginFail(this,"框架初始化失败.");
                        }
                    }));
                    return;
                }

                // Empty credentials are rejected only after the frame is loaded and before
                // cacheUser is touched, so an earlier user's credentials stay cached.
                if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(password))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (OnLoginFail != null)
                            {
                                OnLoginFail(this,"登陆账号、密码不能为空.");
                            }
                        }));
                    return;
                }

                if (cacheUser == null)
                {
                    cacheUser = new CloudUser();
                }
                cacheUser.userid = userId;
                cacheUser.password = password;
                cloud_login.start_login_cloud(cacheUser.userid,cacheUser.password,"");
            };

            Resource.RunWorkerAsync(workAction, null);
        }

        /// <summary>
        /// Only logs out of the cloud; isFirstLogin, connectCount and cacheUser keep their values.
        /// </summary>
        public void DisConnect()
        {
            cloud_login.logout_cloud();
        }
    }
}
