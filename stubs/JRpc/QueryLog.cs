// Stand-in for the agent RPC library, namespace JRpc.QueryLog (agent logs and warning windows):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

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
    public delegate void get_intercept_attack_times_end_delegate(ECR ec, object user_param);
    public delegate void query_log_delegate(QueryLogInfo[] logs, ECR ec, object user_param);
    public delegate void query_log_end_delegate(ECR ec, object user_param);
    public delegate void query_preview_log_delegate(uint max_id, uint max_count, ECR ec, object user_param);
    public delegate void query_preview_log_end_delegate(ECR ec, object user_param);
    public delegate void show_warning_window_delegate(JRpc.Public.WarningWindow[] info, ECR ec, object user_param);
    public delegate void show_warning_window_end_delegate(ECR ec, object user_param);
    public delegate void undo_warning_window_end_delegate(ECR ec, object user_param);

    public class QueryLogInfo
    {
        public string type { get; set; }
        public string time { get; set; }
        public string desc { get; set; }
    }

    public class QueryLog
    {
        public event get_intercept_attack_times_delegate get_intercept_attack_times;
        public event get_intercept_attack_times_end_delegate get_intercept_attack_times_end;
        public event query_log_delegate query_log;
        public event query_log_end_delegate query_log_end;
        public event query_preview_log_delegate query_preview_log;
        public event query_preview_log_end_delegate query_preview_log_end;
        public event show_warning_window_delegate show_warning_window;
        public event show_warning_window_end_delegate show_warning_window_end;
        public event undo_warning_window_end_delegate undo_warning_window_end;

        /// <summary>A stored log row; name is the type text shown to the user (default: the type number).</summary>
        internal sealed class LogRow { public uint id, type; public string name, time, desc; }
        // Interceptions are the kernel (0) and web (30) protection logs.
        private static readonly uint[] attack_types = { 0, 30 };

        /// <summary>The host's log rows, numbered from 1 in the order they are stored.</summary>
        private static List<LogRow> Logs(Host h)
        {
            var logs = h.List<LogRow>("logs");
            for (int i = 0; i < logs.Count; i++) if (logs[i].id == 0) logs[i].id = (uint)(i == 0 ? 1 : logs[i - 1].id + 1);
            return logs;
        }
        /// <summary>Rows of a type within the condition's id bound ("id <= N"), time bounds ("time >= 'yyyy-MM-dd HH:mm:ss'",
        /// "time <= '…'") and text ("desc like '%text%'", quotes doubled), newest first.</summary>
        private static IEnumerable<LogRow> Select(Host h, uint type, string condition)
        {
            Match m = Regex.Match(condition ?? "", @"\bid\s*<=\s*(\d+)");
            uint max = m.Success ? uint.Parse(m.Groups[1].Value) : uint.MaxValue;
            var rows = Logs(h).Where(l => l.type == type && l.id <= max);
            foreach (Match t in Regex.Matches(condition ?? "", @"\btime\s*(>=|<=)\s*'([^']*)'"))
            {
                string op = t.Groups[1].Value, bound = t.Groups[2].Value;
                rows = rows.Where(l => op == ">=" ? string.CompareOrdinal(l.time ?? "", bound) >= 0 : string.CompareOrdinal(l.time ?? "", bound) <= 0);
            }
            Match d = Regex.Match(condition ?? "", @"\bdesc\s+like\s+'%((?:[^']|'')*)%'");
            if (d.Success)
            {
                string text = d.Groups[1].Value.Replace("''", "'");
                rows = rows.Where(l => (l.desc ?? "").IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            return rows.OrderByDescending(l => l.id);
        }
        private static QueryLogInfo[] Query(Host h, uint type, string limit)
        {
            var rows = Select(h, type, limit);
            Match m = Regex.Match(limit ?? "", @"\blimit\s+(\d+)\s*,\s*(\d+)\s*$");
            if (m.Success) rows = rows.Skip(int.Parse(m.Groups[1].Value)).Take(int.Parse(m.Groups[2].Value));
            return rows.Select(l => new QueryLogInfo { type = l.name ?? l.type.ToString(), time = l.time, desc = l.desc }).ToArray();
        }
        /// <summary>A pending warning; code is its type's bit in the message-push mask.</summary>
        internal sealed class PendingWarning : JRpc.Public.WarningWindow { public long code { get; set; } }
        /// <summary>Hands each pending warning over once: the store is emptied and only the warnings whose
        /// type bit is on in the host's push mask are pushed.</summary>
        private static JRpc.Public.WarningWindow[] TakeWarnings(Host h)
        {
            var pending = h.List<PendingWarning>("warnings");
            long mask = JRpc.DataTransfer.DataTransfer.PushMask(h);
            var pushed = pending.Where(w => (w.code & mask) != 0).ToArray();
            pending.Clear();
            return pushed;
        }
        private static (long, long) Attacks(Host h)
        {
            var rows = Logs(h).Where(l => attack_types.Contains(l.type)).ToList();
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            return (rows.Count, rows.Count(l => (l.time ?? "").StartsWith(today)));
        }

        public void call_get_intercept_attack_times_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, Attacks, r => get_intercept_attack_times?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => get_intercept_attack_times_end?.Invoke(e, user_param)); }
        public void call_query_log_async(string[] hids, uint type, string limit, object user_param = null)
            { Rpc.Post(hids, h => Query(h, type, limit), r => query_log?.Invoke(r, ECR.OK, user_param), e => query_log_end?.Invoke(e, user_param)); }
        public void call_query_preview_log_async(string[] hids, uint type, string condition, object user_param = null)
            { Rpc.Post(hids, h => { var rows = Select(h, type, condition).ToList(); return (rows.Count == 0 ? 0u : rows.Max(l => l.id), (uint)rows.Count); }, r => query_preview_log?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => query_preview_log_end?.Invoke(e, user_param)); }
        public void call_show_warning_window_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, TakeWarnings, r => show_warning_window?.Invoke(r, ECR.OK, user_param), e => show_warning_window_end?.Invoke(e, user_param)); }
        public void call_undo_warning_window_async(string[] hids, bool flag, object user_param = null)
            { Rpc.Post(hids, h => { if (flag) h.List<PendingWarning>("warnings").Clear(); }, e => undo_warning_window_end?.Invoke(e, user_param)); }
    }
}
