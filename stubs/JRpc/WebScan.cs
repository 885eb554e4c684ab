// Stand-in for the agent RPC library, namespace JRpc.WebScan (web-shell scan):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.WebScan
{
    public delegate void add_white_domain_end_delegate(ECR ec, object user_param);
    public delegate void del_white_domain_end_delegate(ECR ec, object user_param);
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
        public event get_scan_status_delegate get_scan_status;
        public event get_scan_status_end_delegate get_scan_status_end;
        public event ls_white_domain_delegate ls_white_domain;
        public event ls_white_domain_end_delegate ls_white_domain_end;
        public event preview_start_scan_delegate preview_start_scan;
        public event preview_start_scan_end_delegate preview_start_scan_end;

        public void call_add_white_domain_async(string[] hids, string[] domains, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => add_white_domain_end?.Invoke(e, user_param)); }
        public void call_del_white_domain_async(string[] hids, string[] domains, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => del_white_domain_end?.Invoke(e, user_param)); }
        public void call_fix_items_async(string[] hids, WebScanFileInfo[] items, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), null); }
        public void call_get_scan_status_async(string[] hids, object user_param = null)
            { Rpc.Post<(bool, uint, uint, uint, uint)>(hids, h => throw Rpc.NoImpl(), r => get_scan_status?.Invoke(r.Item1, r.Item2, r.Item3, r.Item4, r.Item5, ECR.OK, user_param), e => get_scan_status_end?.Invoke(e, user_param)); }
        public void call_ignore2_async(string[] hids, WebScanFileInfo2[] items, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), null); }
        public void call_ls_white_domain_async(string[] hids, object user_param = null)
            { Rpc.Post<string[]>(hids, h => throw Rpc.NoImpl(), r => ls_white_domain?.Invoke(r, ECR.OK, user_param), e => ls_white_domain_end?.Invoke(e, user_param)); }
        public void call_preview_start_scan_async(string[] hids, object user_param = null)
            { Rpc.Post<(bool, uint)>(hids, h => throw Rpc.NoImpl(), r => preview_start_scan?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => preview_start_scan_end?.Invoke(e, user_param)); }
        public void call_start_scan2_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), null); }
    }
}
