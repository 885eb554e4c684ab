// Stand-in for the agent RPC library, namespace JRpc.WebScan (web-shell scan):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JRpc.WebScan
{
    public delegate void add_white_domain_end_delegate(ECR ec, object user_param);
    public delegate void del_white_domain_end_delegate(ECR ec, object user_param);
    public delegate void fix_items_end_delegate(ECR ec, object user_param);
    public delegate void ignore2_end_delegate(ECR ec, object user_param);
    public delegate void start_scan2_end_delegate(ECR ec, object user_param);
    public delegate void get_scan_status_delegate(bool is_scaning, uint time, uint preview_count, uint cur_count, uint abnormal_count, ECR ec, object user_param);
    public delegate void get_scan_status_end_delegate(ECR ec, object user_param);
    public delegate void ls_white_domain_delegate(string[] domains, ECR ec, object user_param);
    public delegate void ls_white_domain_end_delegate(ECR ec, object user_param);
    public delegate void preview_start_scan_delegate(bool result, uint count, ECR ec, object user_param);
    public delegate void preview_start_scan_end_delegate(ECR ec, object user_param);

    public class WebScanFileInfo
    {
        public string file_name { get; set; }
        public uint type { get; set; }
    }
    public class WebScanFileInfo2
    {
        public byte[] file_name { get; set; }
        public uint type { get; set; }
    }

    public class WebScan
    {
        public event add_white_domain_end_delegate add_white_domain_end;
        public event del_white_domain_end_delegate del_white_domain_end;
        public event fix_items_end_delegate fix_items_end;
        public event ignore2_end_delegate ignore2_end;
        public event start_scan2_end_delegate start_scan2_end;
        public event get_scan_status_delegate get_scan_status;
        public event get_scan_status_end_delegate get_scan_status_end;
        public event ls_white_domain_delegate ls_white_domain;
        public event ls_white_domain_end_delegate ls_white_domain_end;
        public event preview_start_scan_delegate preview_start_scan;
        public event preview_start_scan_end_delegate preview_start_scan_end;

        // A started scan checks the host's stored findings (from the data file) for ScanTime: until then the status is
        // "scanning", the items checked growing with the time; so it is while a system check (SystemCheck.cs) started less
        // than ScanTime ago. Fixing or ignoring a finding removes it.
        internal static readonly TimeSpan ScanTime = TimeSpan.FromSeconds(5);
        private static List<WebScanFileInfo> Findings(Host h) { return h.List<WebScanFileInfo>("webscan_findings"); }
        private static (bool, uint, uint, uint, uint) Status(Host h)
        {
            uint n = (uint)Findings(h).Count;
            double done = Math.Min(1, (DateTime.Now - h.Get("scan_started", () => DateTime.MinValue)).TotalMilliseconds / ScanTime.TotalMilliseconds);
            uint cur = (uint)(n * done);
            return (done < 1 || DateTime.Now - h.Get("last_system_check", () => DateTime.MinValue) < ScanTime, h.Get("last_scan", () => 0u), n, cur, cur);
        }
        private static void Remove(Host h, IEnumerable<string> names) { var n = names.ToList(); Findings(h).RemoveAll(f => n.Contains(f.file_name)); }

        public void call_add_white_domain_async(string[] hids, string[] domains, object user_param = null)
            { Rpc.Post(hids, h => { var l = h.List<string>("white_domains"); l.AddRange((domains ?? new string[0]).Where(d => !l.Contains(d)).Distinct()); }, e => add_white_domain_end?.Invoke(e, user_param)); }
        public void call_del_white_domain_async(string[] hids, string[] domains, object user_param = null)
            { Rpc.Post(hids, h => h.List<string>("white_domains").RemoveAll(d => (domains ?? new string[0]).Contains(d)), e => del_white_domain_end?.Invoke(e, user_param)); }
        public void call_fix_items_async(string[] hids, WebScanFileInfo[] items, object user_param = null)
            { Rpc.Post(hids, h => Remove(h, (items ?? new WebScanFileInfo[0]).Select(i => i.file_name)), e => fix_items_end?.Invoke(e, user_param)); }
        public void call_get_scan_status_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, Status, r => get_scan_status?.Invoke(r.Item1, r.Item2, r.Item3, r.Item4, r.Item5, ECR.OK, user_param), e => get_scan_status_end?.Invoke(e, user_param)); }
        public void call_ignore2_async(string[] hids, WebScanFileInfo2[] items, object user_param = null)
            { Rpc.Post(hids, h => Remove(h, (items ?? new WebScanFileInfo2[0]).Select(i => Encoding.UTF8.GetString(i.file_name ?? new byte[0]))), e => ignore2_end?.Invoke(e, user_param)); }
        public void call_ls_white_domain_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<string>("white_domains").ToArray(), r => ls_white_domain?.Invoke(r, ECR.OK, user_param), e => ls_white_domain_end?.Invoke(e, user_param)); }
        public void call_preview_start_scan_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => (true, (uint)Findings(h).Count), r => preview_start_scan?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => preview_start_scan_end?.Invoke(e, user_param)); }
        public void call_start_scan2_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => { h.Set("scan_started", DateTime.Now); h.Set("last_scan", (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds); }, e => start_scan2_end?.Invoke(e, user_param)); }
    }
}
