// Stand-in for the agent RPC library, namespace JRpc.WinSysInfoUser (Windows users):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.WinSysInfoUser
{
    public delegate void get_all_user_info_delegate(WinSysUserInfo[] users, ECR ec, object user_param);
    public delegate void get_all_user_info_end_delegate(ECR ec, object user_param);

    public class WinSysUserInfo
    {
        public string uid { get; set; }
        public string uname { get; set; }
        public string desc { get; set; }
    }

    public class WinSysInfoUser
    {
        public event get_all_user_info_delegate get_all_user_info;
        public event get_all_user_info_end_delegate get_all_user_info_end;

        public void call_get_all_user_info_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => { h.RequireLoopback(); return Local.Users().Select(u => new WinSysUserInfo { uid = u[0], uname = u[1], desc = u[2] }).ToArray(); }, r => get_all_user_info?.Invoke(r, ECR.OK, user_param), e => get_all_user_info_end?.Invoke(e, user_param)); }
    }
}
