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

        public void start_login(string address, string user_name, string password, string password_again) { throw new System.NotImplementedException(); }
    }
}
