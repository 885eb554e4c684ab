// Stand-in for the cloud centre: its login (LoginCloudBase.start_login_cloud) and its web API
// (https://{center}/client/{api}, body "message=<urlencoded base64 JSON>", reply {errorcode, errormeg, data}).
// The centre address, accounts, their groups and servers come from cloud_accounts.json next to the
// assembly; groups and servers are then kept in memory, so changes show in the next list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JRpc
{
    internal static class CloudCenter
    {
        private sealed class Group { public string id, name; }
        private sealed class Server { public string host, name, group; }
        private sealed class Account
        {
            public string userid, password, lastLoginIp = "", lastLoginTime = "";
            public uint platformType;
            public List<string> rights = new List<string>();
            public List<Group> groups = new List<Group>();
            public List<Server> servers = new List<Server>();
        }

        private static readonly object sync = new object();
        private static string center, agent_port;
        private static List<Account> accounts;
        private static readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private static readonly List<JToken> messages = new List<JToken>();
        // APIs that take no token: feedback, client error reports and operation logs (sent in single login mode too).
        private static readonly string[] open_apis = { "leavemsg", "AddWinClientExceptionLog", "client_error_log", "uploadOperationLog" };

        private static void Load()
        {
            if (accounts != null) return;
            string p = Agent.DataFile("cloud_accounts.json");
            JObject o = File.Exists(p) ? JObject.Parse(File.ReadAllText(p)) : new JObject();
            center = (string)o["center"] ?? "";
            agent_port = (string)o["agent_port"] ?? "5555";
            accounts = (o["accounts"] ?? new JArray()).ToObject<List<Account>>();
        }

        /// <summary>The cloud-centre address the data file names (host or host:port).</summary>
        internal static string Center { get { lock (sync) { Load(); return center; } } }

        /// <summary>Whether a URL is on the cloud-centre address.</summary>
        internal static bool Handles(string url)
        {
            Uri u;
            return !string.IsNullOrEmpty(Center) && Uri.TryCreate(url, UriKind.Absolute, out u)
                && (string.Equals(u.Host, Center, StringComparison.OrdinalIgnoreCase) || string.Equals(u.Authority, Center, StringComparison.OrdinalIgnoreCase));
        }

        private static string Session(Account a, Server s)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(a.userid + "|" + s.host))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>Agent address ("tcp:addr:port") of the server a session names; null when unknown.</summary>
        internal static string AddressOfSession(string session)
        {
            lock (sync)
            {
                Load();
                foreach (var a in accounts) foreach (var s in a.servers) if (Session(a, s) == session) return "tcp:" + s.host;
                return null;
            }
        }

        /// <summary>Cloud login: on success the login result JSON ({errorcode "0", data = user}) and the agent
        /// port; otherwise null and the reason.</summary>
        internal static string Login(string userid, string password, out string port, out string token, out string error)
        {
            lock (sync)
            {
                Load();
                port = agent_port;
                token = null;
                Account a = accounts.FirstOrDefault(x => string.Equals(x.userid, userid, StringComparison.OrdinalIgnoreCase));
                error = a == null ? "unknown account" : a.password != password ? "wrong password" : null;
                if (error != null) return null;
                token = Guid.NewGuid().ToString("N");
                tokens[token] = a;
                var user = new { ip = center, accessToken = token, lastLoginIp = a.lastLoginIp, lastLoginTime = a.lastLoginTime, platformType = a.platformType };
                a.lastLoginTime = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
                a.lastLoginIp = "127.0.0.1";
                return JsonConvert.SerializeObject(new { errorcode = "0", errormeg = "", data = user });
            }
        }

        internal static void Logout(string token) { lock (sync) if (token != null) tokens.Remove(token); }

        private static string Reply(string code, string msg, object data = null) { return JsonConvert.SerializeObject(new { errorcode = code, errormeg = msg, extramsg = "", data }); }

        /// <summary>Answers a request to the cloud-centre address: (HTTP status, body).</summary>
        internal static Tuple<int, string> Request(string url, string body)
        {
            string api = new Uri(url).AbsolutePath.Trim('/').Split('/').Last();
            JObject msg;
            try { msg = Message(body); }
            catch (Exception) { msg = null; }
            lock (sync)
            {
                Load();
                if (open_apis.Contains(api)) { messages.Add(msg ?? (JToken)body); return Tuple.Create(200, Reply("0", "")); }
                if (msg == null) return Tuple.Create(200, Reply("-1", "bad request"));
                Account a;
                tokens.TryGetValue((string)msg["token"] ?? "", out a);
                if (a == null) return Tuple.Create(200, Reply("40", "login expired"));
                string r = Api(a, api, msg);
                return r == null ? Tuple.Create(404, "unknown API: " + api) : Tuple.Create(200, r);
            }
        }

        /// <summary>The JSON of a body "message=&lt;urlencoded (base64) JSON&gt;"; an empty body is {}.</summary>
        private static JObject Message(string body)
        {
            if (string.IsNullOrEmpty(body)) return new JObject();
            string m = body.StartsWith("message=") ? body.Substring(8) : body;
            m = Uri.UnescapeDataString(m.Replace('+', ' ')).Trim();
            if (!m.StartsWith("{")) m = Encoding.UTF8.GetString(Convert.FromBase64String(m.Replace(' ', '+')));
            return JObject.Parse(m);
        }

        private static List<string> Ids(JToken t)
        {
            if (t == null) return new List<string>();
            if (t is JArray) return t.Select(x => (string)x).ToList();
            return ((string)t).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
        }

        private static Server ServerById(Account a, string id) { return a.servers.FirstOrDefault(s => MachineId(s) == id); }
        private static string MachineId(Server s) { HostInfo h = Agent.Lookup("tcp:" + s.host); return h == null ? s.host : h.MachineId; }

        private static object Machine(Account a, Server s)
        {
            HostInfo h = Agent.Lookup("tcp:" + s.host);
            string[] p = s.host.Split(':');
            return new
            {
                newMachineId = MachineId(s), GroupID = s.group, name = s.name ?? p[0], ip = p[0], mIp = p[0],
                Port = p.Length > 1 ? int.Parse(p[1]) : 5555, session = Session(a, s),
                ServerOS = h == null ? 0u : h.os_type, softwareVersion = h == null ? "" : h.version, onlineStatus = h == null ? 0 : 1,
            };
        }

        /// <summary>One API call of a signed-in account; null for an API the stand-in does not know.</summary>
        private static string Api(Account a, string api, JObject m)
        {
            string id = (string)m["id"] ?? (string)m["groupid"] ?? (string)m["newMachineId"], name = (string)m["name"];
            switch (api)
            {
                case "machinegroupandmachine_list":
                    return Reply("0", "", a.groups.Select(g =>
                    {
                        var mine = a.servers.Where(s => s.group == g.id).ToList();
                        return new { id = g.id, name = g.name, subCount = mine.Count, openCount = mine.Count(s => Agent.Lookup("tcp:" + s.host) != null), promotionMachineList = mine.Select(s => Machine(a, s)).ToList() };
                    }).ToList());
                case "machinegroup_insert":
                    if (string.IsNullOrEmpty(name)) return Reply("-1", "group name is empty");
                    if (a.groups.Any(g => g.name == name)) return Reply("-1", "group name already exists");
                    var ng = new Group { id = (a.groups.Select(g => { int v; return int.TryParse(g.id, out v) ? v : 0; }).DefaultIfEmpty(0).Max() + 1).ToString(), name = name };
                    a.groups.Add(ng);
                    return Reply("0", "", new { id = ng.id, name = ng.name });
                case "machinegroup_update":
                    Group ug = a.groups.FirstOrDefault(g => g.id == id);
                    if (ug == null || string.IsNullOrEmpty(name)) return Reply("-1", "group not found");
                    ug.name = name;
                    return Reply("0", "");
                case "machinegroup_delete":
                    Group dg = a.groups.FirstOrDefault(g => g.id == id);
                    if (dg == null) return Reply("-1", "group not found");
                    if (a.groups.Count == 1) return Reply("-1", "the last group cannot be deleted");
                    a.groups.Remove(dg);
                    a.servers.Where(s => s.group == dg.id).ToList().ForEach(s => s.group = a.groups[0].id);
                    return Reply("0", "");
                case "machine_move":
                    string to = (string)m["groupid"] ?? (string)m["groupId"];
                    if (!a.groups.Any(g => g.id == to)) return Reply("-1", "group not found");
                    var move = Ids(m["ids"] ?? m["newMachineIds"] ?? m["newMachineId"]).Select(x => ServerById(a, x)).ToList();
                    if (move.Count == 0 || move.Contains(null)) return Reply("-1", "server not found");
                    move.ForEach(s => s.group = to);
                    return Reply("0", "");
                case "machine_updatename":
                    Server us = ServerById(a, id);
                    if (us == null || string.IsNullOrEmpty(name)) return Reply("-1", "server not found");
                    us.name = name;
                    return Reply("0", "");
                case "machine_register":
                    string host = (string)m["ip"] + ":" + ((string)m["port"] ?? "5555"), into = (string)m["groupId"] ?? (string)m["groupid"];
                    if (!a.groups.Any(g => g.id == into)) return Reply("-1", "group not found");
                    if (a.servers.Any(s => s.host == host)) return Reply("-1", "server already registered");
                    a.servers.Add(new Server { host = host, name = name, group = into });
                    return Reply("0", "");
                case "machine_delete":
                    var del = Ids(m["ids"] ?? m["newMachineIds"] ?? m["newMachineId"]).Select(x => ServerById(a, x)).ToList();
                    if (del.Count == 0 || del.Contains(null)) return Reply("-1", "server not found");
                    del.ForEach(s => a.servers.Remove(s));
                    return Reply("0", "");
                case "func_exist":
                    return a.rights.Contains("*") || a.rights.Contains((string)m["func"]) ? Reply("0", "") : Reply("1", "no permission for this function");
                case "machine_restart":
                case "machine_restartwebcontainer":
                    return Reply("-1", "not implemented by the cloud-centre stand-in");
                case "eGetMachineMonitorInfo":
                    return Reply("28", "function not opened");
                case "get_token_to_single_login":
                    return Reply("0", "", new { Sign = Guid.NewGuid().ToString("N") });
                default:
                    return null;
            }
        }
    }
}
