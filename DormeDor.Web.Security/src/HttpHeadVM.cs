/*
 * Lists the HTTP header protection rules for one machine and keeps them in step with that
 * machine's rule_http_key_check XML configuration. The list is loaded asynchronously through
 * XmlDocumentViewModel and rebuilt whenever an XmlDocumentChangedNotify for this machine and
 * function arrives. Add and edit open an HttpHeadEditUI dialog and then send JSON to the backend.
 * Every async callback switches back to the Dispatcher before it touches ItemSource or
 * SelectedItem. ShowMask is switched on while a request is outstanding and off when it ends.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;

namespace DormeDor.Web.Security
{
    public class HttpHeadVM : DialogViewModel
    {
        //http环境变量监测 RULE对应的NODE为：rule_http_key_check
        private const  string NodePath = "rule_http_key_check";
        /// <summary>
        /// Identifies this rule set in every XmlDocumentViewModel call, and in the change
        /// notifications that OnXmlDocumentChanged filters on.
        /// </summary>
        private const eFuncType FuncType = eFuncType.ToolBox_rule_http_key_check;

        /// <summary>
        /// Per-machine XML access object, obtained once in the constructor and used for all reads
        /// and writes.
        /// </summary>
        private XmlDocumentViewModel tmp_xml_vm;
        private ObservableCollection<HttpHeaderProtectRuleVO> itemSource;
        private HttpHeaderProtectRuleVO selectedItem;

        public ObservableCollection<HttpHeaderProtectRuleVO> ItemSource { get { return itemSource; } set { if (itemSource != value) { itemSource = value; RaisePropertyChanged("ItemSource"); } } }
        /// <summary>
        /// Changing the selection re-evaluates DeleteCommand, so delete is only enabled while a row
        /// is selected.
        /// </summary>
        public HttpHeaderProtectRuleVO SelectedItem { get { return selectedItem; } set { if (selectedItem != value) { selectedItem = value; RaisePropertyChanged("SelectedItem"); DeleteCommand.RaiseCanExecuteChanged(); } } }
        public RelayCommand<object> EditCommand { get; private set; }

        public HttpHeadVM(String machineId) : base(machineId)
        {
            // Registered per machine id; Dispose removes this registration.
            IMessengerEx.Register(machineId, this, eNotifyType.XmlDocumentChangedNotify, OnXmlDocumentChanged);
            ItemSource = new ObservableCollection<HttpHeaderProtectRuleVO>();
            // Edit is only allowed while a row is selected, because EditRuleItem copies
            // SelectedItem straight away.
            EditCommand = new RelayCommand<object>(EditRuleItem, (canExecute) => { return SelectedItem == null ? false : true; });
            tmp_xml_vm = XmlDocumentViewModel.CreateInstance(machineId);
        }
        protected override void execute_ViewModel_Loaded(object param)
        {
            // isLoaded makes the load run only once. OnXmlDocumentChanged clears the flag to force
            // a reload.
            if (isLoaded) { return; }
            isLoaded = true;
            this.ShowMask = true;

            tmp_xml_vm.AsyncGetXmlDocument(
                XmlDocumentHelper.getXmlPath(eFuncType.ToolBox_rule_http_key_check)
                , false
                , (tmp_result) =>
                {
                    this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // The list is cleared before the null check, so a failed load leaves
                            // an empty list rather than stale rows.
                            ItemSource.Clear();
                            if (tmp_result == null) { ShowMask = false; return; }
                            else
                            {
                                // Each item element under the rule node becomes one row. The rule
                                // and description come from child elements, and id, http_key and
                                // max_len come from attributes.
                                XmlNodeList tmp_nodelist = tmp_result.SelectNodes(string.Format("//{0}/item", NodePath));
                                if (tmp_nodelist != null && tmp_nodelist.Count > 0)
                                {
                                    HttpHeaderProtectRuleVO tmp_vo;
                                    foreach (XmlNode node in tmp_nodelist)
                                    {
                                        tmp_vo = new HttpHeaderProtectRuleVO();
                                        tmp_vo.rule = node.getChildNodeValue("rule");
                                        tmp_vo.description = node.getChildNodeValue("description");
                                        tmp_vo._attributes = new HttpHeaderProtectRuleAttributeVO();
                                        tmp_vo._attributes.id = node.getAttributeValue("id");
                                        tmp_vo._attributes.http_key = node.getAttributeValue("http_key");
                                        tmp_vo._attributes.max_len = node.getAttributeValue("max_len");
                                        ItemSource.Add(tmp_vo);
                                    }
                                }
                                ShowMask = false;
                            }
                        })
                        );
                });
        }
        protected override void execute_AddExec(object param)
        {
            // The new rule starts with an empty attribute object so the dialog's bindings have
            // something to write into. Its id stays empty until the backend returns one.
            HttpHeaderProtectRuleVO tmp_add_vo = new HttpHeaderProtectRuleVO()
            {
                _attributes = new HttpHeaderProtectRuleAttributeVO()
            };
            HttpHeadEditVM tmp_ui_vm = new HttpHeadEditVM(MachineId)
            {
                IsEdit = false,
                Content = tmp_add_vo
            };
            HttpHeadEditUI tmp_ui = new HttpHeadEditUI();
            var result = DialogHelper.ShowSubDialog(tmp_ui, "新增防护规则", tmp_ui_vm, ViewBaseWin);
            // A cancelled or closed dialog returns false or null, and nothing is sent.
            if (result.HasValue == false || result.Value == false) { return; }

            var tmp_injson = new XmlJsonItemVO()
            {
                item = new Json_HttpHeaderProtectRuleVO()
                {
                    rule = tmp_add_vo.rule,
                    description = tmp_add_vo.description,
                    _attributes = new Json_HttpHeaderProtectRuleAttributeVO()
                    {
                        http_key = tmp_add_vo._attributes.http_key,
                        is_official = tmp_add_vo._attributes.is_official,
                        max_len = tmp_add_vo._attributes.max_len,
                        @bool = tmp_add_vo._attributes.@bool
                    },
                }
            };
            this.ShowMask = true;
            string json_string = tmp_injson.ToJsonString();
            // The rule is serialized with a property named _attributes, and every occurrence of
            // that text is renamed to "@attributes" in the JSON string.
            json_string = json_string.Replace("_attributes", "@attributes");

            tmp_xml_vm.add_webfilter_config_async(eFuncType.ToolBox_rule_http_key_check
                , "/"+NodePath
                , json_string
                , (tmp_result) =>
                {
                    // Logging runs on the callback's thread before switching to the Dispatcher. A
                    // failure is described from tmp_result.Tag read as an ECR code.
                    if (tmp_result.Result)
                    {
                        ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_config_async", "新增规则-HTTP请求头防护", OperationLogType.Add, tmp_result.Result, string.Format("新增规则{0}", json_string));
                    }
                    else
                    {
                        ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_config_async", "新增规则-HTTP请求头防护", OperationLogType.Add, tmp_result.Result, ((ECR)tmp_result.Tag).Desc());
                    }
                    this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            ShowMask = false;
                            if (tmp_result == null || tmp_result.Result == false) { return; }
                            // The backend returns the new item's id in Message. The rule is added
                            // to the list only after a success, so the list never holds an unsaved
                            // rule.
                            tmp_add_vo._attributes.id = tmp_result.Message; // tmp_result.Message is ID
                            ItemSource.Add(tmp_add_vo);
                        })
                        );
                });
        }
        private void EditRuleItem(object param)
        {
            // Two separate copies are made: one kept as the baseline for comparison, and one given
            // to the dialog. Cancelling therefore leaves SelectedItem untouched.
            HttpHeaderProtectRuleVO tmpCopyItem = SelectedItem.JsonCopy<HttpHeaderProtectRuleVO>();
            HttpHeadEditVM tmp_ui_vm = new HttpHeadEditVM(MachineId) { IsEdit = true, Content = SelectedItem.JsonCopy<HttpHeaderProtectRuleVO>() };
            HttpHeadEditUI tmp_ui = new HttpHeadEditUI();//编辑
            var result = DialogHelper.ShowSubDialog(tmp_ui, "编辑防护规则", tmp_ui_vm, ViewBaseWin);
            if (result.HasValue == false || result.Value == false) { return; }

            ShowMask = true;
            // A rule with an id already exists in the XML and can be modified in place. A rule
            // without one first needs an id written to its node.
            if (!string.IsNullOrEmpty(tmp_ui_vm.Content._attributes.id))
            {
                // A rule with is_official "0" whose edited copy differs from the baseline (by its
                // Equals) first has is_official set to "1" on its XML node. The modify request is
                // only sent if that attribute write succeeds.
                if (tmp_ui_vm.Content._attributes.is_official == "0" && !tmpCopyItem.Equals(tmp_ui_vm.Content))//外置
                {
                    string tmpXPath = string.Format("/{0}/item[@id='{1}']", NodePath, tmp_ui_vm.Content._attributes.id);
                    //has an id
                    tmp_xml_vm.set_webfilter_attr_async(eFuncType.ToolBox_rule_http_key_check, tmpXPath, "is_official", "1", (tmp_callBack_result) =>
                     {
                         if (tmp_callBack_result == false) { ShowMask = false; return; }
                         webfilter_config_async(tmp_ui_vm.Content);
                     });
                }
                else
                {
                    webfilter_config_async(tmp_ui_vm.Content);
                }
            }
            else
            {
                //no id. xmldoc not generated yet;
                ShowMask = true; //gen id
                // The new id is one more than the largest numeric id in the list. The node is
                // found by its old, empty id, so the XPath matches an item whose id attribute is
                // empty.
                string tmp_new_id = getMaxId().ToString();
                string tmp_old_id = tmp_ui_vm.Content._attributes.id;
                tmp_ui_vm.Content._attributes.id = tmp_new_id;
                string tmpXPath = string.Format("/{0}/item[@id='{1}']", NodePath, tmp_old_id);
                tmp_xml_vm.set_webfilter_attr_async(eFuncType.ToolBox_rule_http_key_check, tmpXPath, "id", tmp_ui_vm.Content._attributes.id, (tmp_callBack_result) =>
                {
                    if (tmp_callBack_result == false) { ShowMask = false; return; }
                    webfilter_config_async(tmp_ui_vm.Content);
                });
            }
        }
        /// <summary>
        /// Asks for confirmation first; Cancel returns without any request. The XPath selects the
        /// item by the selected row's id.
        /// </summary>
        protected override void execute_DeleteExec(object param)
        {
            if (SelectedItem == null) return;
            string tmp_content = "是否确认删除该规则？";

            if (PC.Common.MessageBox.Show(ViewBaseWin, tmp_content, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) { return; }
            ShowMask = true;
            var tmpXpath = "/" + NodePath + "/item[@id='" + SelectedItem._attributes.id + "']";
            tmp_xml_vm.del_webfilter_config_by_xpath_async(eFuncType.ToolBox_rule_http_key_check
                , tmpXpath
                , (tmp_result) =>
                {
                    // SelectedItem is read again when the callback runs, both for the log text and
                    // for the removal below. The selection must still be the deleted row at that
                    // time.
                    ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_del_webfilter_config_by_xpath_async", "删除规则-HTTP请求头防护", OperationLogType.Delete, tmp_result, string.Format("删除规则{0}，{1}", SelectedItem._attributes.id, SelectedItem.ToJsonString()));
                    this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            // The row is removed only if the backend reports success. On failure
                            // the list is left unchanged.
                            if (tmp_result) { ItemSource.Remove(SelectedItem); }
                            ShowMask = false;
                        })
                        );
                });
        }
        protected override bool canExecute_DeleteExec(object param)
        {
            if (SelectedItem == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the edited rule as a modify request and, on success, copies id, rule, description,
        /// http_key and max_len back into the selected row so the list updates without a reload.
        /// </summary>
        private void webfilter_config_async(HttpHeaderProtectRuleVO param)
        {
            var tmp_injson = new XmlJsonItemVO()
            {
                item = param
            };
            string json_string = tmp_injson.ToJsonString();
            // The same "@attributes" renaming as in the add path, applied to the full edited rule.
            json_string = json_string.Replace("_attributes", "@attributes");

            tmp_xml_vm.modify_webfilter_config_async(eFuncType.ToolBox_rule_http_key_check
                , "/" + NodePath
                , json_string
                , (tmp_result) =>
                {
                    if (tmp_result.Result)
                    {
                        ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_config_async", "编辑规则-HTTP请求头防护", OperationLogType.Modify, tmp_result.Result, string.Format("编辑规则{0}", json_string));
                    }
                    else
                    {
                        ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_config_async", "编辑规则{0}-HTTP请求头防护", OperationLogType.Modify, tmp_result.Result, ((ECR)tmp_result.Tag).Desc());
                    }
                    this.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            ShowMask = false;
                            if (tmp_result == null || tmp_result.Result == false) { return; }
                            // The fields are copied onto the existing SelectedItem object instead
                            // of replacing it, so the row stays the same object within ItemSource.
                            SelectedItem._attributes.id = param._attributes.id;
                            SelectedItem.rule = param.rule;
                            SelectedItem.description = param.description;
                            SelectedItem._attributes.http_key = param._attributes.http_key;
                            SelectedItem._attributes.max_len = param._attributes.max_len;
                        })
                        );
                });
        }
        /// <summary>
        /// Reloads the list when another part of the program changes this machine's XML for this
        /// function.
        /// </summary>
        private void OnXmlDocumentChanged(NotificationMessage notify)
        {
            // The notification text carries the machine id, so changes for other machines are
            // ignored.
            if (notify.Notification != MachineId) { return; }
            if (notify.Target == null) { return; }
            try
            {
                // Target is expected to be an eFuncType. If the cast throws, the empty catch drops
                // the notification.
                var target_functype = (eFuncType)notify.Target;
                if (target_functype != eFuncType.ToolBox_rule_http_key_check) { return; }
                // Clearing isLoaded lets execute_ViewModel_Loaded run its full reload again, on
                // the UI thread.
                this.Dispatcher.BeginInvoke(new Action(() => { isLoaded = false; execute_ViewModel_Loaded(null); }));
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Returns one more than the largest id in the list that parses as an int. Empty and
        /// non-numeric ids are skipped. For example, ids "3", "", "7" and "x" give 8, and a list
        /// with no numeric ids gives 1.
        /// </summary>
        private int getMaxId()
        {
            if (ItemSource == null || ItemSource.Count == 0) { return 1; }

            List<string> tmp_ids = ItemSource.Select(A => A._attributes.id).ToList();
            tmp_ids.RemoveAll(A => string.IsNullOrEmpty(A)); //移除空项

            List<int> tmp_lst_ids2 = new List<int>();
            tmp_ids.ForEach(A =>
            {
                int tmp_out = 0;
                if (int.TryParse(A, out tmp_out)) { tmp_lst_ids2.Add(tmp_out); }
            });
            if (tmp_lst_ids2.Count == 0) { return 1; }
            tmp_lst_ids2 = tmp_lst_ids2.OrderByDescending(A => A).ToList();

            return tmp_lst_ids2[0] + 1;
        }

        public override void Dispose()
        {
            // Unregisters from the messenger before base disposal, so no reload is queued for a
            // disposed view model.
            IMessengerEx.Unregister(MachineId, this, eNotifyType.XmlDocumentChangedNotify);
            base.Dispose();
        }
    }
}
