// Stand-in for the agent RPC library, namespace JRpc.LoginCloudBase (cloud-centre login and HTTP channel):
// URLs on the cloud-centre address and cloud logins are answered by the cloud-centre stand-in (CloudCenter.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace JRpc.LoginCloudBase
{
    public delegate void login_cloud_success(string login_result, string login_port);
    public delegate void login_cloud_fails(ECR reason, string reason_str);
    public delegate void login_cloud_disconnect(ECR reason);
    public delegate void server_online(string session_id);
    public delegate void server_offline(string session_id);

    public class HttpResult
    {
        public int status { get; set; }
        public string message { get; set; }
    }

    public class LoginCloudBase
    {
        public event login_cloud_success event_login_cloud_success;
        public event login_cloud_fails event_login_cloud_fails;
        public event login_cloud_disconnect event_login_cloud_disconnect;
        public event server_online event_server_online;
        public event server_offline event_server_offline;

        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private string token;

        public bool init_frame() { return true; }

        /// <summary>Signs in at the cloud-centre stand-in, later, on the thread pool; raises
        /// event_login_cloud_success(login result JSON, agent port) or event_login_cloud_fails.</summary>
        public void start_login_cloud(string user_id, string password, string extra)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Thread.Sleep(Rpc.Latency);
                string port, error;
                string result = CloudCenter.Login(user_id, password, out port, out this.token, out error);
                try
                {
                    if (result != null) event_login_cloud_success?.Invoke(result, port);
                    else event_login_cloud_fails?.Invoke(error == "wrong password" ? ECR.BAD_PASSWORD : ECR.BAD_USER, error);
                }
                catch (Exception) { }
            });
        }

        public void logout_cloud() { CloudCenter.Logout(this.token); this.token = null; }

        /// <summary>HTTP request: GET for an empty body, else a form POST; status 0 and the error text when
        /// the request fails. URLs on the cloud-centre address are answered by the cloud-centre stand-in.</summary>
        public HttpResult http_request(string url, string post_data)
        {
            try
            {
                if (CloudCenter.Handles(url))
                {
                    var r = CloudCenter.Request(url, post_data);
                    return new HttpResult { status = r.Item1, message = r.Item2 };
                }
                HttpResponseMessage resp = string.IsNullOrEmpty(post_data)
                    ? http.GetAsync(url).Result
                    : http.PostAsync(url, new StringContent(post_data, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
                return new HttpResult { status = (int)resp.StatusCode, message = resp.Content.ReadAsStringAsync().Result };
            }
            catch (Exception ex)
            {
                return new HttpResult { status = 0, message = (ex.InnerException ?? ex).Message };
            }
        }
    }
}
