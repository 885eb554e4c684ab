/*
 * Per-machine view model that reads XML configuration through XmlDocumentHelper and reads and
 * writes web filter settings on a machine through DataTransfer RPCs. getAllXmlPower fetches six
 * on/off flags and caches them, using the same Normal, ExecAsync and ExecCompleted pattern as the
 * web site loader, and setXmlPower writes one flag and updates the cache when the write succeeds.
 * The config-editing methods collapse "//" in the caller's relative XPath, put the function's base
 * XPath from XmlDocumentHelper.getXPath in front of it and add a "utf8:" prefix before sending.
 * Results reach callers through each RPC's end event, and exceptions thrown while setting up a
 * call or inside a callback are swallowed.
 */
using JRpc.DataTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace PC.Common
{
    public class XmlDocumentViewModel : DialogViewModel
    {
        #region 构造函数
        private XmlDocumentViewModel(string machineId)
            : base(machineId)
        {
        }

        /// <summary>
        /// Reuses the instance GetViewModel returns for this machine id and constructs a new one
        /// only when that is null.
        /// </summary>
        public static XmlDocumentViewModel CreateInstance(String machineId)
        {
            XmlDocumentViewModel resultP = GetViewModel(machineId, typeof(XmlDocumentViewModel)) as XmlDocumentViewModel;
            if (resultP == null)
            {
                resultP = new XmlDocumentViewModel(machineId);
            }
            return resultP;
        }
        #endregion

        #region XmlDocment
        /// <summary>
        /// A blocking read; the third argument is passed as an empty string and reload is passed
        /// through.
        /// </summary>
        public XmlDocument GetXmlDocument(string xml_path, bool reload = false)
        {
            return XmlDocumentHelper.RecvConfig(MachineId, xml_path, "", reload);
        }
        /// <summary>
        /// With no callback the result is ignored. A failed result, or one with a null Tag, gives
        /// null, and a Tag that is not an XmlDocument also ends up null through the as cast.
        /// </summary>
        public void AsyncGetXmlDocument(string xml_path, bool reload = false, Action<XmlDocument> callBack = null)
        {
            Action<JResult> tmp_call_back = (tmp_result) =>
            {
                if (callBack == null)
                {
                    return;
                }
                if (tmp_result == null || !tmp_result.Result || tmp_result.Tag == null)
                {
                    callBack(null);
                    return;
                }
                callBack(tmp_result.Tag as XmlDocument);
            };
            XmlDocumentHelper.RecvConfigAsync(MachineId, xml_path, null, reload, tmp_call_back);
        }
        #endregion

        #region GetAllPower
        /// <summary>
        /// The status and the dictionary are shared by every call on this instance, and the
        /// dictionary object is created once and reused.
        /// </summary>
        private AsyncStatus get_webfilter_power_status = AsyncStatus.Normal;
        private Dictionary<eFuncType, bool> tmp_dic_power = null;
        public void getAllXmlPower(Action<Dictionary<eFuncType, bool>> callBack)
        {
            // After a successful fetch the cached flags are returned without another RPC.
            if (get_webfilter_power_status == AsyncStatus.ExecCompleted)
            {
                if (callBack != null)
                {
                    callBack(tmp_dic_power);
                }
                return;
            }
            if (get_webfilter_power_status == AsyncStatus.ExecAsync)
            {
                // A waiting caller gets the dictionary as it stands once the status leaves
                // ExecAsync. That is the six flags after a success, or an empty dictionary after a
                // failure, whereas the caller that started the failed fetch receives null.
                Action tmp_exec_action = () =>
                {
                    while (true)
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (get_webfilter_power_status != AsyncStatus.ExecAsync)
                        {
                            break;
                        }
                    }
                };
                Action tmp_complete_action = () =>
                {
                    if (callBack != null)
                    {
                        callBack(tmp_dic_power);
                    }
                };
                Resource.RunWorkerAsync(tmp_exec_action, tmp_complete_action);
                return;
            }

            MachineInfo tmp_machine_info = Resource.GetMachineInfo(MachineId);
            // Proceeds when the machine is online or has hids set, and reports null when it has no
            // machine info.
            if (tmp_machine_info == null || (tmp_machine_info.onlineStatus != (Int32)eOnLineStatus.Online && tmp_machine_info.hids == null))
            {
                if (callBack != null)
                {
                    callBack(null);
                }
                return;
            }
            if (tmp_dic_power == null)
            {
                tmp_dic_power = new Dictionary<eFuncType, bool>();
            }
            // The order of these six XPaths must match the indexes 0 to 5 read in the reply
            // handler below.
            List<String> net_port_list = new List<string>()
            {
                XmlDocumentHelper.getXPath(eFuncType.Web_Security),
                XmlDocumentHelper.getXPath(eFuncType.Web_Redirect),
                XmlDocumentHelper.getXPath(eFuncType.Web_WordFilter),

                XmlDocumentHelper.getXPath(eFuncType.Web_Flow_CC),
                XmlDocumentHelper.getXPath(eFuncType.Web_Flow_Leech),
                XmlDocumentHelper.getXPath(eFuncType.Web_Flow_MultiDown)
            };
            // Set before the RPC is sent, so overlapping calls take the waiting branch.
            get_webfilter_power_status = AsyncStatus.ExecAsync;
            DataTransfer dt = new DataTransfer();
            dt.get_webfilter_power += (conf_power, ec, user_param) =>
            {
                // A reply that is null or not exactly six flags is ignored, so the dictionary
                // keeps no entries for this call and the end event treats it as a failure.
                if (conf_power == null || conf_power.Length != 6)
                {
                    return;
                }
                // Add needs the dictionary to be empty here. That holds because a failed fetch
                // clears it and a completed fetch is never repeated. A value of 1 means on, and
                // any other value means off.
                tmp_dic_power.Add(eFuncType.Web_Security, conf_power[0] == 1);
                tmp_dic_power.Add(eFuncType.Web_Redirect, conf_power[1] == 1);
                tmp_dic_power.Add(eFuncType.Web_WordFilter, conf_power[2] == 1);

                tmp_dic_power.Add(eFuncType.Web_Flow_CC, conf_power[3] == 1);
                tmp_dic_power.Add(eFuncType.Web_Flow_Leech, conf_power[4] == 1);
                tmp_dic_power.Add(eFuncType.Web_Flow_MultiDown, conf_power[5] == 1);
            };
            dt.get_webfilter_power_end += (ec, user_param) =>
            {
                // The status becomes completed only when all six flags arrived; otherwise the
                // cache is cleared and the status reset so a later call retries.
                bool tmp_ok = ec && tmp_dic_power.Count == 6;
                if (!tmp_ok)
                {
                    tmp_dic_power.Clear();
                }
                get_webfilter_power_status = tmp_ok ? AsyncStatus.ExecCompleted : AsyncStatus.Normal;

                if (callBack != null)
                {
                    if (!tmp_ok)
                    {
                        callBack(null);
                        return;
                    }
                    callBack(tmp_dic_power);
                }
            };
            dt.call_get_webfilter_power_async(this.hids, net_port_list.ToArray(), null);
        }
        #endregion

        #region SetPower
        /// <summary>
        /// Uses the same machine check as getAllXmlPower and sends one XPath with 1 or 0. A cached
        /// flag is updated only when the write succeeded and the key is already present, so this
        /// method never adds keys. The callback runs on the WPF dispatcher.
        /// </summary>
        public void setXmlPower(eFuncType eType, bool power, Action<bool> callBack)
        {
            MachineInfo tmp_machine_info = Resource.GetMachineInfo(MachineId);
            if (tmp_machine_info == null || (tmp_machine_info.onlineStatus != (Int32)eOnLineStatus.Online && tmp_machine_info.hids == null))
            {
                if (callBack != null)
                {
                    callBack(false);
                }
                return;
            }
            try
            {
                DataTransfer dt = new DataTransfer();
                dt.set_webfilter_power_end += (ec, user_param) =>
                {
                    if (ec && tmp_dic_power != null && tmp_dic_power.ContainsKey(eType))
                    {
                        tmp_dic_power[eType] = power;
                    }

                    if (callBack == null)
                    {
                        return;
                    }
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            callBack(ec);
                        }
                        catch { }
                    }));
                };
                dt.call_set_webfilter_power_async(this.hids, new String[] { XmlDocumentHelper.getXPath(eType) }, new uint[] { power ? 1u : 0u }, null);
            }
            catch { }
        }
        #endregion

        #region add_webfilter_config

        public void add_webfilter_config_async(eFuncType eType, String xpath, String json_string, Action<JResult> callBack)
        {
            // The add, delete and modify wrappers differ only in the op code passed: eAdd, eRemote
            // or eModify.
            set_webfilter_config_async(eType, xml_op_code.eAdd, xpath, json_string, callBack);
        }
        #endregion

        #region del_webfilter_config

        public void del_webfilter_config_async(eFuncType eType, String xpath, String json_string, Action<JResult> callBack)
        {
            set_webfilter_config_async(eType, xml_op_code.eRemote, xpath, json_string, callBack);
        }
        #endregion

        #region modify_webfilter_config

        public void modify_webfilter_config_async(eFuncType eType, String xpath, String json_string, Action<JResult> callBack)
        {
            set_webfilter_config_async(eType, xml_op_code.eModify, xpath, json_string, callBack);
        }
        #endregion

        #region set_webfilter_config

        public void set_webfilter_config_async(eFuncType eType, xml_op_code op_code, String xpath, String json_string, Action<JResult> callBack)
        {
            // "//" is collapsed only in the caller's part, before the base XPath is put in front.
            // So "//rule" becomes "/rule" and then the base followed by "/rule", with "utf8:" in
            // front.
            xpath = xpath.Replace("//", "/");
            xpath = XmlDocumentHelper.getXPath(eType) + xpath;

            xpath = "utf8:" + xpath;
            json_string = "utf8:" + json_string;

            try
            {
                // Filled by the set_webfilter_config event and reported as the result's Message.
                // It stays empty if that event never fires. Tag carries the same success flag as
                // Result.
                String tmp_extra = String.Empty;
                DataTransfer dt = new DataTransfer();
                dt.set_webfilter_config += (extra, ec, user_param) =>
                {
                    tmp_extra = extra;
                };
                dt.set_webfilter_config_end += (ec, user_param) =>
                {
                    if (callBack == null)
                    {
                        return;
                    }
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            callBack(new JResult() { Result = ec, Message = tmp_extra, Tag = ec });
                        }
                        catch { }
                    }));
                };
                dt.call_set_webfilter_config_async(this.hids, xpath, (uint)op_code, json_string, null);
            }
            catch { }
        }
        #endregion

        #region set_webfilter_contents
        public void set_webfilter_contents_async(eFuncType eType, WebXmlConent param, Action<ECR> callBack)
        {
            // Wraps the single item in a list and uses the list overload.
            set_webfilter_contents_async(eType, new List<WebXmlConent>() { param }, callBack);
        }
        public void set_webfilter_contents_async(eFuncType eType, List<WebXmlConent> param, Action<ECR> callBack)
        {
            // Each item is changed in place, so passing the same objects again would add the base
            // XPath and the "utf8:" prefixes a second time.
            param.ForEach(A =>
            {
                A.path = A.path.Replace("//", "/");
                A.path = "utf8:" + XmlDocumentHelper.getXPath(eType) + A.path;
                A.value = "utf8:" + A.value;
            });
            try
            {
                DataTransfer dt = new DataTransfer();
                dt.set_webfilter_contents_end += (ec, user_param) =>
                {
                    try
                    {
                        if (callBack != null)
                        {
                            callBack(ec);
                        }
                    }
                    catch { }
                };
                dt.call_set_webfilter_contents_async(this.hids, param.ToArray(), null);
            }
            catch { }
        }
        #endregion

        #region add_webfilter_text
        public void add_webfilter_text_async(eFuncType eType, WebXmlConent param, Action<bool> callBack)
        {
            // Only the collapsed path is written back to param. The base XPath and prefix stay in
            // a local, whereas value is prefixed in place, and name is sent as given.
            param.path = param.path.Replace("//", "/");
            String tmp_xpath = XmlDocumentHelper.getXPath(eType) + param.path;

            tmp_xpath = "utf8:" + tmp_xpath;
            param.value = "utf8:" + param.value;

            try
            {
                DataTransfer dt = new DataTransfer();
                dt.add_webfilter_text_end += (ec, user_param) =>
                {
                    try
                    {
                        if (callBack != null)
                        {
                            callBack(ec);
                        }
                    }
                    catch { }
                };
                dt.call_add_webfilter_text_async(this.hids, tmp_xpath, param.name, param.value, null);
            }
            catch { }
        }
        #endregion

        #region del_webfilter_config_by_xpath
        /// <summary>
        /// Builds the XPath the same way as the config methods but sends no JSON payload.
        /// </summary>
        public void del_webfilter_config_by_xpath_async(eFuncType eType, String xpath, Action<bool> callBack)
        {
            xpath = xpath.Replace("//", "/");
            xpath = XmlDocumentHelper.getXPath(eType) + xpath;

            xpath = "utf8:" + xpath;
            try
            {
                DataTransfer dt = new DataTransfer();
                dt.del_webfilter_config_by_xpath_end += (ec, user_param) =>
                {
                    try
                    {
                        if (callBack != null)
                        {
                            callBack(ec);
                        }
                    }
                    catch { }
                };
                dt.call_del_webfilter_config_by_xpath_async(this.hids, xpath, null);
            }
            catch { }
        }
        #endregion

        #region set_webfilter_attr
        /// <summary>
        /// Only the XPath gets the base and "utf8:" prefix; the attribute name and value are sent
        /// as given.
        /// </summary>
        public void set_webfilter_attr_async(eFuncType eType, string xpath, string attribute_name, string attribute_value, Action<ECR> callBack)
        {
            xpath = xpath.Replace("//", "/");
            xpath = XmlDocumentHelper.getXPath(eType) + xpath;

            xpath = "utf8:" + xpath;
            try
            {
                DataTransfer dt = new DataTransfer();
                dt.set_webfilter_attr_end += (ec, user_param) =>
                {
                    try
                    {
                        if (callBack != null)
                        {
                            callBack(ec);
                        }
                    }
                    catch { }
                };
                dt.call_set_webfilter_attr_async(this.hids, xpath, attribute_name, attribute_value, null);
            }
            catch { }
        }
        #endregion
    }
}
