// Stand-in for the agent RPC library, namespace JRpc.SystemCheck (system check):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.SystemCheck
{
    public delegate void preview_system_check_delegate(uint count, bool ret, ECR ec, object user_param);
    public delegate void preview_system_check_end_delegate(ECR ec, object user_param);
    public delegate void start_system_check_end_delegate(ECR ec, object user_param);

    public class SystemCheck
    {
        public event preview_system_check_delegate preview_system_check;
        public event preview_system_check_end_delegate preview_system_check_end;
        public event start_system_check_end_delegate start_system_check_end;

        public void call_preview_system_check_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => ((uint)h.List<string>("system_check_items").Count, true), r => preview_system_check?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => preview_system_check_end?.Invoke(e, user_param)); }
        public void call_start_system_check_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Set("last_system_check", DateTime.Now), e => start_system_check_end?.Invoke(e, user_param)); }
    }
}
