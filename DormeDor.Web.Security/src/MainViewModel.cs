/*
 * Reads the XML configuration in setXmlDocument and builds two lists from it: every rule row, and
 * the switch rules with their value lists. setItemSource then filters the rule rows into
 * ItemSource by SelectedRuleType. Adding and editing first run a RuleSettingUI dialog, then send
 * the rule as JSON built by getRuleJson, and change local rows only in the server callback once it
 * reports success. A switch is sent with the state its binding has already set, and it is turned
 * back if the call fails. ItemSource and ConfigItems are created once in the constructor and
 * afterwards only cleared and refilled, so bindings keep the same collection instances.
 */
using GalaSoft.MvvmLight.Command;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace DormeDor.Web.Security
{
    /// <summary>
    /// 网站漏洞防护 (MainUI): the rules of the four rule types (node per type, Helper.ConvertEx),
    /// shown by the type chosen in the grid header and added or edited through RuleSettingUI; the
    /// switch rules 100-110 (attribute "bool" of their node) with their value lists
    /// (ConfigSettingUI), the banner (Banner_OnUI) and the header rules (HttpHeadUI); and, from
    /// WebSettingViewModel, the white list and block message of JWebSettingUI. All of it is read
    /// from the downloaded web_secure configuration.
    /// </summary>
    public class MainViewModel : WebSettingViewModel
    {
        /// <summary>
        /// The four node types read into rule rows. Their order sets the order in which rows are
        /// grouped in tmp_all_items, and also the order of the filter choices after rule_all.
        /// </summary>
        private static readonly SecurityRuleType[] RuleNodes =
        {
            SecurityRuleType.rule_sql_inject, SecurityRuleType.rule_xss_attach,
            SecurityRuleType.rule_app_attach, SecurityRuleType.rule_user_custom
        };

        /// <summary>
        /// Switch rules in display order with their names; the value list is edited for those in
        /// ListNodes, the banner and the header rules have their own editors.
        /// </summary>
        private static readonly Dictionary<SecurityRuleType, string> ConfigNodes = new Dictionary<SecurityRuleType, string>
        {
            { SecurityRuleType.anti_overflow_filter_on, "溢出规则检测" },
            { SecurityRuleType.anti_filename_parse_vul_filter_on, "文件名解析漏洞检测" },
            { SecurityRuleType.anti_explorer_malform_file_filter_on, "IE畸形DOC检测" },
            { SecurityRuleType.anti_method_filter_on, "访问控制规则" },
            { SecurityRuleType.anti_download_filter_on, "防下载" },
            { SecurityRuleType.active_defense_on, "主动防御" },
            { SecurityRuleType.deny_scanner, "防扫描器" },
            { SecurityRuleType.banner_on, "隐藏服务器的Web环境信息" },
            { SecurityRuleType.rule_x_forwarded_for_check, "防伪造X-Forwarded-For" },
            { SecurityRuleType.response_protect_on, "响应保护" },
            { SecurityRuleType.rule_http_key_check, "HTTP请求头防护" },
        };
        /// <summary>
        /// The switch rules whose item elements are read into a value list. Together with banner_on
        /// and rule_http_key_check, these six of the eleven switches get adv_setting set to true.
        /// </summary>
        private static readonly SecurityRuleType[] ListNodes =
        {
            SecurityRuleType.anti_method_filter_on, SecurityRuleType.anti_download_filter_on,
            SecurityRuleType.active_defense_on, SecurityRuleType.response_protect_on
        };

        /// <summary>
        /// All rule rows of every type. ItemSource only ever holds a filtered subset of the same
        /// objects, so added rows are kept here to survive a change of filter.
        /// </summary>
        private List<SecurityItemVO> tmp_all_items = new List<SecurityItemVO>();

        public List<SecurityRuleType> RuleTypes { get; private set; }

        /// <summary>
        /// rule_all is the filter value that lets setItemSource show every row.
        /// </summary>
        private SecurityRuleType selectedRuleType = SecurityRuleType.rule_all;
        public SecurityRuleType SelectedRuleType
        {
            get { return selectedRuleType; }
            set
            {
                // The view is rebuilt only on a real change, so choosing the same type again does
                // nothing.
                if (selectedRuleType != value)
                {
                    selectedRuleType = value;
                    RaisePropertyChanged("SelectedRuleType");
                    setItemSource();
                }
            }
        }

        private ObservableCollection<SecurityItemVO> itemSource;
        public ObservableCollection<SecurityItemVO> ItemSource
        {
            get { return itemSource; }
            set
            {
                if (itemSource != value)
                {
                    itemSource = value;
                    RaisePropertyChanged("ItemSource");
                }
            }
        }

        private SecurityItemVO selectedItem;
        public SecurityItemVO SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    RaisePropertyChanged("SelectedItem");
                }
            }
        }

        /// <summary>
        /// One entry per ConfigNodes switch, in the dictionary's order, refilled on each load.
        /// </summary>
        private ObservableCollection<SecurityConfigVO> configItems;
        public ObservableCollection<SecurityConfigVO> ConfigItems
        {
            get { return configItems; }
            set
            {
                if (configItems != value)
                {
                    configItems = value;
                    RaisePropertyChanged("ConfigItems");
                }
            }
        }

        /// <summary>
        /// EditCommand can run only while a row is selected. PowerCommand and ConfigCommand expect
        /// the row's SecurityConfigVO as their parameter.
        /// </summary>
        public RelayCommand<object> EditCommand { get; private set; }
        public RelayCommand<object> PowerCommand { get; private set; }
        public RelayCommand<object> ConfigCommand { get; private set; }

        public MainViewModel(string machineId)
            : base(machineId, eFuncType.Web_Security, nameof(rule_web_secure_white_list_vo.rule_web_secure_white_list))
        {
            // rule_all comes first, so the filter offers all rules before the four single types.
            RuleTypes = new List<SecurityRuleType> { SecurityRuleType.rule_all };
            RuleTypes.AddRange(RuleNodes);
            ItemSource = new ObservableCollection<SecurityItemVO>();
            ConfigItems = new ObservableCollection<SecurityConfigVO>();
            EditCommand = new RelayCommand<object>(execute_Edit, (param) => { return SelectedItem != null; });
            PowerCommand = new RelayCommand<object>(execute_Power);
            ConfigCommand = new RelayCommand<object>(execute_Config);
        }

        /// <summary>
        /// Wraps the white list in the object whose property name is the node name passed to the
        /// base constructor.
        /// </summary>
        protected override object getWhiteListVO(XmlJsonItemVO white_list)
        {
            return new rule_web_secure_white_list_vo { rule_web_secure_white_list = white_list };
        }

        internal override void setXmlDocument(XmlDocument tmp_doc)
        {
            // The base reads its own part of the document first; the rows and switches follow.
            base.setXmlDocument(tmp_doc);

            // Cleared first so that loading again replaces the rows instead of adding duplicates.
            tmp_all_items.Clear();
            foreach (SecurityRuleType tmp_type in RuleNodes)
            {
                // The XPath selects item elements under every node named by ConvertEx of the type,
                // at any depth.
                foreach (XmlNode node in tmp_doc.SelectNodes(string.Format("//{0}/item", Helper.ConvertEx(tmp_type))))
                {
                    // A check counts as on only when its attribute is "1"; any other value, or a
                    // missing attribute, gives false. check_ua alone is null when absent, so a
                    // rule read without it is later sent without it.
                    tmp_all_items.Add(new SecurityItemVO
                    {
                        RType = tmp_type,
                        rule = node.getChildNodeValue("rule"),
                        description = node.getChildNodeValue("description"),
                        _attributes = new SecurityAttributeVO
                        {
                            id = node.getAttributeValue("id"),
                            check_url = node.getAttributeValue("check_url") == "1",
                            check_post = node.getAttributeValue("check_post") == "1",
                            check_cookie = node.getAttributeValue("check_cookie") == "1",
                            check_ua = node.ContainAttribute("check_ua") ? node.getAttributeValue("check_ua") == "1" : (bool?)null
                        }
                    });
                }
            }
            // The visible rows are rebuilt with the current filter once the full list is complete.
            setItemSource();

            ConfigItems.Clear();
            foreach (var tmp_config in ConfigNodes)
            {
                // Unlike the rules, a switch node is looked up by the enum's own name as a direct
                // child of the root element.
                XmlNode node = tmp_doc.DocumentElement == null ? null : tmp_doc.DocumentElement.SelectSingleNode(tmp_config.Key.ToString());
                SecurityConfigVO tmp_vo = new SecurityConfigVO
                {
                    id = tmp_config.Key,
                    name = tmp_config.Value,
                    power = node.getAttributeValue("bool") == "1",
                    adv_setting = ListNodes.Contains(tmp_config.Key) || tmp_config.Key == SecurityRuleType.banner_on || tmp_config.Key == SecurityRuleType.rule_http_key_check,
                    item = new ObservableCollection<string>()
                };
                // The banner's value list holds at most one entry: its non-empty "value"
                // attribute.
                if (tmp_config.Key == SecurityRuleType.banner_on && !string.IsNullOrEmpty(node.getAttributeValue("value")))
                {
                    tmp_vo.item.Add(node.getAttributeValue("value"));
                }
                if (ListNodes.Contains(tmp_config.Key))
                {
                    // Entries are the inner text of each item element, found through the ConvertEx
                    // name rather than the direct child used for the switch itself.
                    foreach (XmlNode item in tmp_doc.SelectNodes(string.Format("//{0}/item", Helper.ConvertEx(tmp_config.Key))))
                    {
                        tmp_vo.item.Add(item.InnerText);
                    }
                }
                ConfigItems.Add(tmp_vo);
            }
        }

        private void setItemSource()
        {
            // Clears and refills the same collection. Example: with the filter rule_xss_attach,
            // only rows of that type are re-added, and they are the same objects as in
            // tmp_all_items, so edits to a row show in both lists.
            ItemSource.Clear();
            tmp_all_items.Where(A => SelectedRuleType == SecurityRuleType.rule_all || A.RType == SelectedRuleType)
                .ToList().ForEach(A => ItemSource.Add(A));
        }

        /// <summary>
        /// JSON of one rule; the id goes with an edit, check_ua only when it is set.
        /// </summary>
        private static string getRuleJson(SecurityItemVO vo, bool with_id)
        {
            SecurityAttributeVO a = vo._attributes;
            Json_SecurityItemVO2 tmp_item;
            // Picks one of four shapes from two facts. With an id and check_ua set, it uses VO5.
            // With an id alone, VO3. With check_ua alone, VO4, as for a new rule whose check_ua
            // the dialog set to false, which sends "0". Otherwise VO2.
            if (with_id && a.check_ua.HasValue)
            {
                // The subclass initializer fills the hiding _attributes property of the subclass,
                // so the cast is needed to pass that same object to setChecks.
                tmp_item = new Json_SecurityItemVO5 { _attributes = new Json_SecurityAttributeVO5 { id = a.id, check_ua = flag(a.check_ua.Value) } };
                setChecks(((Json_SecurityItemVO5)tmp_item)._attributes, a);
            }
            else if (with_id)
            {
                tmp_item = new Json_SecurityItemVO3 { _attributes = new Json_SecurityAttributeVO3 { id = a.id } };
                setChecks(((Json_SecurityItemVO3)tmp_item)._attributes, a);
            }
            else if (a.check_ua.HasValue)
            {
                tmp_item = new Json_SecurityItemVO4 { _attributes = new Json_SecurityAttributeVO4 { check_ua = flag(a.check_ua.Value) } };
                setChecks(((Json_SecurityItemVO4)tmp_item)._attributes, a);
            }
            else
            {
                tmp_item = new Json_SecurityItemVO2 { _attributes = new Json_SecurityAttributeVO2() };
                setChecks(tmp_item._attributes, a);
            }
            // rule and description are not hidden by any subclass, so setting them through the
            // base reference works for every shape.
            tmp_item.rule = vo.rule;
            tmp_item.description = vo.description;
            // The serializer cannot emit an "@" name, so the placeholder is renamed to the
            // "@attributes" key the server expects.
            return new XmlJsonItemVO { item = tmp_item }.ToJsonString().Replace("_attributes", "@attributes");
        }

        /// <summary>
        /// Accepts the base attribute type, so all four attribute shapes share this code.
        /// </summary>
        private static void setChecks(Json_SecurityAttributeVO2 json, SecurityAttributeVO a)
        {
            json.check_url = flag(a.check_url);
            json.check_post = flag(a.check_post);
            json.check_cookie = flag(a.check_cookie);
        }

        private static string flag(bool value)
        {
            // Uses the same "1" that setXmlDocument reads as true.
            return value ? "1" : "0";
        }

        /// <summary>
        /// 添加自定义规则
        /// </summary>
        protected override void execute_AddExec(object param)
        {
            // A new rule is always of the user-defined type, and its attributes have no id until
            // the server replies.
            SecurityItemVO tmp_add_vo = new SecurityItemVO { RType = SecurityRuleType.rule_user_custom, _attributes = new SecurityAttributeVO() };
            RuleSettingViewModel tmp_ui_vm = new RuleSettingViewModel(MachineId) { Content = tmp_add_vo };
            var result = DialogHelper.ShowSubDialog(new RuleSettingUI(), "添加规则", tmp_ui_vm, ViewBaseWin);
            // A null result (closed without an answer) and false are both treated as cancel.
            if (result.HasValue == false || result.Value == false) { return; }
            // The dialog edited tmp_add_vo itself, so its current values are the ones sent.
            addRule(tmp_add_vo);
        }

        /// <summary>
        /// Sends a new rule; the row is listed once the server has taken it, with the id from the
        /// reply.
        /// </summary>
        internal void addRule(SecurityItemVO tmp_add_vo)
        {
            // No id is sent, because the server assigns one.
            string json_string = getRuleJson(tmp_add_vo, false);
            // The mask stays on until the callback, which clears it on both success and failure.
            ShowMask = true;
            tmp_xml_vm.add_webfilter_config_async(eFuncType.Web_Security, "/" + Helper.ConvertEx(tmp_add_vo.RType), json_string, (tmp_result) =>
            {
                // The log records the sent JSON on success, and on failure the description of the
                // error code taken from Tag.
                ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_config_async", "添加规则-网站漏洞防护", OperationLogType.Add, tmp_result.Result, tmp_result.Result ? json_string : ((ECR)tmp_result.Tag).Desc());
                ShowMask = false;
                if (!tmp_result.Result)
                {
                    PC.Common.MessageBox.Show(ViewBaseWin, "添加失败！" + ((ECR)tmp_result.Tag).Desc());
                    return;
                }
                tmp_add_vo._attributes.id = tmp_result.Message; // the reply carries the new id
                // The row goes into the full list and the view is rebuilt, so it appears only
                // while the filter is rule_all or rule_user_custom.
                tmp_all_items.Add(tmp_add_vo);
                setItemSource();
            });
        }

        /// <summary>
        /// 编辑规则 (double-click in MainUI); the dialog edits a copy.
        /// </summary>
        private void execute_Edit(object param)
        {
            // The row is captured now, so the update reaches the row that was selected when the
            // dialog opened, even if the selection changes later.
            SecurityItemVO tmp_select_vo = SelectedItem;
            if (tmp_select_vo == null) { return; }
            // The dialog works on a copy, so a cancel or a failed save leaves the row untouched.
            RuleSettingViewModel tmp_ui_vm = new RuleSettingViewModel(MachineId) { Content = tmp_select_vo.JsonCopy<SecurityItemVO>() };
            var result = DialogHelper.ShowSubDialog(new RuleSettingUI(), "编辑规则", tmp_ui_vm, ViewBaseWin);
            if (result.HasValue == false || result.Value == false) { return; }
            editRule(tmp_select_vo, tmp_ui_vm.Content);
        }

        /// <summary>
        /// Sends the edited copy of a rule (matched by its id); the row takes the values once the
        /// server has them.
        /// </summary>
        internal void editRule(SecurityItemVO tmp_select_vo, SecurityItemVO tmp_edit_vo)
        {
            // The id is included so the server can match the rule being changed.
            string json_string = getRuleJson(tmp_edit_vo, true);
            ShowMask = true;
            tmp_xml_vm.modify_webfilter_config_async(eFuncType.Web_Security, "/" + Helper.ConvertEx(tmp_edit_vo.RType), json_string, (tmp_result) =>
            {
                ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_config_async", "编辑规则-网站漏洞防护", OperationLogType.Modify, tmp_result.Result, tmp_result.Result ? json_string : ((ECR)tmp_result.Tag).Desc());
                ShowMask = false;
                if (!tmp_result.Result)
                {
                    PC.Common.MessageBox.Show(ViewBaseWin, "编辑失败！" + ((ECR)tmp_result.Tag).Desc());
                    return;
                }
                // Values are written into the original row object, which both lists share, so the
                // grid updates through property change without a rebuild. _attributes takes the
                // copy's object.
                tmp_select_vo.rule = tmp_edit_vo.rule;
                tmp_select_vo.description = tmp_edit_vo.description;
                tmp_select_vo._attributes = tmp_edit_vo._attributes;
            });
        }

        /// <summary>
        /// Switches a rule on or off (attribute "bool"); a failure puts the switch back. The banner
        /// is switched on by saving its text, so it opens its editor while it has none.
        /// </summary>
        private void execute_Power(object param)
        {
            SecurityConfigVO tmp_vo = param as SecurityConfigVO;
            if (tmp_vo == null) { return; }
            // power already holds the state the user asked for. A banner switched on with no text
            // opens its editor instead of being sent; execute_Config switches it off again if the
            // editor is not confirmed.
            if (tmp_vo.id == SecurityRuleType.banner_on && tmp_vo.power && tmp_vo.item.Count == 0)
            {
                execute_Config(tmp_vo);
                return;
            }
            // The requested state is captured before the async call, so the log and the rollback
            // both use the value that was sent.
            bool tmp_power = tmp_vo.power;
            ShowMask = true;
            // The path uses the enum name, the same name used to find the node when loading.
            tmp_xml_vm.set_webfilter_attr_async(eFuncType.Web_Security, "/" + tmp_vo.id.ToString(), "bool", flag(tmp_power), (ec) =>
            {
                ClientLog.UploadLogToCloudCenter(MachineId, "DataTransfer.call_set_webfilter_attr_async", (tmp_power ? "开启" : "关闭") + tmp_vo.name, tmp_power ? OperationLogType.Open : OperationLogType.Close, ec, ec.Desc());
                // UI state is changed through the Dispatcher, since the callback may run off the
                // UI thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowMask = false;
                    if (ec)
                    {
                        return;
                    }
                    // On failure the switch is put back to the state it had before it was toggled.
                    tmp_vo.power = !tmp_power;
                    PC.Common.MessageBox.Show(ViewBaseWin, "设置失败！" + ec.Desc());
                }));
            });
        }

        /// <summary>
        /// 高级设置 of a switch rule.
        /// </summary>
        private void execute_Config(object param)
        {
            SecurityConfigVO tmp_vo = param as SecurityConfigVO;
            if (tmp_vo == null) { return; }
            if (tmp_vo.id == SecurityRuleType.banner_on)
            {
                var result = DialogHelper.ShowSubDialog(new Banner_OnUI(tmp_vo, MachineId), tmp_vo.name, null, ViewBaseWin);
                // Any result other than true, with still no banner text, leaves the banner off.
                // This pairs with the redirect in execute_Power.
                if (result != true && tmp_vo.item.Count == 0)
                {
                    tmp_vo.power = false;
                }
                return;
            }
            if (tmp_vo.id == SecurityRuleType.rule_http_key_check)
            {
                // The header-rule editor gets only the machine id, not this row, and its result is
                // ignored.
                DialogHelper.ShowSubDialog(new HttpHeadUI(MachineId), tmp_vo.name, null, ViewBaseWin);
                return;
            }
            // Any other switch edits its own row through ConfigSettingViewModel; the dialog result
            // is not checked here.
            ConfigSettingViewModel tmp_ui_vm = new ConfigSettingViewModel(MachineId) { item = tmp_vo };
            DialogHelper.ShowSubDialog(new ConfigSettingUI(), tmp_vo.name, tmp_ui_vm, ViewBaseWin);
        }
    }
}
