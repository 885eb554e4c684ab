// Stand-in for the agent RPC library, namespace JRpc.QueryLog (agent logs and warning windows):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.Public
{
    public class WarningWindow
    {
        public string type { get; set; }
        public string time { get; set; }
        public string desc { get; set; }
    }
}

namespace JRpc.QueryLog
{
    public delegate void get_intercept_attack_times_delegate(long total, long today, ECR ec, object user_param);
    public delegate void query_log_delegate(QueryLogInfo[] logs, ECR ec, object user_param);
    public delegate void query_log_end_delegate(ECR ec, object user_param);
    public delegate void query_preview_log_delegate(uint max_id, uint max_count, ECR ec, object user_param);
    public delegate void query_preview_log_end_delegate(ECR ec, object user_param);
    public delegate void show_warning_window_delegate(JRpc.Public.WarningWindow[] info, ECR ec, object user_param);
    public delegate void show_warning_window_end_delegate(ECR ec, object user_param);

    public class QueryLogInfo
    {
        public string type { get; set; }
        public string time { get; set; }
        public string desc { get; set; }
    }

    public class QueryLog
    {
        public event get_intercept_attack_times_delegate get_intercept_attack_times;
        public event query_log_delegate query_log;
        public event query_log_end_delegate query_log_end;
        public event query_preview_log_delegate query_preview_log;
        public event query_preview_log_end_delegate query_preview_log_end;
        public event show_warning_window_delegate show_warning_window;
        public event show_warning_window_end_delegate show_warning_window_end;

        public void call_get_intercept_attack_times_async(string[] hids, object user_param = null)
            { Rpc.Post<(long, long)>(hids, h => throw Rpc.NoImpl(), r => get_intercept_attack_times?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), null); }
        public void call_query_log_async(string[] hids, uint type, string limit, object user_param = null)
            { Rpc.Post<QueryLogInfo[]>(hids, h => throw Rpc.NoImpl(), r => query_log?.Invoke(r, ECR.OK, user_param), e => query_log_end?.Invoke(e, user_param)); }
        public void call_query_preview_log_async(string[] hids, uint type, string condition, object user_param = null)
            { Rpc.Post<(uint, uint)>(hids, h => throw Rpc.NoImpl(), r => query_preview_log?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => query_preview_log_end?.Invoke(e, user_param)); }
        public void call_show_warning_window_async(string[] hids, object user_param = null)
            { Rpc.Post<JRpc.Public.WarningWindow[]>(hids, h => throw Rpc.NoImpl(), r => show_warning_window?.Invoke(r, ECR.OK, user_param), e => show_warning_window_end?.Invoke(e, user_param)); }
        public void call_undo_warning_window_async(string[] hids, bool flag, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), null); }
    }
}
