// Stand-in for the agent's RPC client library (JRpc): the error code type ECR, the ec constants and the
// shared runtime of the in-process stand-in agent (per-host state, thread-pool dispatch, deep copies).
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;

namespace JRpc
{
    /// <summary>Error code of an RPC call: 0 = success.</summary>
    public sealed class ECR
    {
        private readonly uint code;
        public ECR(uint code) { this.code = code; }

        internal static readonly ECR OK = new ECR(0);
        internal static readonly ECR FAIL = new ECR(0x80000001);
        internal static readonly ECR NOT_CONNECTED = new ECR(0x80000002);
        internal static readonly ECR NOT_FOUND = new ECR(0x80000003);
        internal static readonly ECR INVALID_PARAM = new ECR(0x80000004);
        internal static readonly ECR BAD_USER = new ECR(0x80000005);
        internal static readonly ECR BAD_PASSWORD = new ECR(0x80000006);
        internal static readonly ECR BAD_PASSWORD_AGAIN = new ECR(0x80000007);
        internal static readonly ECR HOST_UNKNOWN = new ECR(0x80000008);
        internal static readonly ECR NOT_LOGGED_IN = new ECR(0x80000009);

        private static readonly Dictionary<uint, string> texts = new Dictionary<uint, string>
        {
            { 0, "success" }, { 0x80000001, "operation failed" }, { 0x80000002, "host not connected" },
            { 0x80000003, "not found" }, { 0x80000004, "invalid parameter" }, { 0x80000005, "unknown user name" },
            { 0x80000006, "wrong password" }, { 0x80000007, "wrong second password" },
            { 0x80000008, "unknown host" }, { 0x80000009, "not logged in" },
            { 0x80010001, "not implemented by the agent" }, { 0x80010002, "interface does not exist" },
            { 0x80020001, "ip blacklist driver does not exist" },
        };

        internal uint Code { get { return this.code; } }
        public string Desc() { string t; return texts.TryGetValue(this.code, out t) ? t : string.Format("error 0x{0:X8}", this.code); }
        public override string ToString() { return this.Desc(); }
        public override bool Equals(object o) { return o is ECR && ((ECR)o).code == this.code; }
        public override int GetHashCode() { return (int)this.code; }
        public static implicit operator bool(ECR e) { return e != null && e.code == 0; }
    }

    /// <summary>Error code constants, grouped as the agent groups them.</summary>
    public static class ec
    {
        public static class T_FWSERVER { public static class M_RPC_S_AGENT { public static class C_RPC_PACK_IMPL { public static class e
        {
            public static readonly ECR NO_IMPL = new ECR(0x80010001);
            public static readonly ECR e_interface_not_exist = new ECR(0x80010002);
        } } } }
        public static class T_M_SERVER_AGENT { public static class M_IP_BLACKLIST_MANAGER { public static class I_IP_BLACKLIST_MANAGER { public static class e
        {
            public static readonly ECR E_FAIL_IP_BLACKLIST_DRI_NOT_EXISTS = new ECR(0x80020001);
        } } } }
    }

    public static class EcrObjectExtensions
    {
        /// <summary>Desc() of an ECR held in an object; other objects give their text.</summary>
        public static string Desc(this object o) { return o is ECR ? ((ECR)o).Desc() : o == null ? "" : o.ToString(); }
    }

    /// <summary>A call ends with this error code.</summary>
    internal sealed class RpcFail : Exception
    {
        public readonly ECR Ecr;
        public RpcFail(ECR ecr) : base(ecr.Desc()) { this.Ecr = ecr; }
    }

    /// <summary>Dispatch of calls to the stand-in agent.</summary>
    internal static class Rpc
    {
        internal const int Latency = 5;

        public static T Copy<T>(T v) { return v == null ? v : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(v)); }
        public static Exception Fail(ECR e) { return new RpcFail(e); }
        public static Exception NoImpl() { return new RpcFail(ec.T_FWSERVER.M_RPC_S_AGENT.C_RPC_PACK_IMPL.e.NO_IMPL); }

        /// <summary>Runs body under the host's lock; returns the error code, sets result on success.</summary>
        private static ECR Run<T>(string[] hids, Func<Host, T> body, out T result)
        {
            result = default(T);
            try
            {
                Host h = Agent.Find(hids);
                if (h == null) return ECR.NOT_CONNECTED;
                lock (h) result = Copy(body(h));
                return ECR.OK;
            }
            catch (RpcFail f) { return f.Ecr; }
            catch (Exception) { return ECR.FAIL; }
        }

        private static ECR Raise<T>(ECR r, T result, Action<T> item, Action<ECR> end)
        {
            if (r && item != null) { try { item(result); } catch (Exception) { } }
            try { end?.Invoke(r); } catch (Exception) { }
            return r;
        }

        /// <summary>Synchronous call: events raised on the caller's thread; returns the error code.</summary>
        public static ECR Send<T>(string[] hids, Func<Host, T> body, Action<T> item, Action<ECR> end)
        {
            T result;
            ECR r = Run(hids, body, out result);
            return Raise(r, result, item, end);
        }

        public static ECR Send(string[] hids, Action<Host> body, Action<ECR> end)
        {
            return Send<bool>(hids, h => { body(h); return true; }, null, end);
        }

        /// <summary>Asynchronous call: after a few ms, on the thread pool, item event (success only), then end event once.</summary>
        public static void Post<T>(string[] hids, Func<Host, T> body, Action<T> item, Action<ECR> end)
        {
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(Latency); Send(hids, body, item, end); });
        }

        public static void Post(string[] hids, Action<Host> body, Action<ECR> end)
        {
            Post<bool>(hids, h => { body(h); return true; }, null, end);
        }
    }
}
