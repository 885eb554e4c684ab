using GalaSoft.MvvmLight.Command;
using JRpc.DataTransfer;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;

namespace DormeDor.Web.Security
{
    /// <summary>
    /// White list and block message of one web-filter module, as 001's JWebSettingUI edits them
    /// (SaveConfigEx, ResetConfigEx, ResetDefaultCommand; the view binds Config). They are kept in
    /// the module's configuration XML (XmlDocumentHelper.getXmlPath, root getXPath) under the
    /// names of 002's WebConfigVO: every white-listed site is an item of the white-list node with
    /// local_sites (the site) and child_pages/item (its pages; none = the whole site), as
    /// XmlJson_WebConfigVO holds it, and the message is the root's tip_info. In the list a site
    /// entry has Key = Value = site and an empty Tag, a page entry Key = site + page, Value = site
    /// and Tag = page.
    /// </summary>
    public class WebSettingViewModel : DialogViewModel
    {
        private const string HoldMsgNode = nameof(WebConfigVO.tip_info);

        private readonly eFuncType FuncType;
        private readonly string WhiteListNode;
        protected XmlDocumentViewModel tmp_xml_vm;

        /// <summary>
        /// Values last loaded or saved; ResetConfigEx puts them back.
        /// </summary>
        private List<CheckKeyValue> tmp_saved_white_list = new List<CheckKeyValue>();
        private string tmp_saved_hold_msg = string.Empty;

        /// <summary>
        /// The list and message on show (white_list, tip_info).
        /// </summary>
        public WebConfigVO Config { get; private set; }

        public RelayCommand<object> ResetDefaultCommand { get; private set; }

        public WebSettingViewModel(string machineId, eFuncType funcType, string whiteListNode = nameof(WebConfigVO.white_list))
            : base(machineId)
        {
            FuncType = funcType;
            WhiteListNode = whiteListNode;
            Config = new WebConfigVO { white_list = new ObservableCollection<CheckKeyValue>(), tip_info = string.Empty };
            tmp_xml_vm = XmlDocumentViewModel.CreateInstance(machineId);
            ResetDefaultCommand = new RelayCommand<object>(execute_ResetDefault);
        }

        /// <summary>
        /// Downloads the module's configuration again on every load, so a reopened screen shows
        /// what the server holds.
        /// </summary>
        protected override void execute_ViewModel_Loaded(object param)
        {
            base.execute_ViewModel_Loaded(param);
            ShowMask = true;
            tmp_xml_vm.AsyncGetXmlDocument(XmlDocumentHelper.getXmlPath(FuncType), false, (tmp_doc) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowMask = false;
                    if (tmp_doc == null)
                    {
                        return;
                    }
                    setXmlDocument(tmp_doc);
                }));
            });
        }

        /// <summary>
        /// Takes the white list and the message from the downloaded document.
        /// </summary>
        internal virtual void setXmlDocument(XmlDocument tmp_doc)
        {
            tmp_saved_white_list = new List<CheckKeyValue>();
            foreach (XmlNode node in tmp_doc.SelectNodes(string.Format("//{0}/item", WhiteListNode)))
            {
                string tmp_site = node.getChildNodeValue("local_sites");
                if (string.IsNullOrEmpty(tmp_site))
                {
                    continue;
                }
                XmlNodeList tmp_pages = node.SelectNodes("child_pages/item");
                if (tmp_pages.Count == 0)
                {
                    tmp_saved_white_list.Add(new CheckKeyValue { Key = tmp_site, Value = tmp_site, Tag = string.Empty });
                    continue;
                }
                foreach (XmlNode page in tmp_pages)
                {
                    tmp_saved_white_list.Add(new CheckKeyValue { Key = tmp_site + page.InnerText, Value = tmp_site, Tag = page.InnerText });
                }
            }
            XmlNode tmp_msg_node = tmp_doc.DocumentElement == null ? null : tmp_doc.DocumentElement.SelectSingleNode(HoldMsgNode);
            tmp_saved_hold_msg = tmp_msg_node == null ? string.Empty : tmp_msg_node.InnerText;
            ResetConfigEx();
        }

        /// <summary>
        /// Drops unsaved edits: the list (same collection, which the view holds) and the message
        /// go back to the values last loaded or saved.
        /// </summary>
        public void ResetConfigEx()
        {
            Config.white_list.Clear();
            tmp_saved_white_list.ForEach(A => Config.white_list.Add(new CheckKeyValue { Key = A.Key, Value = A.Value, Tag = A.Tag }));
            Config.tip_info = tmp_saved_hold_msg;
        }

        /// <summary>
        /// JSON of the white-list node written under the module's root.
        /// </summary>
        protected virtual object getWhiteListVO(XmlJsonItemVO white_list)
        {
            return new Dictionary<string, object> { { WhiteListNode, white_list } };
        }

        /// <summary>
        /// Writes the message when it changed, then the white list (the old node is removed and
        /// the whole list added again).
        /// </summary>
        public void SaveConfigEx()
        {
            List<CheckKeyValue> tmp_white_list = Config.white_list.Select(A => new CheckKeyValue { Key = A.Key, Value = A.Value, Tag = A.Tag }).ToList();
            string tmp_hold_msg = Config.tip_info ?? string.Empty;
            ShowMask = true;
            if (tmp_hold_msg == tmp_saved_hold_msg)
            {
                saveWhiteList(tmp_white_list);
                return;
            }
            WebXmlConent tmp_content = new WebXmlConent { is_attr = false, path = string.Empty, name = HoldMsgNode, value = tmp_hold_msg };
            tmp_xml_vm.set_webfilter_contents_async(FuncType, tmp_content, (ec) =>
            {
                ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_contents_async", "保存提示信息", OperationLogType.Modify, ec, ec.Desc());
                if (!ec)
                {
                    saveFailed(ec.Desc());
                    return;
                }
                tmp_saved_hold_msg = tmp_hold_msg;
                saveWhiteList(tmp_white_list);
            });
        }

        private void saveWhiteList(List<CheckKeyValue> tmp_white_list)
        {
            // A whole-site entry covers its pages, so such a site is written without pages.
            List<XmlJson_WebConfigVO> tmp_sites = tmp_white_list.GroupBy(A => A.Value).Select(G => new XmlJson_WebConfigVO
            {
                local_sites = G.Key,
                child_pages = G.Any(A => A.Tag == null || string.IsNullOrEmpty(A.Tag.ToString()))
                    ? new List<XmlJsonItemVO>()
                    : G.Select(A => new XmlJsonItemVO { item = A.Tag.ToString() }).ToList()
            }).ToList();
            string json_string = getWhiteListVO(new XmlJsonItemVO { item = tmp_sites }).ToJsonString();

            tmp_xml_vm.del_webfilter_config_by_xpath_async(FuncType, "/" + WhiteListNode, (tmp_del_result) =>
            {
                tmp_xml_vm.add_webfilter_config_async(FuncType, string.Empty, json_string, (tmp_result) =>
                {
                    ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_config_async", "保存白名单", OperationLogType.Modify, tmp_result.Result, tmp_result.Result ? json_string : ((ECR)tmp_result.Tag).Desc());
                    if (!tmp_result.Result)
                    {
                        saveFailed(((ECR)tmp_result.Tag).Desc());
                        return;
                    }
                    ShowMask = false;
                    tmp_saved_white_list = tmp_white_list;
                });
            });
        }

        private void saveFailed(string desc)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ShowMask = false;
                PC.Common.MessageBox.Show(ViewBaseWin, "保存失败！" + desc);
            }));
        }

        /// <summary>
        /// 恢复默认: no white-listed site and no message.
        /// </summary>
        private void execute_ResetDefault(object param)
        {
            if (PC.Common.MessageBox.Show(ViewBaseWin, "是否确认恢复默认设置？", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            Config.white_list.Clear();
            Config.tip_info = string.Empty;
            SaveConfigEx();
        }
    }
}
