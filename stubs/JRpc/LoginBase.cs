// Stand-in for the agent RPC library, namespace JRpc.LoginBase (login to a single agent):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.LoginBase
{
    public delegate void login_fails(uint reason);
    public delegate void login_success();
    public delegate void login_disconnect(uint reason);

    public class LoginBase
    {
        public event login_fails event_login_fails;
        public event login_success event_login_success;
        public event login_disconnect event_login_disconnect;

        /// <summary>Checks the credentials against the host's record in agent_hosts.json, later, on the
        /// thread pool; raises event_login_success or event_login_fails(reason code).</summary>
        public void start_login(string address, string user_name, string password, string password_again)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                System.Threading.Thread.Sleep(Rpc.Latency);
                ECR r = Check(Agent.Lookup(address), user_name, password, password_again);
                try { if (r) event_login_success?.Invoke(); else event_login_fails?.Invoke(r.Code); } catch (Exception) { }
            });
        }

        private static string Plain(string s) { s = s ?? ""; return s.StartsWith("utf8:") ? s.Substring(5) : s; }
        private static ECR Check(HostInfo h, string user, string password, string again)
        {
            if (h == null) return ECR.HOST_UNKNOWN;
            if (!string.Equals(h.user, user, StringComparison.OrdinalIgnoreCase)) return ECR.BAD_USER;
            if (h.password != Plain(password)) return ECR.BAD_PASSWORD;
            if (!string.IsNullOrEmpty(h.password_again) && h.password_again != Plain(again)) return ECR.BAD_PASSWORD_AGAIN;
            return ECR.OK;
        }
    }
}
