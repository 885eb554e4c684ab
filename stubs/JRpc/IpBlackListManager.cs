// Stand-in for the agent RPC library, namespace JRpc.IpBlackListManager (IP black/white lists):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.IpBlackListManager
{
    public delegate void add_ip_control_end_delegate(ECR ec, object user_param);
    public delegate void add_ip_control2_end_delegate(ECR ec, object user_param);
    public delegate void clear_ip_control_end_delegate(ECR ec, object user_param);
    public delegate void clear_ip_temp_blacklist_end_delegate(ECR ec, object user_param);
    public delegate void del_ip_control_end_delegate(ECR ec, object user_param);
    public delegate void query_ip_control_delegate(IpScope[] black_list, ECR ec, object user_param);
    public delegate void query_ip_control_end_delegate(ECR ec, object user_param);
    public delegate void query_ip_control2_delegate(IpScope2[] black_list, ECR ec, object user_param);
    public delegate void query_ip_control2_end_delegate(ECR ec, object user_param);
    public delegate void query_ip_persis_blacklist_end_delegate(ECR ec, object user_param);
    public delegate void query_ip_temp_blacklist_delegate(IpScope[] black_list, ECR ec, object user_param);
    public delegate void query_ip_temp_blacklist_end_delegate(ECR ec, object user_param);

    public class IpScope
    {
        public uint AddrBegin { get; set; }
        public uint AddrEnd { get; set; }
        public uint TimeOut { get; set; }
    }
    public class IpScope2
    {
        public uint AddrBegin { get; set; }
        public uint AddrEnd { get; set; }
        public uint TimeOut { get; set; }
        public string Remark { get; set; }
    }

    public class IpBlackListManager
    {
        public event add_ip_control_end_delegate add_ip_control_end;
        public event add_ip_control2_end_delegate add_ip_control2_end;
        public event clear_ip_control_end_delegate clear_ip_control_end;
        public event clear_ip_temp_blacklist_end_delegate clear_ip_temp_blacklist_end;
        public event del_ip_control_end_delegate del_ip_control_end;
        public event query_ip_control_delegate query_ip_control;
        public event query_ip_control_end_delegate query_ip_control_end;
        public event query_ip_control2_delegate query_ip_control2;
        public event query_ip_control2_end_delegate query_ip_control2_end;
        public event query_ip_persis_blacklist_end_delegate query_ip_persis_blacklist_end;
        public event query_ip_temp_blacklist_delegate query_ip_temp_blacklist;
        public event query_ip_temp_blacklist_end_delegate query_ip_temp_blacklist_end;

        // The lists, per ip type, are one store of IpScope2 (IpScope2 holds every IpScope field).
        private static List<IpScope2> Store(Host h, uint ip_type) { return h.List<IpScope2>("ip_control_" + ip_type); }
        private static void Add(Host h, uint ip_type, IEnumerable<IpScope2> scopes)
        {
            var list = Store(h, ip_type);
            foreach (var s in scopes ?? new IpScope2[0])
            {
                list.RemoveAll(x => x.AddrBegin == s.AddrBegin && x.AddrEnd == s.AddrEnd);
                list.Add(Rpc.Copy(s));
            }
        }
        private static void Driver(Host h) { if (!h.Info.drivers) throw Rpc.Fail(ec.T_M_SERVER_AGENT.M_IP_BLACKLIST_MANAGER.I_IP_BLACKLIST_MANAGER.e.E_FAIL_IP_BLACKLIST_DRI_NOT_EXISTS); }
        private static IpScope2 Two(IpScope s) { return new IpScope2 { AddrBegin = s.AddrBegin, AddrEnd = s.AddrEnd, TimeOut = s.TimeOut }; }
        private static IpScope One(IpScope2 s) { return new IpScope { AddrBegin = s.AddrBegin, AddrEnd = s.AddrEnd, TimeOut = s.TimeOut }; }

        public void call_add_ip_control_async(string[] hids, uint ip_type, IpScope[] scopes, object user_param = null)
            { Rpc.Post(hids, h => Add(h, ip_type, (scopes ?? new IpScope[0]).Select(Two)), e => add_ip_control_end?.Invoke(e, user_param)); }
        public void call_add_ip_control2_async(string[] hids, uint ip_type, IpScope2[] scopes, object user_param = null)
            { Rpc.Post(hids, h => Add(h, ip_type, scopes), e => add_ip_control2_end?.Invoke(e, user_param)); }
        public void call_clear_ip_control_async(string[] hids, uint ip_type, object user_param = null)
            { Rpc.Post(hids, h => Store(h, ip_type).Clear(), e => clear_ip_control_end?.Invoke(e, user_param)); }
        public void call_clear_ip_temp_blacklist_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<IpScope>("ip_temp_blacklist").Clear(), e => clear_ip_temp_blacklist_end?.Invoke(e, user_param)); }
        public void call_del_ip_control_async(string[] hids, uint ip_type, IpScope[] scopes, object user_param = null)
            { Rpc.Post(hids, h => { foreach (var s in scopes ?? new IpScope[0]) Store(h, ip_type).RemoveAll(x => x.AddrBegin == s.AddrBegin && x.AddrEnd == s.AddrEnd); }, e => del_ip_control_end?.Invoke(e, user_param)); }
        public void call_query_ip_control_async(string[] hids, uint ip_type, object user_param = null)
            { Rpc.Post(hids, h => Store(h, ip_type).Select(One).ToArray(), r => query_ip_control?.Invoke(r, ECR.OK, user_param), e => query_ip_control_end?.Invoke(e, user_param)); }
        public void call_query_ip_control2_async(string[] hids, uint ip_type, object user_param = null)
            { Rpc.Post(hids, h => Store(h, ip_type).ToArray(), r => query_ip_control2?.Invoke(r, ECR.OK, user_param), e => query_ip_control2_end?.Invoke(e, user_param)); }
        public void call_query_ip_persis_blacklist_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, Driver, e => query_ip_persis_blacklist_end?.Invoke(e, user_param)); }
        public void call_query_ip_temp_blacklist_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<IpScope>("ip_temp_blacklist").ToArray(), r => query_ip_temp_blacklist?.Invoke(r, ECR.OK, user_param), e => query_ip_temp_blacklist_end?.Invoke(e, user_param)); }
    }
}
