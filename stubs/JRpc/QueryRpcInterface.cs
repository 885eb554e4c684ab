// Stand-in for the agent RPC library, namespace JRpc.QueryRpcInterface (agent version and update):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.QueryRpcInterface
{
    public delegate void check_update_delegate(string cur_version, string new_version, ECR ec, object user_param);
    public delegate void check_update_end_delegate(ECR ec, object user_param);
    public delegate void get_version_delegate(string version, ECR ec, object user_param);
    public delegate void get_version_end_delegate(ECR ec, object user_param);
    public delegate void start_update_end_delegate(ECR ec, object user_param);

    public class QueryRpcInterface
    {
        public event check_update_delegate check_update;
        public event check_update_end_delegate check_update_end;
        public event get_version_delegate get_version;
        public event get_version_end_delegate get_version_end;
        public event start_update_end_delegate start_update_end;

        public void call_check_update_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => (h.Info.version, h.Info.version), r => check_update?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => check_update_end?.Invoke(e, user_param)); }
        public void call_get_version_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Info.version, r => get_version?.Invoke(r, ECR.OK, user_param), e => get_version_end?.Invoke(e, user_param)); }
        public void call_start_update_async(string[] hids, string version, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => start_update_end?.Invoke(e, user_param)); }
    }
}
