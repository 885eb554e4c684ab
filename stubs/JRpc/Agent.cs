// Stand-in for the security agent on each server: the hosts it knows (agent_hosts.json next to the
// assembly) and the state it keeps per host key (string.Join("|", hids)) for the RPC stand-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// The tests set up hosts and their stores directly.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("DormeDor.Tests")]

namespace JRpc
{
    /// <summary>One host of agent_hosts.json.</summary>
    internal sealed class HostInfo
    {
        public string address { get; set; }
        public int port { get; set; } = 5555;
        public string name { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public string password_again { get; set; }
        public uint os_type { get; set; }
        public string version { get; set; } = "1.0.0";
        public string installed { get; set; }
        /// <summary>False: the agent's protection drivers are not loaded (no zones, no IP blacklist driver).</summary>
        public bool drivers { get; set; } = true;
        /// <summary>False: an agent older than the v3 login-restrict calls (with domains); they answer NO_IMPL.</summary>
        public bool restrict_v3 { get; set; } = true;
        /// <summary>Optional starting state: key = store name, value = its JSON (see Host.Seed).</summary>
        public JObject seed { get; set; }

        /// <summary>The agent's machine id: a hash of its address, the same however the host is reached.</summary>
        public string MachineId
        {
            get
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(address + ":" + port))).Replace("-", "");
            }
        }
        /// <summary>Days since the agent was installed (installed: "yyyy-MM-dd").</summary>
        public uint ProtectDays { get { DateTime d; return DateTime.TryParse(installed, out d) && d < DateTime.Now ? (uint)(DateTime.Now - d).TotalDays : 0; } }

        public bool Loopback { get { return address == "127.0.0.1" || address == "::1" || string.Equals(address, "localhost", StringComparison.OrdinalIgnoreCase); } }
    }

    /// <summary>The state one agent keeps; callers lock it (Rpc does) while they read or change it.</summary>
    internal sealed class Host
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public readonly string Key;
        public readonly HostInfo Info;
        public Host(string key, HostInfo info) { this.Key = key; this.Info = info; }

        public bool Loopback { get { return this.Info.Loopback; } }
        public bool Windows { get { return this.Info.os_type == 0; } }

        /// <summary>The store named key, made on first use from the host's seed in the data file, else by init.</summary>
        public T Get<T>(string key, Func<T> init)
        {
            object v;
            if (!this.data.TryGetValue(key, out v))
            {
                JToken s = this.Info.seed == null ? null : this.Info.seed[key];
                v = s != null ? s.ToObject<T>() : init();
                this.data[key] = v;
            }
            return (T)v;
        }
        public void Set<T>(string key, T value) { this.data[key] = value; }
        public List<T> List<T>(string key) { return this.Get(key, () => new List<T>()); }
        public Dictionary<string, T> Map<T>(string key) { return this.Get(key, () => new Dictionary<string, T>()); }
        /// <summary>Per-host file store: remote path ("script/x.xml") -> bytes.</summary>
        public Dictionary<string, byte[]> Files { get { return this.Map<byte[]>("files"); } }
        private static string FileKey(string remote) { return (remote ?? "").Replace('\\', '/').TrimStart('/'); }
        public void WriteFile(string remote, byte[] data) { this.Files[FileKey(remote)] = (byte[])data.Clone(); }
        /// <summary>A stored file; a web-filter configuration the agent has not written yet is its empty document.</summary>
        public byte[] ReadFile(string remote)
        {
            byte[] data;
            string key = FileKey(remote);
            if (this.Files.TryGetValue(key, out data)) return data;
            string root = DataTransfer.WebConfigs.RootOfFile(key);
            if (root == null) throw Rpc.Fail(ECR.NOT_FOUND);
            return this.Files[key] = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<" + root + " />\n");
        }
        /// <summary>Live figures are only read for a loopback host.</summary>
        public void RequireLoopback() { if (!this.Loopback) throw Rpc.NoImpl(); }
    }

    internal static class Agent
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, Host> hosts = new Dictionary<string, Host>();
        private static List<HostInfo> known;

        /// <summary>Path of a data file shipped next to the assembly.</summary>
        internal static string DataFile(string name)
        {
            string dir = Path.GetDirectoryName(typeof(Agent).Assembly.Location);
            string p = Path.Combine(dir ?? "", name);
            return File.Exists(p) ? p : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        internal static List<HostInfo> Known
        {
            get
            {
                lock (sync)
                {
                    if (known == null)
                    {
                        string p = DataFile("agent_hosts.json");
                        known = File.Exists(p) ? JObject.Parse(File.ReadAllText(p))["hosts"].ToObject<List<HostInfo>>() : new List<HostInfo>();
                    }
                    return known;
                }
            }
        }

        /// <summary>The host an address "tcp:addr:port" (or "addr:port") names; null when unknown.</summary>
        internal static HostInfo Lookup(string hid)
        {
            if (string.IsNullOrEmpty(hid)) return null;
            string[] p = hid.Split(':');
            if (p[0] == "tcp") p = p.Skip(1).ToArray();
            if (p.Length == 0 || p.Length > 2) return null;
            int port = 5555;
            if (p.Length == 2 && !int.TryParse(p[1], out port)) return null;
            string addr = p[0].Trim('[', ']');
            return Known.FirstOrDefault(h => h.port == port && (string.Equals(h.address, addr, StringComparison.OrdinalIgnoreCase)
                || string.Equals(h.name, addr, StringComparison.OrdinalIgnoreCase)
                || (h.Loopback && new HostInfo { address = addr }.Loopback)));
        }

        /// <summary>The connected host the hids name: a direct address, or [cloud address, session] of a
        /// server the cloud-centre stand-in lists; null when not connected.</summary>
        internal static Host Find(string[] hids)
        {
            if (hids == null || hids.Length == 0 || string.IsNullOrEmpty(hids[hids.Length - 1])) return null;
            HostInfo info = hids.Length == 1 ? Lookup(hids[0]) : hids.Length == 2 ? Lookup(CloudCenter.AddressOfSession(hids[1])) : null;
            if (info == null) return null;
            string key = string.Join("|", hids);
            lock (sync)
            {
                Host h;
                if (!hosts.TryGetValue(key, out h)) hosts[key] = h = new Host(key, info);
                return h;
            }
        }
    }
}
