// Stand-in for the agent RPC library, namespace JRpc.DataTransfer (web-filter configuration, push settings and billing queries):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JRpc.DataTransfer
{
    public delegate void add_webfilter_text_end_delegate(ECR ec, object user_param);
    public delegate void del_webfilter_config_by_xpath_end_delegate(ECR ec, object user_param);
    public delegate void get_adv_protect_status_delegate(uint[] status, ECR ec, object user_param);
    public delegate void get_adv_protect_status_end_delegate(ECR ec, object user_param);
    public delegate void get_message_push_config_delegate(long msg_code, ECR ec, object user_param);
    public delegate void get_message_push_config_end_delegate(ECR ec, object user_param);
    public delegate void get_webfilter_power_delegate(uint[] conf_power, ECR ec, object user_param);
    public delegate void get_webfilter_power_end_delegate(ECR ec, object user_param);
    public delegate void query_user_pay_function_delegate(string result, ECR ec, object user_param);
    public delegate void query_user_pay_function_end_delegate(ECR ec, object user_param);
    public delegate void set_message_push_config_end_delegate(ECR ec, object user_param);
    public delegate void set_user_pay_function_delegate(string result, ECR ec, object user_param);
    public delegate void set_user_pay_function_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_attr_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_config_delegate(string extra, ECR ec, object user_param);
    public delegate void set_webfilter_config_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_contents_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_power_end_delegate(ECR ec, object user_param);

    public class WebXmlConent
    {
        public string path { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public bool is_attr { get; set; }
    }

    public class DataTransfer
    {
        public event add_webfilter_text_end_delegate add_webfilter_text_end;
        public event del_webfilter_config_by_xpath_end_delegate del_webfilter_config_by_xpath_end;
        public event get_adv_protect_status_delegate get_adv_protect_status;
        public event get_adv_protect_status_end_delegate get_adv_protect_status_end;
        public event get_message_push_config_delegate get_message_push_config;
        public event get_message_push_config_end_delegate get_message_push_config_end;
        public event get_webfilter_power_delegate get_webfilter_power;
        public event get_webfilter_power_end_delegate get_webfilter_power_end;
        public event query_user_pay_function_delegate query_user_pay_function;
        public event query_user_pay_function_end_delegate query_user_pay_function_end;
        public event set_message_push_config_end_delegate set_message_push_config_end;
        public event set_user_pay_function_delegate set_user_pay_function;
        public event set_user_pay_function_end_delegate set_user_pay_function_end;
        public event set_webfilter_attr_end_delegate set_webfilter_attr_end;
        public event set_webfilter_config_delegate set_webfilter_config;
        public event set_webfilter_config_end_delegate set_webfilter_config_end;
        public event set_webfilter_contents_end_delegate set_webfilter_contents_end;
        public event set_webfilter_power_end_delegate set_webfilter_power_end;

        // Billing stand-in: no billing service stands behind it, so opening a paid function is refused
        // and every function answers unpaid unless a test has set the host's "pay_<code>" entry itself.
        private static string PayJson(bool ok, string message)
        {
            return JsonConvert.SerializeObject(new { errorcode = ok ? "0" : "28", errormeg = ok ? "" : message, extramsg = "" });
        }

        /// <summary>The host's message-push mask; a host with none set yet pushes every type (all bits on).</summary>
        internal static long PushMask(Host h) { return h.Get("message_push_config", () => -1L); }

        public void call_add_webfilter_text_async(string[] hids, string xpath, string name, string value, object user_param = null)
            { Rpc.Post(hids, h => WebConfigs.Edit(h, xpath, (doc, node) => node.AppendChild(doc.CreateElement(name)).InnerText = WebConfigs.Plain(value)), e => add_webfilter_text_end?.Invoke(e, user_param)); }
        public void call_del_webfilter_config_by_xpath_async(string[] hids, string xpath, object user_param = null)
            { Rpc.Post(hids, h => WebConfigs.Delete(h, xpath), e => del_webfilter_config_by_xpath_end?.Invoke(e, user_param)); }
        public ECR call_fast_small_data_transfer_write(string[] hids, string remote_path, byte[] data, bool flag, object user_param = null)
            { return Rpc.Send(hids, h => h.WriteFile(remote_path, data ?? new byte[0]), null); }
        public void call_get_adv_protect_status_async(string[] hids, uint[] ids, object user_param = null)
            { Rpc.Post(hids, h => (ids ?? new uint[0]).Select(id => { uint v; return h.Map<uint>("adv_protect_status").TryGetValue(id.ToString(), out v) ? v : 0u; }).ToArray(), r => get_adv_protect_status?.Invoke(r, ECR.OK, user_param), e => get_adv_protect_status_end?.Invoke(e, user_param)); }
        public void call_get_message_push_config_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, PushMask, r => get_message_push_config?.Invoke(r, ECR.OK, user_param), e => get_message_push_config_end?.Invoke(e, user_param)); }
        public void call_get_webfilter_power_async(string[] hids, string[] xpaths, object user_param = null)
            { Rpc.Post(hids, h => (xpaths ?? new string[0]).Select(x => WebConfigs.Power(h, x)).ToArray(), r => get_webfilter_power?.Invoke(r, ECR.OK, user_param), e => get_webfilter_power_end?.Invoke(e, user_param)); }
        public void call_query_user_pay_function_async(string[] hids, string arg0, string access_token, string pay_code, object user_param = null)
            { Rpc.Post(hids, h => PayJson(h.Get("pay_" + pay_code, () => false), "function not opened"), r => query_user_pay_function?.Invoke(r, ECR.OK, user_param), e => query_user_pay_function_end?.Invoke(e, user_param)); }
        public void call_set_message_push_config_async(string[] hids, long msg_code, object user_param = null)
            { Rpc.Post(hids, h => h.Set("message_push_config", msg_code), e => set_message_push_config_end?.Invoke(e, user_param)); }
        public void call_set_user_pay_function_async(string[] hids, string arg0, string access_token, string pay_code, int open, object user_param = null)
            { Rpc.Post(hids, h => { if (open == 0) h.Set("pay_" + pay_code, false); return PayJson(open == 0, "no billing service"); }, r => set_user_pay_function?.Invoke(r, ECR.OK, user_param), e => set_user_pay_function_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_attr_async(string[] hids, string xpath, string attribute_name, string attribute_value, object user_param = null)
            { Rpc.Post(hids, h => WebConfigs.Edit(h, xpath, (doc, node) => ((XmlElement)node).SetAttribute(attribute_name, WebConfigs.Plain(attribute_value))), e => set_webfilter_attr_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_config_async(string[] hids, string xpath, uint op_code, string json, object user_param = null)
            { Rpc.Post(hids, h => WebConfigs.Config(h, xpath, op_code, json), r => set_webfilter_config?.Invoke(r, ECR.OK, user_param), e => set_webfilter_config_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_contents_async(string[] hids, WebXmlConent[] contents, object user_param = null)
            { Rpc.Post(hids, h => { foreach (var c in contents ?? new WebXmlConent[0]) WebConfigs.Edit(h, c.path, (doc, node) => WebConfigs.SetContent(doc, node, c)); }, e => set_webfilter_contents_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_power_async(string[] hids, string[] xpaths, uint[] powers, object user_param = null)
            { Rpc.Post(hids, h => { for (int i = 0; i < (xpaths ?? new string[0]).Length; i++) WebConfigs.Edit(h, WebConfigs.RootPath(xpaths[i]), (doc, node) => ((XmlElement)node).SetAttribute("power", powers != null && i < powers.Length && powers[i] == 1 ? "1" : "0")); }, e => set_webfilter_power_end?.Invoke(e, user_param)); }
    }

    /// <summary>The web-filter configuration XML files the agent keeps in its file store (the files the
    /// client downloads), and the edits of the set_/add_/del_webfilter calls applied to them.</summary>
    internal static class WebConfigs
    {
        private static readonly Dictionary<string, string> files = new Dictionary<string, string>
        {
            { "webfilter_secure", "secure" }, { "webfilter_redirect", "redirect" }, { "webfilter_sensitive", "sensitive" },
            { "web_def_sensitive", "def_sensitive" }, { "webfilter_cc", "cc" }, { "webfilter_leech", "leech" },
            { "webfilter_multi_down", "multi_down" }, { "webfilter_user_cdn", "user_cdn_ip" },
        };

        public static string Plain(string s) { s = s ?? ""; return s.StartsWith("utf8:") ? s.Substring(5) : s; }
        private static string Root(string xpath) { return Plain(xpath).Trim('/').Split('/', '[')[0]; }
        public static string RootPath(string xpath) { return "/" + Root(xpath); }
        private static string FileOf(string root)
        {
            string f;
            if (!files.TryGetValue(root, out f)) throw Rpc.Fail(ECR.INVALID_PARAM);
            return "script/agent_config_web_" + f + ".xml";
        }
        /// <summary>Root element name of a web-filter configuration file; null for other files.</summary>
        public static string RootOfFile(string path) { return files.Where(f => path == "script/agent_config_web_" + f.Value + ".xml").Select(f => f.Key).FirstOrDefault(); }

        private static XmlDocument Load(Host h, string root)
        {
            var doc = new XmlDocument { XmlResolver = null };
            using (var ms = new MemoryStream(h.ReadFile(FileOf(root)))) doc.Load(ms);
            return doc;
        }
        private static void Save(Host h, string root, XmlDocument doc)
        {
            using (var ms = new MemoryStream())
            {
                var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true });
                doc.Save(w);
                w.Flush();
                h.WriteFile(FileOf(root), ms.ToArray());
            }
        }

        /// <summary>The node at a plain path, made when missing (paths with predicates must exist).</summary>
        private static XmlNode Node(XmlDocument doc, string xpath)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node != null) return node;
            node = doc;
            foreach (string step in xpath.Trim('/').Split('/'))
            {
                XmlNode next = node.SelectSingleNode(step);
                if (next == null)
                {
                    if (step.IndexOfAny(new[] { '[', '@', '*', '(' }) >= 0) throw Rpc.Fail(ECR.NOT_FOUND);
                    next = node.AppendChild(doc.CreateElement(step));
                }
                node = next;
            }
            return node;
        }

        public static void Edit(Host h, string xpath, Action<XmlDocument, XmlNode> edit)
        {
            xpath = Plain(xpath);
            string root = Root(xpath);
            XmlDocument doc = Load(h, root);
            edit(doc, Node(doc, xpath));
            Save(h, root, doc);
        }

        public static void Delete(Host h, string xpath)
        {
            xpath = Plain(xpath);
            string root = Root(xpath);
            XmlDocument doc = Load(h, root);
            XmlNodeList nodes = doc.SelectNodes(xpath);
            if (nodes.Count == 0) throw Rpc.Fail(ECR.NOT_FOUND);
            foreach (XmlNode n in nodes.Cast<XmlNode>().ToList()) n.ParentNode.RemoveChild(n);
            Save(h, root, doc);
        }

        public static uint Power(Host h, string xpath)
        {
            XmlElement e = Load(h, Root(xpath)).DocumentElement;
            return e != null && e.GetAttribute("power") == "1" ? 1u : 0u;
        }

        public static void SetContent(XmlDocument doc, XmlNode node, WebXmlConent c)
        {
            if (c.is_attr) { ((XmlElement)node).SetAttribute(c.name, Plain(c.value)); return; }
            XmlNode child = node.SelectSingleNode(c.name) ?? node.AppendChild(doc.CreateElement(c.name));
            child.InnerText = Plain(c.value);
        }

        /// <summary>op 0 add, 1 remove, 2 modify: each property of the JSON object is an element under
        /// xpath ("@attributes" = its attributes, other properties = child elements); items are matched
        /// by their id attribute, and an added item without one gets the next free id, which is returned.</summary>
        public static string Config(Host h, string xpath, uint op, string json)
        {
            string extra = "";
            JObject obj = JObject.Parse(Plain(json));
            Edit(h, xpath, (doc, node) =>
            {
                foreach (var p in obj.Properties())
                    foreach (JToken item in p.Value is JArray ? (IEnumerable<JToken>)p.Value : new[] { p.Value })
                    {
                        string id = (string)item.SelectToken("['@attributes'].id");
                        XmlNode old = node.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Name == p.Name && (id == null ? op != 0 : x.GetAttribute("id") == id));
                        if (op == 1) { if (old == null) throw Rpc.Fail(ECR.NOT_FOUND); node.RemoveChild(old); continue; }
                        if (op == 2 && old == null) throw Rpc.Fail(ECR.NOT_FOUND);
                        if (op == 0 && id == null)
                            extra = id = (node.ChildNodes.OfType<XmlElement>().Select(x => { int v; return int.TryParse(x.GetAttribute("id"), out v) ? v : 0; }).DefaultIfEmpty(0).Max() + 1).ToString();
                        XmlElement e = Element(doc, p.Name, item);
                        if (id != null) e.SetAttribute("id", id);
                        if (old != null) node.ReplaceChild(e, old); else node.AppendChild(e);
                    }
            });
            return extra;
        }

        private static XmlElement Element(XmlDocument doc, string name, JToken value)
        {
            XmlElement e = doc.CreateElement(name);
            if (!(value is JObject)) { e.InnerText = value.Type == JTokenType.Null ? "" : value.ToString(); return e; }
            foreach (var p in ((JObject)value).Properties())
            {
                if (p.Name == "@attributes") { foreach (var a in ((JObject)p.Value).Properties()) e.SetAttribute(a.Name, (string)a.Value); continue; }
                foreach (JToken v in p.Value is JArray ? (IEnumerable<JToken>)p.Value : new[] { p.Value }) e.AppendChild(Element(doc, p.Name, v));
            }
            return e;
        }
    }
}
