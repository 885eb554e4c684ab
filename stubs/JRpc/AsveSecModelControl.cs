// Stand-in for the agent RPC library, namespace JRpc.AsveSecModelControl (anti-tamper rules and protection zones):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.AsveSecModelControl
{
    public delegate void add_anti_tamper_new_rule_delegate(ECR ec, object user_param);
    public delegate void add_anti_tamper_new_rule_end_delegate(ECR ec, object user_param);
    public delegate void add_subjects_in_zone_end_delegate(ECR ec, object user_param);
    public delegate void del_anti_tamper_rule_end_delegate(ECR ec, object user_param);
    public delegate void delete_subjects_in_zone_end_delegate(ECR ec, object user_param);
    public delegate void get_anti_tamper_new_rules_delegate(WebAntiTamperNewInfo[] rules, ECR ec, object user_param);
    public delegate void get_anti_tamper_new_rules_end_delegate(ECR ec, object user_param);
    public delegate void query_all_anti_fileup_info_delegate(WebAntiFileUpInfo[] fileup_rules, ECR ec, object user_param);
    public delegate void query_all_anti_fileup_info_end_delegate(ECR ec, object user_param);
    public delegate void query_all_zones_delegate(ZoneInfo[] zones, ECR ec, object user_param);
    public delegate void query_all_zones_end_delegate(ECR ec, object user_param);
    public delegate void query_subjects_in_zone_delegate(string[] subjects, ECR ec, object user_param);
    public delegate void query_subjects_in_zone_end_delegate(ECR ec, object user_param);
    public delegate void query_zone_enable_delegate(bool is_enabled, ECR ec, object user_param);
    public delegate void query_zone_enable_end_delegate(ECR ec, object user_param);
    public delegate void set_zone_enabled_end_delegate(ECR ec, object user_param);

    public class WebAntiFileUpInfo
    {
        public string path { get; set; }
    }
    public class WebAntiTamperNewInfo
    {
        public string protect_path { get; set; }
        public string[] except_path { get; set; }
        public bool is_open { get; set; }
        public bool is_allow_create { get; set; }
        public bool is_allow_delete { get; set; }
        public string reserve3 { get; set; }
    }
    public class ZoneInfo { }

    public class AsveSecModelControl
    {
        public event add_anti_tamper_new_rule_delegate add_anti_tamper_new_rule;
        public event add_anti_tamper_new_rule_end_delegate add_anti_tamper_new_rule_end;
        public event add_subjects_in_zone_end_delegate add_subjects_in_zone_end;
        public event del_anti_tamper_rule_end_delegate del_anti_tamper_rule_end;
        public event delete_subjects_in_zone_end_delegate delete_subjects_in_zone_end;
        public event get_anti_tamper_new_rules_delegate get_anti_tamper_new_rules;
        public event get_anti_tamper_new_rules_end_delegate get_anti_tamper_new_rules_end;
        public event query_all_anti_fileup_info_delegate query_all_anti_fileup_info;
        public event query_all_anti_fileup_info_end_delegate query_all_anti_fileup_info_end;
        public event query_all_zones_delegate query_all_zones;
        public event query_all_zones_end_delegate query_all_zones_end;
        public event query_subjects_in_zone_delegate query_subjects_in_zone;
        public event query_subjects_in_zone_end_delegate query_subjects_in_zone_end;
        public event query_zone_enable_delegate query_zone_enable;
        public event query_zone_enable_end_delegate query_zone_enable_end;
        public event set_zone_enabled_end_delegate set_zone_enabled_end;

        // Zones 1 (self protection), 2 (OS hardening), 3 (file anti-tamper) and 4 (file monitor) exist where the agent's drivers are loaded.
        private static Dictionary<string, bool> Zones(Host h) { return h.Get("zones", () => h.Info.drivers ? new Dictionary<string, bool> { { "1", false }, { "2", false }, { "3", false }, { "4", false } } : new Dictionary<string, bool>()); }
        private static string Zone(Host h, uint zone_id) { if (!Zones(h).ContainsKey(zone_id.ToString())) throw Rpc.Fail(ECR.NOT_FOUND); return zone_id.ToString(); }
        private static List<string> Subjects(Host h, uint zone_id) { return h.List<string>("zone_subjects_" + Zone(h, zone_id)); }
        private static List<WebAntiTamperNewInfo> Rules(Host h) { return h.List<WebAntiTamperNewInfo>("anti_tamper_rules"); }

        public void call_add_anti_tamper_new_rule_async(string[] hids, WebAntiTamperNewInfo rule, object user_param = null)
            { Rpc.Post<bool>(hids, h => { if (string.IsNullOrEmpty(rule?.protect_path)) throw Rpc.Fail(ECR.INVALID_PARAM); Rules(h).RemoveAll(x => x.protect_path == rule.protect_path); Rules(h).Add(Rpc.Copy(rule)); return true; }, r => add_anti_tamper_new_rule?.Invoke(ECR.OK, user_param), e => add_anti_tamper_new_rule_end?.Invoke(e, user_param)); }
        public void call_add_subjects_in_zone_async(string[] hids, uint zone_id, string[] subjects, object user_param = null)
            { Rpc.Post(hids, h => { var l = Subjects(h, zone_id); l.AddRange((subjects ?? new string[0]).Where(x => !l.Contains(x))); }, e => add_subjects_in_zone_end?.Invoke(e, user_param)); }
        public void call_del_anti_tamper_rule_async(string[] hids, string protect_path, object user_param = null)
            { Rpc.Post(hids, h => { if (protect_path == "*") Rules(h).Clear(); else if (Rules(h).RemoveAll(x => x.protect_path == protect_path) == 0) throw Rpc.Fail(ECR.NOT_FOUND); }, e => del_anti_tamper_rule_end?.Invoke(e, user_param)); }
        public void call_delete_subjects_in_zone_async(string[] hids, uint zone_id, string[] subjects, object user_param = null)
            { Rpc.Post(hids, h => Subjects(h, zone_id).RemoveAll(x => (subjects ?? new string[0]).Contains(x)), e => delete_subjects_in_zone_end?.Invoke(e, user_param)); }
        public void call_get_anti_tamper_new_rules_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => Rules(h).ToArray(), r => get_anti_tamper_new_rules?.Invoke(r, ECR.OK, user_param), e => get_anti_tamper_new_rules_end?.Invoke(e, user_param)); }
        public void call_query_all_anti_fileup_info_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<WebAntiFileUpInfo>("anti_fileup_info").ToArray(), r => query_all_anti_fileup_info?.Invoke(r, ECR.OK, user_param), e => query_all_anti_fileup_info_end?.Invoke(e, user_param)); }
        public void call_query_all_zones_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => Zones(h).Keys.Select(k => new ZoneInfo()).ToArray(), r => query_all_zones?.Invoke(r, ECR.OK, user_param), e => query_all_zones_end?.Invoke(e, user_param)); }
        public void call_query_subjects_in_zone_async(string[] hids, uint zone_id, object user_param = null)
            { Rpc.Post(hids, h => Subjects(h, zone_id).ToArray(), r => query_subjects_in_zone?.Invoke(r, ECR.OK, user_param), e => query_subjects_in_zone_end?.Invoke(e, user_param)); }
        public void call_query_zone_enable_async(string[] hids, uint zone_id, object user_param = null)
            { Rpc.Post(hids, h => Zones(h)[Zone(h, zone_id)], r => query_zone_enable?.Invoke(r, ECR.OK, user_param), e => query_zone_enable_end?.Invoke(e, user_param)); }
        public void call_set_zone_enabled_async(string[] hids, uint zone_id, bool enabled, object user_param = null)
            { Rpc.Post(hids, h => { Zones(h)[Zone(h, zone_id)] = enabled; }, e => set_zone_enabled_end?.Invoke(e, user_param)); }
    }
}
