// Stand-in for the agent RPC library, namespace JRpc.ServiceManager (web service info):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JRpc.ServiceManager
{
    public delegate void get_service_info_delegate(string result, ECR ec, object user_param);
    public delegate void get_service_info_end_delegate(ECR ec, object user_param);
    public delegate void collect_service_info_delegate(ServiceInfoRpc[] services, ECR ec, object user_param);
    public delegate void collect_service_info_end_delegate(ECR ec, object user_param);
    public delegate void set_service_end_delegate(ECR ec, object user_param);

    public class ServiceInfoRpc
    {
        public string name { get; set; }
        public uint port { get; set; }
        public string command { get; set; }
        public uint protect_method { get; set; }
        public uint protect_status { get; set; }
        public uint service_type { get; set; }
        public string version { get; set; }
    }

    public class ServiceManager
    {
        public event collect_service_info_delegate collect_service_info;
        public event collect_service_info_end_delegate collect_service_info_end;
        public event set_service_end_delegate set_service_end;

        /// <summary>The services the agent protects (store "services"); refresh asks for a new scan, which the stand-in does not need.</summary>
        public void call_collect_service_info_async(string[] hids, bool refresh, object user_param = null)
            { Rpc.Post<ServiceInfoRpc[]>(hids, h => h.List<ServiceInfoRpc>("services").ToArray(), r => collect_service_info?.Invoke(r, ECR.OK, user_param), e => collect_service_info_end?.Invoke(e, user_param)); }
        /// <summary>Op codes 1/2 install/remove the plugin (protect_status bit 2); restart and the rest never act.</summary>
        public void call_set_service_async(string[] hids, ServiceInfoRpc service, uint op_code, object user_param = null)
            { Rpc.Post(hids, h => SetService(h, service, op_code), e => set_service_end?.Invoke(e, user_param)); }

        private static void SetService(Host h, ServiceInfoRpc service, uint op_code)
        {
            ServiceInfoRpc s = service == null ? null : h.List<ServiceInfoRpc>("services").FirstOrDefault(A => A.name == service.name && A.port == service.port);
            if (s == null) throw Rpc.Fail(ECR.NOT_FOUND);
            if (op_code == 1) s.protect_status |= 2;
            else if (op_code == 2) s.protect_status &= ~2u;
            else throw Rpc.NoImpl();
        }

        public event get_service_info_delegate get_service_info;
        public event get_service_info_end_delegate get_service_info_end;

        public void call_get_service_info_async(string[] hids, uint port, int arg1, object user_param = null)
            { Rpc.Post(hids, h => JsonConvert.SerializeObject(new { websites = h.Map<JArray>("websites").TryGetValue(port.ToString(), out JArray l) ? l : new JArray() }), r => get_service_info?.Invoke(r, ECR.OK, user_param), e => get_service_info_end?.Invoke(e, user_param)); }
    }
}
