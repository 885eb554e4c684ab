// Stand-in for the agent RPC library, namespace JRpc.Vulfix (system patches):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.Vulfix
{
    public delegate void getCurrentState_delegate(uint state, ECR ec, object user_param);
    public delegate void getCurrentState_end_delegate(ECR ec, object user_param);
    public delegate void getExpiredVuls_delegate(SysVul[] vuls, ECR ec, object user_param);
    public delegate void getExpiredVuls_end_delegate(ECR ec, object user_param);
    public delegate void getIgnoredVuls_delegate(SysVul[] vuls, ECR ec, object user_param);
    public delegate void getIgnoredVuls_end_delegate(ECR ec, object user_param);
    public delegate void getInstalledVuls_delegate(InstalledVul[] vuls, ECR ec, object user_param);
    public delegate void getInstalledVuls_end_delegate(ECR ec, object user_param);
    public delegate void getReplacedVuls_delegate(ReplacedVul[] vuls, ECR ec, object user_param);
    public delegate void getReplacedVuls_end_delegate(ECR ec, object user_param);
    public delegate void getSysVuls_delegate(SysVul[] vuls, ECR ec, object user_param);
    public delegate void getSysVuls_end_delegate(ECR ec, object user_param);
    public delegate void ignoreVuls_end_delegate(ECR ec, object user_param);
    public delegate void repairVuls_delegate(ProcessState state, ECR ec, object user_param);
    public delegate void repairVuls_end_delegate(ECR ec, object user_param);
    public delegate void scanVul_end_delegate(ECR ec, object user_param);

    public class SysVul
    {
        public uint nID { get; set; }
        public string strName { get; set; }
        public string strDownUrl { get; set; }
        public string strWebPage { get; set; }
        public uint nPatchSize { get; set; }
        public uint nLevel { get; set; }
        public string strPubDate { get; set; }
        public string strDesc { get; set; }
    }
    public class InstalledVul
    {
        public uint nID { get; set; }
        public string strName { get; set; }
        public string strInstallDate { get; set; }
    }
    public class ReplacedVul
    {
        public uint nID { get; set; }
        public string strName { get; set; }
        public string strReplaceBy { get; set; }
    }
    public class ProcessState
    {
        public uint kbid { get; set; }
        public uint statusType { get; set; }
        public uint param1 { get; set; }
    }

    public class Vulfix
    {
        public event getCurrentState_delegate getCurrentState;
        public event getCurrentState_end_delegate getCurrentState_end;
        public event getExpiredVuls_delegate getExpiredVuls;
        public event getExpiredVuls_end_delegate getExpiredVuls_end;
        public event getIgnoredVuls_delegate getIgnoredVuls;
        public event getIgnoredVuls_end_delegate getIgnoredVuls_end;
        public event getInstalledVuls_delegate getInstalledVuls;
        public event getInstalledVuls_end_delegate getInstalledVuls_end;
        public event getReplacedVuls_delegate getReplacedVuls;
        public event getReplacedVuls_end_delegate getReplacedVuls_end;
        public event getSysVuls_delegate getSysVuls;
        public event getSysVuls_end_delegate getSysVuls_end;
        public event ignoreVuls_end_delegate ignoreVuls_end;
        public event repairVuls_delegate repairVuls;
        public event repairVuls_end_delegate repairVuls_end;
        public event scanVul_end_delegate scanVul_end;

        // Patch lists per host (from the data file); ignoring moves patches between lists, and a repair, in memory only,
        // reports download and install progress and moves the patch to the installed list.
        // Engine state per host: 0 no scan data yet, 1 scanned, 3 repaired, 5 ignored (the client's eVulEngineState).
        private static void State(Host h, uint state) { h.Set("vul_engine_state", state); }
        private static void Move(List<SysVul> from, List<SysVul> to, uint[] ids)
        {
            foreach (var v in from.Where(v => (ids ?? new uint[0]).Contains(v.nID)).ToList()) { from.Remove(v); to.Add(v); }
        }
        private static ProcessState[] Repair(Host h, uint[] ids)
        {
            var sys = h.List<SysVul>("vuls");
            var states = new List<ProcessState>();
            if ((ids ?? new uint[0]).Any(id => !sys.Any(x => x.nID == id))) throw Rpc.Fail(ECR.NOT_FOUND);
            foreach (uint id in ids ?? new uint[0])
            {
                SysVul v = sys.FirstOrDefault(x => x.nID == id);
                foreach (var st in new[] { 3u, 4u, 5u, 7u, 9u }) // DownloadBegin, DownloadProcess, DownloadEnd, InstallBegin, InstallEnd
                    states.Add(new ProcessState { kbid = id, statusType = st, param1 = st == 4 ? v.nPatchSize : 0 });
                sys.Remove(v);
                h.List<InstalledVul>("vuls_installed").Add(new InstalledVul { nID = v.nID, strName = v.strName, strInstallDate = DateTime.Now.ToString("yyyy-MM-dd") });
            }
            State(h, 3);
            return states.ToArray();
        }

        public void call_getCurrentState_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Get("vul_engine_state", () => 0u), r => getCurrentState?.Invoke(r, ECR.OK, user_param), e => getCurrentState_end?.Invoke(e, user_param)); }
        public void call_getExpiredVuls_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<SysVul>("vuls_expired").ToArray(), r => getExpiredVuls?.Invoke(r, ECR.OK, user_param), e => getExpiredVuls_end?.Invoke(e, user_param)); }
        public void call_getIgnoredVuls_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<SysVul>("vuls_ignored").ToArray(), r => getIgnoredVuls?.Invoke(r, ECR.OK, user_param), e => getIgnoredVuls_end?.Invoke(e, user_param)); }
        public void call_getInstalledVuls_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<InstalledVul>("vuls_installed").ToArray(), r => getInstalledVuls?.Invoke(r, ECR.OK, user_param), e => getInstalledVuls_end?.Invoke(e, user_param)); }
        public void call_getReplacedVuls_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<ReplacedVul>("vuls_replaced").ToArray(), r => getReplacedVuls?.Invoke(r, ECR.OK, user_param), e => getReplacedVuls_end?.Invoke(e, user_param)); }
        public void call_getSysVuls_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.List<SysVul>("vuls").ToArray(), r => getSysVuls?.Invoke(r, ECR.OK, user_param), e => getSysVuls_end?.Invoke(e, user_param)); }
        public void call_ignoreVuls_async(string[] hids, uint[] ids, bool ignore, object user_param = null)
            { Rpc.Post(hids, h => { Move(h.List<SysVul>(ignore ? "vuls" : "vuls_ignored"), h.List<SysVul>(ignore ? "vuls_ignored" : "vuls"), ids); State(h, 5); }, e => ignoreVuls_end?.Invoke(e, user_param)); }
        public void call_repairVuls_async(string[] hids, uint[] ids, uint[] ids2, object user_param = null)
            { Rpc.Post(hids, h => Repair(h, ids), r => Array.ForEach(r, st => repairVuls?.Invoke(st, ECR.OK, user_param)), e => repairVuls_end?.Invoke(e, user_param)); }
        public void call_scanVul_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => State(h, 1), e => scanVul_end?.Invoke(e, user_param)); }
    }
}
