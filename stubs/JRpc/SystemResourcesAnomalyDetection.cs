// Stand-in for the agent RPC library, namespace JRpc.SystemResourcesAnomalyDetection (CPU/memory/network/disk figures and alarm configs):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.SystemResourcesAnomalyDetection
{
    public delegate void get_cpu_conf_info_delegate(CpuAlarmConfig cpu_conf, ECR ec, object user_param);
    public delegate void get_cpu_conf_info_end_delegate(ECR ec, object user_param);
    public delegate void get_cur_cpu_state_delegate(uint cpu_usage, ECR ec, object user_param);
    public delegate void get_cur_cpu_state_end_delegate(ECR ec, object user_param);
    public delegate void get_cur_disk_state_delegate(DiskViewDataInfo[] disk_info, ECR ec, object user_param);
    public delegate void get_cur_disk_state_end_delegate(ECR ec, object user_param);
    public delegate void get_cur_mem_state_delegate(MemViewDataInfo mem_info, ECR ec, object user_param);
    public delegate void get_cur_mem_state_end_delegate(ECR ec, object user_param);
    public delegate void get_cur_net_state_delegate(NetViewDataInfo net_info, ECR ec, object user_param);
    public delegate void get_cur_net_state_end_delegate(ECR ec, object user_param);
    public delegate void get_disk_conf_info_delegate(DiskAlarmConfig[] disk_conf, ECR ec, object user_param);
    public delegate void get_disk_conf_info_end_delegate(ECR ec, object user_param);
    public delegate void get_mem_conf_info_delegate(MemAlarmConfig mem_conf, ECR ec, object user_param);
    public delegate void get_mem_conf_info_end_delegate(ECR ec, object user_param);
    public delegate void get_net_conf_info_delegate(NetAlarmConfig net_conf, ECR ec, object user_param);
    public delegate void get_net_conf_info_end_delegate(ECR ec, object user_param);
    public delegate void set_cpu_conf_info_end_delegate(ECR ec, object user_param);
    public delegate void set_disk_conf_info_end_delegate(ECR ec, object user_param);
    public delegate void set_mem_conf_info_end_delegate(ECR ec, object user_param);
    public delegate void set_net_conf_info_end_delegate(ECR ec, object user_param);

    /// <summary>The CPU and the memory alarm rule: usage above max_used % for duration seconds.</summary>
    public class UsageAlarmConfig
    {
        public bool power { get; set; }
        public uint alarm_method { get; set; }
        public uint alarm_interval { get; set; }
        public uint sampling_interval { get; set; }
        public uint duration { get; set; }
        public uint max_used { get; set; }
    }
    public class CpuAlarmConfig : UsageAlarmConfig { }
    public class DiskAlarmConfig
    {
        public string device_id { get; set; }
        public bool power { get; set; }
        public uint alarm_method { get; set; }
        public uint alarm_interval { get; set; }
        public uint sampling_interval { get; set; }
        public uint threshold { get; set; }
    }
    public class DiskViewDataInfo
    {
        public string device_id { get; set; }
        public string desc { get; set; }
        public string fs_type { get; set; }
        public long total_bytes_size { get; set; }
        public long free_bytes_size { get; set; }
    }
    public class MemAlarmConfig : UsageAlarmConfig { }
    public class MemViewDataInfo
    {
        public long total_bytes_size { get; set; }
        public long free_bytes_size { get; set; }
    }
    public class NetViewDataInfo
    {
        public long up_flow { get; set; }
        public long down_flow { get; set; }
    }
    public class NetAlarmConfig
    {
        public bool power { get; set; }
        public uint alarm_method { get; set; }
        public uint alarm_interval { get; set; }
        public uint sampling_interval { get; set; }
        public uint duration { get; set; }
        public uint up_threshold { get; set; }
        public uint down_threshold { get; set; }
    }

    public class SystemResourcesAnomalyDetection
    {
        public event get_cpu_conf_info_delegate get_cpu_conf_info;
        public event get_cpu_conf_info_end_delegate get_cpu_conf_info_end;
        public event get_cur_cpu_state_delegate get_cur_cpu_state;
        public event get_cur_cpu_state_end_delegate get_cur_cpu_state_end;
        public event get_cur_disk_state_delegate get_cur_disk_state;
        public event get_cur_disk_state_end_delegate get_cur_disk_state_end;
        public event get_cur_mem_state_delegate get_cur_mem_state;
        public event get_cur_mem_state_end_delegate get_cur_mem_state_end;
        public event get_cur_net_state_delegate get_cur_net_state;
        public event get_cur_net_state_end_delegate get_cur_net_state_end;
        public event get_disk_conf_info_delegate get_disk_conf_info;
        public event get_disk_conf_info_end_delegate get_disk_conf_info_end;
        public event get_mem_conf_info_delegate get_mem_conf_info;
        public event get_mem_conf_info_end_delegate get_mem_conf_info_end;
        public event get_net_conf_info_delegate get_net_conf_info;
        public event get_net_conf_info_end_delegate get_net_conf_info_end;
        public event set_cpu_conf_info_end_delegate set_cpu_conf_info_end;
        public event set_disk_conf_info_end_delegate set_disk_conf_info_end;
        public event set_mem_conf_info_end_delegate set_mem_conf_info_end;
        public event set_net_conf_info_end_delegate set_net_conf_info_end;

        private static void SetDisk(Host h, DiskAlarmConfig conf)
        {
            if (string.IsNullOrEmpty(conf?.device_id)) throw Rpc.Fail(ECR.INVALID_PARAM);
            var l = h.List<DiskAlarmConfig>("disk_conf");
            l.RemoveAll(x => x.device_id == conf.device_id);
            l.Add(Rpc.Copy(conf));
        }

        public void call_get_cpu_conf_info_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Get("cpu_conf", () => new CpuAlarmConfig()), r => get_cpu_conf_info?.Invoke(r, ECR.OK, user_param), e => get_cpu_conf_info_end?.Invoke(e, user_param)); }
        public void call_get_cur_cpu_state_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => { h.RequireLoopback(); return Local.Cpu(); }, r => get_cur_cpu_state?.Invoke(r, ECR.OK, user_param), e => get_cur_cpu_state_end?.Invoke(e, user_param)); }
        public void call_get_cur_disk_state_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => { h.RequireLoopback(); return Local.Drives().Select(d => new DiskViewDataInfo { device_id = d.Name.TrimEnd((char)92), desc = d.VolumeLabel, fs_type = d.DriveFormat, total_bytes_size = d.TotalSize, free_bytes_size = d.AvailableFreeSpace }).ToArray(); }, r => get_cur_disk_state?.Invoke(r, ECR.OK, user_param), e => get_cur_disk_state_end?.Invoke(e, user_param)); }
        public void call_get_cur_mem_state_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => { h.RequireLoopback(); long t, f; Local.Memory(out t, out f); return new MemViewDataInfo { total_bytes_size = t, free_bytes_size = f }; }, r => get_cur_mem_state?.Invoke(r, ECR.OK, user_param), e => get_cur_mem_state_end?.Invoke(e, user_param)); }
        public void call_get_cur_net_state_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => { h.RequireLoopback(); long u, d; Local.Network(out u, out d); return new NetViewDataInfo { up_flow = u, down_flow = d }; }, r => get_cur_net_state?.Invoke(r, ECR.OK, user_param), e => get_cur_net_state_end?.Invoke(e, user_param)); }
        public void call_get_disk_conf_info_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<DiskAlarmConfig>("disk_conf").ToArray(), r => get_disk_conf_info?.Invoke(r, ECR.OK, user_param), e => get_disk_conf_info_end?.Invoke(e, user_param)); }
        public void call_get_mem_conf_info_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Get("mem_conf", () => new MemAlarmConfig()), r => get_mem_conf_info?.Invoke(r, ECR.OK, user_param), e => get_mem_conf_info_end?.Invoke(e, user_param)); }
        public void call_get_net_conf_info_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Get("net_conf", () => new NetAlarmConfig()), r => get_net_conf_info?.Invoke(r, ECR.OK, user_param), e => get_net_conf_info_end?.Invoke(e, user_param)); }
        public void call_set_cpu_conf_info_async(string[] hids, CpuAlarmConfig conf, object user_param = null)
            { Rpc.Post(hids, h => h.Set("cpu_conf", Rpc.Copy(conf)), e => set_cpu_conf_info_end?.Invoke(e, user_param)); }
        public void call_set_disk_conf_info_async(string[] hids, DiskAlarmConfig conf, object user_param = null)
            { Rpc.Post(hids, h => SetDisk(h, conf), e => set_disk_conf_info_end?.Invoke(e, user_param)); }
        public ECR call_set_disk_conf_info(string[] hids, DiskAlarmConfig conf, bool flag, object user_param = null)
            { return Rpc.Send(hids, h => SetDisk(h, conf), e => set_disk_conf_info_end?.Invoke(e, user_param)); }
        public void call_set_mem_conf_info_async(string[] hids, MemAlarmConfig conf, object user_param = null)
            { Rpc.Post(hids, h => h.Set("mem_conf", Rpc.Copy(conf)), e => set_mem_conf_info_end?.Invoke(e, user_param)); }
        public void call_set_net_conf_info_async(string[] hids, NetAlarmConfig conf, object user_param = null)
            { Rpc.Post(hids, h => h.Set("net_conf", Rpc.Copy(conf)), e => set_net_conf_info_end?.Invoke(e, user_param)); }
    }
}
