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

    public class ServiceInfoRpc
    {
        public string name { get; set; }
        public uint port { get; set; }
        public string command { get; set; }
    }

    public class ServiceManager
    {
        public event get_service_info_delegate get_service_info;
        public event get_service_info_end_delegate get_service_info_end;

        public void call_get_service_info_async(string[] hids, uint port, int arg1, object user_param = null)
            { Rpc.Post(hids, h => JsonConvert.SerializeObject(new { websites = h.Map<JArray>("websites").TryGetValue(port.ToString(), out JArray l) ? l : new JArray() }), r => get_service_info?.Invoke(r, ECR.OK, user_param), e => get_service_info_end?.Invoke(e, user_param)); }
    }
}
