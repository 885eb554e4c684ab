// Stand-in for the agent RPC library, namespace JRpc.UnixSysInfoUser (Linux users):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.UnixSysInfoUser
{
    public delegate void get_users_info_delegate(UnixSysUserData[] users, ECR ec, object user_param);
    public delegate void get_users_info_end_delegate(ECR ec, object user_param);

    public class UnixSysUserData
    {
        public string pw_name { get; set; }
        public uint pw_uid { get; set; }
        public string pw_shell { get; set; }
    }

    public class UnixSysInfoUser
    {
        public event get_users_info_delegate get_users_info;
        public event get_users_info_end_delegate get_users_info_end;

        public void call_get_users_info_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => { h.RequireLoopback(); return Local.Users().Select(u => new UnixSysUserData { pw_uid = uint.TryParse(u[0], out uint id) ? id : 0, pw_name = u[1], pw_shell = u[3] }).ToArray(); }, r => get_users_info?.Invoke(r, ECR.OK, user_param), e => get_users_info_end?.Invoke(e, user_param)); }
    }
}
