// Stand-in for the agent RPC library, namespace JRpc.LoginRestrict (user login restrictions and the remote desktop port):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.LoginRestrict
{
    public delegate void close_user_restrict_end_delegate(ECR ec, object user_param);
    public delegate void del_user_restrict_end_delegate(ECR ec, object user_param);
    public delegate void get_all_restrict_infos_v2_delegate(UserRestrictInfo_V2[] infos, ECR ec, object user_param);
    public delegate void get_all_restrict_infos_v2_end_delegate(ECR ec, object user_param);
    public delegate void get_all_restrict_infos_v3_delegate(UserRestrictInfo_V3[] infos, ECR ec, object user_param);
    public delegate void get_all_restrict_infos_v3_end_delegate(ECR ec, object user_param);
    public delegate void get_remote_desktop_port_delegate(uint port, ECR ec, object user_param);
    public delegate void get_remote_desktop_port_end_delegate(ECR ec, object user_param);
    public delegate void open_user_restrict_end_delegate(ECR ec, object user_param);
    public delegate void set_remote_desktop_port_end_delegate(ECR ec, object user_param);
    public delegate void set_user_restrict_v2_end_delegate(ECR ec, object user_param);
    public delegate void set_user_restrict_v3_end_delegate(ECR ec, object user_param);

    public class UserRestrictInfo_V2
    {
        public string uid { get; set; }
        public string uname { get; set; }
        public bool is_restrict { get; set; }
        public bool treatment { get; set; }
        public uint alarm_method { get; set; }
        public uint extend_auth { get; set; }
        public uint[] uips { get; set; }
        public uint[] utimespans { get; set; }
        public string[] pc_names { get; set; }
    }
    public class UserRestrictInfo_V3
    {
        public string uid { get; set; }
        public string uname { get; set; }
        public bool is_restrict { get; set; }
        public bool treatment { get; set; }
        public uint alarm_method { get; set; }
        public uint extend_auth { get; set; }
        public uint[] uips { get; set; }
        public uint[] utimespans { get; set; }
        public string[] pc_names { get; set; }
        public string[] domains { get; set; }
    }

    public class LoginRestrict
    {
        public event close_user_restrict_end_delegate close_user_restrict_end;
        public event del_user_restrict_end_delegate del_user_restrict_end;
        public event get_all_restrict_infos_v2_delegate get_all_restrict_infos_v2;
        public event get_all_restrict_infos_v2_end_delegate get_all_restrict_infos_v2_end;
        public event get_all_restrict_infos_v3_delegate get_all_restrict_infos_v3;
        public event get_all_restrict_infos_v3_end_delegate get_all_restrict_infos_v3_end;
        public event get_remote_desktop_port_delegate get_remote_desktop_port;
        public event get_remote_desktop_port_end_delegate get_remote_desktop_port_end;
        public event open_user_restrict_end_delegate open_user_restrict_end;
        public event set_remote_desktop_port_end_delegate set_remote_desktop_port_end;
        public event set_user_restrict_v2_end_delegate set_user_restrict_v2_end;
        public event set_user_restrict_v3_end_delegate set_user_restrict_v3_end;

        public void call_close_user_restrict_async(string[] hids, string uid, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => close_user_restrict_end?.Invoke(e, user_param)); }
        public void call_del_user_restrict_async(string[] hids, string uid, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => del_user_restrict_end?.Invoke(e, user_param)); }
        public void call_get_all_restrict_infos_v2_async(string[] hids, object user_param = null)
            { Rpc.Post<UserRestrictInfo_V2[]>(hids, h => throw Rpc.NoImpl(), r => get_all_restrict_infos_v2?.Invoke(r, ECR.OK, user_param), e => get_all_restrict_infos_v2_end?.Invoke(e, user_param)); }
        public void call_get_all_restrict_infos_v3_async(string[] hids, object user_param = null)
            { Rpc.Post<UserRestrictInfo_V3[]>(hids, h => throw Rpc.NoImpl(), r => get_all_restrict_infos_v3?.Invoke(r, ECR.OK, user_param), e => get_all_restrict_infos_v3_end?.Invoke(e, user_param)); }
        public void call_get_remote_desktop_port_async(string[] hids, object user_param = null)
            { Rpc.Post<uint>(hids, h => throw Rpc.NoImpl(), r => get_remote_desktop_port?.Invoke(r, ECR.OK, user_param), e => get_remote_desktop_port_end?.Invoke(e, user_param)); }
        public void call_open_user_restrict_async(string[] hids, string uid, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => open_user_restrict_end?.Invoke(e, user_param)); }
        public void call_set_remote_desktop_port_async(string[] hids, uint port, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => set_remote_desktop_port_end?.Invoke(e, user_param)); }
        public void call_set_user_restrict_v2_async(string[] hids, string uid, UserRestrictInfo_V2 info, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => set_user_restrict_v2_end?.Invoke(e, user_param)); }
        public void call_set_user_restrict_v3_async(string[] hids, string uid, UserRestrictInfo_V3 info, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => set_user_restrict_v3_end?.Invoke(e, user_param)); }
    }
}
