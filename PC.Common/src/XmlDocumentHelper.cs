/*
 * Fetches feature configuration XML from a managed host and parses it, and adds extension helpers
 * for feature-to-path mapping, attribute and child-node lookups and quote checks on user input.
 * RecvConfig first checks that the host is known and online, then downloads the server file to a
 * local path with FileTransferSeal. If that fails it falls back to the "rentevan_" name and sets
 * Resource.IsOldVersion, and either way it parses the local copy with ReadXmlDocument.
 * RecvConfigAsync runs RecvConfig through Resource.RunWorkerAsync and reports through a JResult
 * callback. getXmlPath and getXPath turn an eFuncType into the host file path and root XPath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;
using System.IO;
using JRpc.FileTransferSeal;

namespace PC.Common
{
    public static class XmlDocumentHelper
    {
        public static XmlDocument RecvConfig(string machineId, string server_xml_path, string local_path = "",bool reload = false)
        {
            MachineInfo machineInfo = Resource.GetMachineInfo(machineId);
            // Returns null for an unknown host, a host whose onlineStatus is not 1 (Online), or a
            // host without a first hids entry; nothing is downloaded in those cases.
            if (machineInfo == null || machineInfo.onlineStatus != (Int32)eOnLineStatus.Online || null == machineInfo.hids || String.IsNullOrEmpty(machineInfo.hids[0]))
            {
                return null;
            }
            if (String.IsNullOrEmpty(local_path))
            {
                // Without a local path, the file is placed at Resource.GetFullPath for this
                // machine, using only the last segment of the server path.
                local_path = getLocalPath(machineId, server_xml_path);
            }
            FileTransferSeal fileTransfer = new FileTransferSeal();
            // The first attempt uses the server path as given; the ECR result is converted to bool
            // to test success.
            ECR ecr = fileTransfer.call_download_conf_file(machineInfo.hids, local_path, server_xml_path, true, null);

            // If the "agent_" file cannot be fetched, the same path is retried with every "agent_"
            // replaced by "rentevan_" in both the local and server paths.
            if (!(bool)ecr)
            {
                ecr = fileTransfer.call_download_conf_file(machineInfo.hids, local_path.Replace("agent_", "rentevan_"), server_xml_path.Replace("agent_", "rentevan_"), true, null);
                if (!(bool)ecr)
                {
                    ClientLog.ConsoleLog("服务端文件错误：" + machineInfo.ip + "-" + server_xml_path + "-" + ecr.Desc());
                    return null;
                }
                else
                {
                    // Marks the host as old-version for the whole client, so getXmlPath returns
                    // "rentevan_" paths from then on. Nothing here ever sets it back to false.
                    Resource.IsOldVersion = true;
                    GC.Collect();
                    // The returned document comes from the "rentevan_" local copy, not from
                    // local_path itself.
                    return ReadXmlDocument(local_path.Replace("agent_", "rentevan_"));
                }
            }
            GC.Collect();
            return ReadXmlDocument(local_path);
        }

        public static void RecvConfigAsync(string machineId, string server_xml_path, string local_path = "",bool reload = false,Action<JResult> callBack = null)
        {
            // The early failure and the worker action share this one JResult, whose Result starts
            // false.
            JResult tmp_result = new JResult() { Result = false };
            MachineInfo machineInfo = Resource.GetMachineInfo(machineId);
            // This host check runs on the calling thread, so an unknown or offline host gets its
            // callback before this method returns, and no work is scheduled.
            if (machineInfo == null || machineInfo.onlineStatus != (Int32)eOnLineStatus.Online || null == machineInfo.hids || String.IsNullOrEmpty(machineInfo.hids[0]))
            {
                if (callBack != null)
                {
                    tmp_result.Message = "服务器未找到.";
                    callBack(tmp_result);
                }
                return;
            }
            Action action = () =>
            {
                // RecvConfig repeats the host check and may fall back to the "rentevan_" file. Any
                // null from it becomes a failure result whose message names the server path.
                XmlDocument doc = RecvConfig(machineId, server_xml_path, local_path,reload);
                if (doc == null)
                {
                    tmp_result.Result = false;
                    tmp_result.Message = "XML文件(" + server_xml_path + ")读取错误";
                }
                else
                {
                    tmp_result.Result = true;
                    // On success, the parsed document travels in Tag, and the callback must cast
                    // it back to XmlDocument.
                    tmp_result.Tag = doc;
                }
                if(callBack != null)
                {
                    callBack(tmp_result);
                }
            };
            // When callBack is null, the download and parse still run, but the result is not
            // reported anywhere.
            Resource.RunWorkerAsync(action, null);
        }

        private static string getLocalPath(string machineId, string xml_path)
        {
            if (String.IsNullOrEmpty(xml_path))
            {
                // An empty server path gives null instead of a local path.
                return null;
            }
            // For example, "script/agent_config_web_cc.xml" splits into "script" and
            // "agent_config_web_cc.xml", and only the file name is passed to Resource.GetFullPath.
            String[] arrXmlPath = xml_path.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
            String xmlName = arrXmlPath[arrXmlPath.Length - 1];
            xmlName = Resource.GetFullPath(machineId, xmlName);
            return xmlName;
        }

        public static XmlDocument ReadXmlDocument(this String xml_path)
        {
            if (String.IsNullOrEmpty(xml_path) || !File.Exists(xml_path))
            {
                return null;
            }
            lock (xml_path)
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    xmlDoc.XmlResolver = null;
                    // Whitespace nodes are kept, so the document's layout survives if it is saved
                    // back.
                    xmlDoc.PreserveWhitespace = true;
                    xmlDoc.Load(xml_path);
                    // Clone makes a deep copy of the whole document, and the caller receives that
                    // copy.
                    XmlDocument tmpDoc = xmlDoc.Clone() as XmlDocument;
                    xmlDoc = null;
                    GC.Collect();
                    return tmpDoc;
                }
                catch (Exception ex)
                {
                    // Any load or parse error is logged with the file path and turned into null,
                    // the same result the caller gets for a missing file.
                    ClientLogVO logVO = ClientLog.Convert(ex);
                    logVO.Desc = String.Format("XML文件：{0}", xml_path);
                    ClientLog.ConsoleLog(logVO);
                    return null;
                }
            }
        }

        public static string getXPath(this eFuncType funcType)
        {
            // The HTTP request-header rules (rule_http_key_check) are kept in the web_secure file.
            if (funcType == eFuncType.Web_Security || funcType == eFuncType.ToolBox_rule_http_key_check)
            {
                return "/webfilter_secure";
            }
            else if (funcType == eFuncType.Web_Redirect)
            {
                return "/webfilter_redirect";
            }
            else if (funcType == eFuncType.Web_WordFilter)
            {
                return "/webfilter_sensitive";
            }
            else if (funcType == eFuncType.Web_WordFilter_Def)
            {
                return "/web_def_sensitive";
            }
            else if (funcType == eFuncType.Web_Flow_CC)
            {
                return "/webfilter_cc";
            }
            else if (funcType == eFuncType.Web_Flow_Leech)
            {
                return "/webfilter_leech";
            }
            else if (funcType == eFuncType.Web_Flow_MultiDown)
            {
                return "/webfilter_multi_down";
            }
            else if (funcType == eFuncType.ToolBox_User_CDN)
            {
                return "/webfilter_user_cdn";
            }
            else
            {
                // Every other feature has no root XPath and gets String.Empty.
                return String.Empty;
            }
        }

        /// <summary>
        /// Maps a feature to the configuration file path on the host. The "rentevan_" set is used
        /// once RecvConfig has fallen back to it, otherwise the "agent_" set. These names must stay
        /// in step with the "agent_"→"rentevan_" replacement in RecvConfig.
        /// </summary>
        public static string getXmlPath(this eFuncType fType)
        {
            if (Resource.IsOldVersion)
            {
                switch (fType)
                {
                    // Both features map to the same web_secure file, matching getXPath, which
                    // gives both of them /webfilter_secure.
                    case eFuncType.ToolBox_rule_http_key_check:
                    case eFuncType.Web_Security:
                        return @"script/rentevan_config_web_secure.xml";
                    case eFuncType.Web_Redirect:
                        return @"script/rentevan_config_web_redirect.xml";
                    case eFuncType.Web_WordFilter:
                        return @"script/rentevan_config_web_sensitive.xml";
                    case eFuncType.Web_WordFilter_Def:
                        return @"script/rentevan_config_web_def_sensitive.xml";
                    case eFuncType.Web_Flow_CC:
                        return @"script/rentevan_config_web_cc.xml";
                    case eFuncType.Web_Flow_Leech:
                        return @"script/rentevan_config_web_leech.xml";
                    case eFuncType.Web_Flow_MultiDown:
                        return @"script/rentevan_config_web_multi_down.xml";
                    case eFuncType.ToolBox_User_CDN:
                        return @"script/rentevan_config_web_user_cdn_ip.xml";
                    // Features without a web filter file get String.Empty in both branches.
                    default:
                        return String.Empty;
                }
            }
            else
            {
                switch (fType)
                {
                    case eFuncType.ToolBox_rule_http_key_check:
                    case eFuncType.Web_Security:
                        return @"script/agent_config_web_secure.xml";
                    case eFuncType.Web_Redirect:
                        return @"script/agent_config_web_redirect.xml";
                    case eFuncType.Web_WordFilter:
                        return @"script/agent_config_web_sensitive.xml";
                    case eFuncType.Web_WordFilter_Def:
                        return @"script/agent_config_web_def_sensitive.xml";
                    case eFuncType.Web_Flow_CC:
                        return @"script/agent_config_web_cc.xml";
                    case eFuncType.Web_Flow_Leech:
                        return @"script/agent_config_web_leech.xml";
                    case eFuncType.Web_Flow_MultiDown:
                        return @"script/agent_config_web_multi_down.xml";
                    case eFuncType.ToolBox_User_CDN:
                        return @"script/agent_config_web_user_cdn_ip.xml";
                    default:
                        return String.Empty;
                }
            }
        }

        public static bool ContainAttribute(this XmlNode tmp_xml_node,string attName)
        {
            if (tmp_xml_node == null)
            {
                return false;
            }
            // Names are compared with ==, so the match is exact and case-sensitive and includes
            // any namespace prefix.
            foreach (XmlAttribute attr in tmp_xml_node.Attributes)
            {
                if (attr.Name == attName)
                {
                    return true;
                }
            }
            return false;
        }

        public static string getAttributeValue(this XmlNode tmp_xml_node,string attName)
        {
            if (tmp_xml_node == null)
            {
                return String.Empty;
            }
            // A missing attribute and an attribute with an empty value both give String.Empty;
            // ContainAttribute is what tells them apart.
            string value = String.Empty;
            foreach (XmlAttribute attr in tmp_xml_node.Attributes)
            {
                if (attr.Name == attName)
                {
                    value = attr.Value;
                    break;
                }
            }
            return value;
        }

        public static UInt32 getAttributeValue(this XmlNode tmp_xml_node, string attName,UInt32 defaultValue)
        {
            if (tmp_xml_node == null)
            {
                return defaultValue;
            }
            string value = String.Empty;
            foreach (XmlAttribute attr in tmp_xml_node.Attributes)
            {
                if (attr.Name == attName)
                {
                    value = attr.Value;
                    break;
                }
            }
            // Missing, empty, non-numeric, negative or out-of-range values (above 4294967295) all
            // leave the default. For example, "12" returns 12, while "-1" or "abc" return
            // defaultValue.
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            UInt32 tmpValue = 0;
            if (UInt32.TryParse(value, out tmpValue))
            {
                defaultValue = tmpValue;
            }
            return defaultValue;
        }

        public static string getAttributeValue(this XmlDocument tmp_doc,string xml_node_path, string attName)
        {
            if (tmp_doc == null)
            {
                return null;
            }
            // xml_node_path is an XPath expression evaluated against the document, and only the
            // first matching node is read.
            var node = tmp_doc.SelectSingleNode(xml_node_path) as XmlNode;
            if (node == null || node.Attributes.Count == 0)
            {
                // Unlike the node overload, this one returns null rather than String.Empty when
                // the document, node or attribute is missing; the typed overloads below handle
                // both cases with IsNullOrEmpty.
                return null;
            }
            foreach (XmlAttribute attr in node.Attributes)
            {
                if (attr.Name == attName)
                {
                    return attr.Value;
                }
            }
            return null;
        }

        public static UInt32 getAttributeValue(this XmlDocument tmp_doc, string xml_node_path, string attName,UInt32 defaultValue)
        {
            if (tmp_doc == null)
            {
                return defaultValue;
            }
            string value = getAttributeValue(tmp_doc, xml_node_path, attName);
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            UInt32 tmpValue = 0;
            if (UInt32.TryParse(value, out tmpValue))
            {
                defaultValue = tmpValue;
            }
            return defaultValue;
        }

        public static bool getAttributeValue(this XmlDocument tmp_doc, string xml_node_path, string attName, bool defaultValue)
        {
            if (tmp_doc == null)
            {
                return defaultValue;
            }
            string value= getAttributeValue(tmp_doc, xml_node_path, attName);
            if (String.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // Only the exact text "1" means true, so "0", "true" or "yes" all give false. A
            // missing or empty attribute keeps defaultValue.
            defaultValue = value == "1";
            return defaultValue;
        }

        public static string getChildNodeValue(this XmlNode tmp_xml_node, string xml_node_path)
        {
            if (tmp_xml_node == null)
            {
                return String.Empty;
            }
            XmlNode node=tmp_xml_node.SelectSingleNode(xml_node_path);
            if (node == null)
            {
                return String.Empty;
            }
            // InnerText joins the text of all descendants, so a child with nested elements returns
            // their combined text.
            return node.InnerText;
        }

        public static bool ExistXmlResChar(this string parm, string chars_ext = null)
        {
            // A null chars_ext becomes a one-element list holding null, which ExistXmlResChar2
            // then removes.
            return ExistXmlResChar2(parm, new List<string>() { chars_ext });
        }

        public static bool ExistXmlResChar2(this string parm,List<string> chars_exts=null)
        {
            if (String.IsNullOrEmpty(parm))
            {
                return false;
            }
            if(chars_exts == null)
            {
                 chars_exts=new List<string>();
            }
            // Null and empty entries are removed first, so the Trim call below never runs on null.
            // Both removals change the list the caller passed in.
            chars_exts.RemoveAll(A => String.IsNullOrEmpty(A));
            // Empty strings must go because any string Contains "" and every input would then
            // report a match. Whitespace-only entries are removed as well, but the entries that
            // remain are not trimmed.
            chars_exts.RemoveAll(A => String.IsNullOrEmpty(A.Trim()));
            // Single quote, double quote and "//" are always checked; for example, "a//b" returns
            // true even with no extra entries.
            List<string> lstResChars = new List<string>() {  "'", "\"", "//" };
            lstResChars.AddRange(chars_exts);
            foreach (var resChar in lstResChars)
            {
                if (parm.Contains(resChar))
                {
                    return true;
                }
            }
            return false;
        }

        public static string ReplaceXmlResChar(this string parm)
        {
            if (String.IsNullOrEmpty(parm))
            {
                // Null or empty input is returned as it is, without quotes.
                return parm;
            }
            // The method picks a quote character the value lacks: O'Neil becomes "O'Neil" in
            // double quotes, a value holding a double quote gets single quotes, and anything else
            // gets double quotes. A value containing both kinds takes the first branch and is
            // wrapped in double quotes.
            if(parm.Contains("'"))
            {
                parm=String.Format("\"{0}\"",parm);
                return parm;
            }
            if(parm.Contains("\""))
            {
                parm = String.Format("'{0}'", parm);
                return parm;
            }
            parm = String.Format("\"{0}\"", parm);
            return parm;
        }

        public static String getXmlResDesc()
        {
            // Returns a fixed message saying the input contains unrecognised special characters.
            String descInfo = "输入中包含不识别的特殊字符.";
            return descInfo;
        }
    }
}
