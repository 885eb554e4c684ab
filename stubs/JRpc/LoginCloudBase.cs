// Stand-in for the agent RPC library, namespace JRpc.LoginCloudBase (cloud-centre login and HTTP channel):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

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

        public bool init_frame() { throw new System.NotImplementedException(); }
        public void start_login_cloud(string user_id, string password, string extra) { throw new System.NotImplementedException(); }
        public void logout_cloud() { throw new System.NotImplementedException(); }
        public HttpResult http_request(string url, string post_data) { throw new System.NotImplementedException(); }
    }
}
