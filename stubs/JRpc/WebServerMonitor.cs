// Stand-in for the agent RPC library, namespace JRpc.WebServerMonitor (web site / IIS pool monitoring):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.WebServerMonitor
{
    public delegate void get_iis_app_pool_alarm_config_delegate(MonitorIIsAppPoolConf[] conf, ECR ec, object user_param);
    public delegate void get_iis_app_pool_alarm_config_end_delegate(ECR ec, object user_param);
    public delegate void get_iis_app_pool_status_delegate(MonitorIIsAppPool[] app_pools, ECR ec, object user_param);
    public delegate void get_iis_app_pool_status_end_delegate(ECR ec, object user_param);
    public delegate void get_web_monitor_power_delegate(bool power, ECR ec, object user_param);
    public delegate void get_web_monitor_power_end_delegate(ECR ec, object user_param);
    public delegate void get_websites_alarm_config2_delegate(MonitorWebBaseConf[] conf, ECR ec, object user_param);
    public delegate void get_websites_alarm_config2_end_delegate(ECR ec, object user_param);
    public delegate void get_websites_alarm_connections_delegate(uint connections, uint power, ECR ec, object user_param);
    public delegate void get_websites_alarm_connections_end_delegate(ECR ec, object user_param);
    public delegate void get_websites_connections_delegate(uint connections, ECR ec, object user_param);
    public delegate void get_websites_connections_end_delegate(ECR ec, object user_param);
    public delegate void get_websites_status2_delegate(MonitorWebBase[] websites, ECR ec, object user_param);
    public delegate void get_websites_status2_end_delegate(ECR ec, object user_param);
    public delegate void set_iis_app_pool_alarm_config_end_delegate(ECR ec, object user_param);
    public delegate void set_web_monitor_power_end_delegate(ECR ec, object user_param);
    public delegate void set_websites_alarm_config2_end_delegate(ECR ec, object user_param);
    public delegate void set_websites_alarm_connections_end_delegate(ECR ec, object user_param);

    public class MonitorIIsAppPool
    {
        public string name { get; set; }
        public uint cpu_usage { get; set; }
        public long mem_used { get; set; }
    }
    public class MonitorIIsAppPoolConf
    {
        public string name { get; set; }
        public bool power { get; set; }
        public uint alarm_method { get; set; }
        public uint max_cpu_usage { get; set; }
        public long max_mem_used { get; set; }
    }
    public class MonitorWebBase
    {
        public string name { get; set; }
        public uint request_per { get; set; }
        public uint today_pv { get; set; }
        public long net_in_per { get; set; }
        public long net_in_total { get; set; }
        public long net_out_per { get; set; }
        public long net_out_total { get; set; }
    }
    public class MonitorWebBaseConf
    {
        public string name { get; set; }
        public bool power { get; set; }
        public uint alarm_method { get; set; }
        public uint max_request_per { get; set; }
        public uint max_net_in_per { get; set; }
        public uint max_net_out_per { get; set; }
        public uint max_connections { get; set; }
    }

    public class WebServerMonitor
    {
        public event get_iis_app_pool_alarm_config_delegate get_iis_app_pool_alarm_config;
        public event get_iis_app_pool_alarm_config_end_delegate get_iis_app_pool_alarm_config_end;
        public event get_iis_app_pool_status_delegate get_iis_app_pool_status;
        public event get_iis_app_pool_status_end_delegate get_iis_app_pool_status_end;
        public event get_web_monitor_power_delegate get_web_monitor_power;
        public event get_web_monitor_power_end_delegate get_web_monitor_power_end;
        public event get_websites_alarm_config2_delegate get_websites_alarm_config2;
        public event get_websites_alarm_config2_end_delegate get_websites_alarm_config2_end;
        public event get_websites_alarm_connections_delegate get_websites_alarm_connections;
        public event get_websites_alarm_connections_end_delegate get_websites_alarm_connections_end;
        public event get_websites_connections_delegate get_websites_connections;
        public event get_websites_connections_end_delegate get_websites_connections_end;
        public event get_websites_status2_delegate get_websites_status2;
        public event get_websites_status2_end_delegate get_websites_status2_end;
        public event set_iis_app_pool_alarm_config_end_delegate set_iis_app_pool_alarm_config_end;
        public event set_web_monitor_power_end_delegate set_web_monitor_power_end;
        public event set_websites_alarm_config2_end_delegate set_websites_alarm_config2_end;
        public event set_websites_alarm_connections_end_delegate set_websites_alarm_connections_end;

        // Sites, pools and their alarm settings are the stored lists (per web server type "mode"); no traffic is made up.
        private static void Put<T>(List<T> list, T[] items, Func<T, string> key)
        {
            foreach (var c in items ?? new T[0])
            {
                if (c == null || string.IsNullOrEmpty(key(c))) throw Rpc.Fail(ECR.INVALID_PARAM);
                list.RemoveAll(x => key(x) == key(c));
                list.Add(Rpc.Copy(c));
            }
        }

        public void call_get_iis_app_pool_alarm_config_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<MonitorIIsAppPoolConf>("iis_pool_conf").ToArray(), r => get_iis_app_pool_alarm_config?.Invoke(r, ECR.OK, user_param), e => get_iis_app_pool_alarm_config_end?.Invoke(e, user_param)); }
        public void call_get_iis_app_pool_status_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<MonitorIIsAppPool>("iis_pools").ToArray(), r => get_iis_app_pool_status?.Invoke(r, ECR.OK, user_param), e => get_iis_app_pool_status_end?.Invoke(e, user_param)); }
        public ECR call_get_iis_app_pool_status(string[] hids, System.Collections.Generic.List<MonitorIIsAppPool> app_pools)
            { return Rpc.Send(hids, h => h.List<MonitorIIsAppPool>("iis_pools").ToArray(), r => { app_pools?.AddRange(r); get_iis_app_pool_status?.Invoke(r, ECR.OK, null); }, e => get_iis_app_pool_status_end?.Invoke(e, null)); }
        public void call_get_web_monitor_power_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Get("web_monitor_power", () => false), r => get_web_monitor_power?.Invoke(r, ECR.OK, user_param), e => get_web_monitor_power_end?.Invoke(e, user_param)); }
        public void call_get_websites_alarm_config2_async(string[] hids, uint mode, object user_param = null)
            { Rpc.Post(hids, h => h.List<MonitorWebBaseConf>("site_conf_" + mode).ToArray(), r => get_websites_alarm_config2?.Invoke(r, ECR.OK, user_param), e => get_websites_alarm_config2_end?.Invoke(e, user_param)); }
        public void call_get_websites_alarm_connections_async(string[] hids, uint mode, object user_param = null)
            { Rpc.Post(hids, h => h.Get("site_alarm_connections_" + mode, () => (0u, 0u)), r => get_websites_alarm_connections?.Invoke(r.Item1, r.Item2, ECR.OK, user_param), e => get_websites_alarm_connections_end?.Invoke(e, user_param)); }
        public void call_get_websites_connections_async(string[] hids, uint mode, object user_param = null)
            { Rpc.Post(hids, h => h.Get("site_connections_" + mode, () => 0u), r => get_websites_connections?.Invoke(r, ECR.OK, user_param), e => get_websites_connections_end?.Invoke(e, user_param)); }
        public void call_get_websites_status2_async(string[] hids, uint mode, object user_param = null)
            { Rpc.Post(hids, h => h.List<MonitorWebBase>("sites_" + mode).ToArray(), r => get_websites_status2?.Invoke(r, ECR.OK, user_param), e => get_websites_status2_end?.Invoke(e, user_param)); }
        public void call_set_iis_app_pool_alarm_config_async(string[] hids, MonitorIIsAppPoolConf conf, object user_param = null)
            { Rpc.Post(hids, h => Put(h.List<MonitorIIsAppPoolConf>("iis_pool_conf"), new[] { conf }, x => x.name), e => set_iis_app_pool_alarm_config_end?.Invoke(e, user_param)); }
        public ECR call_set_iis_app_pool_alarm_configs(string[] hids, MonitorIIsAppPoolConf[] confs, bool flag)
            { return Rpc.Send(hids, h => Put(h.List<MonitorIIsAppPoolConf>("iis_pool_conf"), confs, x => x.name), null); }
        public void call_set_web_monitor_power_async(string[] hids, bool power, object user_param = null)
            { Rpc.Post(hids, h => h.Set("web_monitor_power", power), e => set_web_monitor_power_end?.Invoke(e, user_param)); }
        public void call_set_websites_alarm_config2_async(string[] hids, uint mode, MonitorWebBaseConf conf, object user_param = null)
            { Rpc.Post(hids, h => Put(h.List<MonitorWebBaseConf>("site_conf_" + mode), new[] { conf }, x => x.name), e => set_websites_alarm_config2_end?.Invoke(e, user_param)); }
        public ECR call_set_websites_alarm_configs2(string[] hids, uint mode, MonitorWebBaseConf[] confs, bool flag)
            { return Rpc.Send(hids, h => Put(h.List<MonitorWebBaseConf>("site_conf_" + mode), confs, x => x.name), null); }
        public void call_set_websites_alarm_connections_async(string[] hids, uint mode, uint max_connections, uint power, object user_param = null)
            { Rpc.Post(hids, h => h.Set("site_alarm_connections_" + mode, (max_connections, power)), e => set_websites_alarm_connections_end?.Invoke(e, user_param)); }
    }
}
