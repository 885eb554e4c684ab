// Stand-in for the agent RPC library, namespace JRpc.LoginRestrict (user login restrictions and the remote desktop port):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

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

        // v2 and v3 rules share one store of V3 records (V3 = V2 + domains), keyed by user id.
        private static List<UserRestrictInfo_V3> Rules(Host h) { return h.List<UserRestrictInfo_V3>("user_restrict"); }
        private static UserRestrictInfo_V3 Rule(Host h, string uid) { var r = Rules(h).FirstOrDefault(x => x.uid == uid); if (r == null) throw Rpc.Fail(ECR.NOT_FOUND); return r; }
        private static Host V3(Host h) { if (!h.Info.restrict_v3) throw Rpc.NoImpl(); return h; }
        private static void Set(Host h, string uid, UserRestrictInfo_V3 info)
        {
            if (info == null || string.IsNullOrEmpty(uid)) throw Rpc.Fail(ECR.INVALID_PARAM);
            var old = Rules(h).FirstOrDefault(x => x.uid == uid);
            info.uid = uid;
            if (info.domains == null && old != null) info.domains = old.domains;
            Rules(h).RemoveAll(x => x.uid == uid);
            Rules(h).Add(info);
        }

        public void call_close_user_restrict_async(string[] hids, string uid, object user_param = null)
            { Rpc.Post(hids, h => Rule(h, uid).is_restrict = false, e => close_user_restrict_end?.Invoke(e, user_param)); }
        public void call_del_user_restrict_async(string[] hids, string uid, object user_param = null)
            { Rpc.Post(hids, h => { if (Rules(h).RemoveAll(x => x.uid == uid) == 0) throw Rpc.Fail(ECR.NOT_FOUND); }, e => del_user_restrict_end?.Invoke(e, user_param)); }
        public void call_get_all_restrict_infos_v2_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => Rules(h).Select(x => JObject.FromObject(x).ToObject<UserRestrictInfo_V2>()).ToArray(), r => get_all_restrict_infos_v2?.Invoke(r, ECR.OK, user_param), e => get_all_restrict_infos_v2_end?.Invoke(e, user_param)); }
        public void call_get_all_restrict_infos_v3_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => Rules(V3(h)).ToArray(), r => get_all_restrict_infos_v3?.Invoke(r, ECR.OK, user_param), e => get_all_restrict_infos_v3_end?.Invoke(e, user_param)); }
        public void call_get_remote_desktop_port_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Get("remote_desktop_port", () => h.Windows ? 3389u : 22u), r => get_remote_desktop_port?.Invoke(r, ECR.OK, user_param), e => get_remote_desktop_port_end?.Invoke(e, user_param)); }
        public void call_open_user_restrict_async(string[] hids, string uid, object user_param = null)
            { Rpc.Post(hids, h => Rule(h, uid).is_restrict = true, e => open_user_restrict_end?.Invoke(e, user_param)); }
        public void call_set_remote_desktop_port_async(string[] hids, uint port, object user_param = null)
            { Rpc.Post(hids, h => h.Set("remote_desktop_port", port), e => set_remote_desktop_port_end?.Invoke(e, user_param)); }
        public void call_set_user_restrict_v2_async(string[] hids, string uid, UserRestrictInfo_V2 info, object user_param = null)
            { Rpc.Post(hids, h => Set(h, uid, JObject.FromObject(info).ToObject<UserRestrictInfo_V3>()), e => set_user_restrict_v2_end?.Invoke(e, user_param)); }
        public void call_set_user_restrict_v3_async(string[] hids, string uid, UserRestrictInfo_V3 info, object user_param = null)
            { Rpc.Post(hids, h => Set(V3(h), uid, Rpc.Copy(info)), e => set_user_restrict_v3_end?.Invoke(e, user_param)); }
    }
}
