/*
 * View model for a dialog that lists the file monitoring and protection rules of one machine, lets
 * the user add, edit, delete or clear them, and switches the protection zone on or off. The
 * constructor asks AsveSecModelControl whether the zone is enabled and subscribes to messenger
 * notifications. On first load it waits for both the website list and the rule list before
 * building ItemsSource, then checks the advanced protection state that limits how many rules can
 * be added. Each change goes through an asynchronous AsveSecModelControl call, with ShowMask
 * raised before the call and cleared in its callback. The local list changes only when that
 * callback reports success, after which a NotifyStateChange is broadcast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JRpc.AsveSecModelControl;
using System.Windows;
using PC.Common;
using System.Collections.ObjectModel;
using DormeDor.Web.AntiTamper;
using JRpc.DataTransfer;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MessageBox = PC.Common.MessageBox;


namespace DormeDor.Web.AntiTamperFileMonitor
{
    public class MainViewModel : DialogViewModel
    {
        /// <summary>
        /// Per-machine website list used to map a protected path to its site name; filled by
        /// getWebSitesAsync during load and read by exec_Loaded and execute_AddExec.
        /// </summary>
        private WebSiteViewModel website_vm;
        
        /// <summary>
        /// Set by GetHighProtectState and by Web_High power notifications; while false,
        /// execute_AddExec refuses to add a rule once the list holds one.
        /// </summary>
        private bool _highProtectState;
        #region 功能菜单
        private FuncMeunVO func;
        /// <summary>
        /// Raises the change notification only when a different reference is assigned.
        /// </summary>
        public FuncMeunVO Func
        {
            get { return func; }
            set
            {
                if (func != value)
                {
                    func = value;
                    this.RaisePropertyChanged("Func");
                }
            }
        }
        #endregion
        #region 列表源
        /// <summary>
        /// Bound list of rule view items; exec_Loaded replaces it with a new collection, so
        /// bindings depend on the ItemsSource change notification.
        /// </summary>
        private ObservableCollection<WebAntiTamperInfoVO> itemsSource = new ObservableCollection<WebAntiTamperInfoVO>();
        public ObservableCollection<WebAntiTamperInfoVO> ItemsSource
        {
            get
            {
                return itemsSource;
            }
            set
            {
                if (itemsSource != value)
                {
                    itemsSource = value;

                    this.RaisePropertyChanged("ItemsSource");
                }

            }
        }
        #endregion
        #region 设置例外操作命令
        /// <summary>
        /// Opens the exception process dialog for this zone; wired to exec_SetExcepProcess in the
        /// constructor.
        /// </summary>
        public RelayCommand SetExcepProcessCommand { get; private set; }
        #endregion
        #region 编辑项命令
        /// <summary>
        /// Takes the WebAntiTamperInfoVO to edit as its parameter; other parameter types are
        /// ignored by exec_EditItem.
        /// </summary>
        public RelayCommand<object> EditItemCommand { get; private set; }
        #endregion
        #region 清空规则命令
        /// <summary>
        /// Removes every rule at once through exec_DeleteAll.
        /// </summary>
        public RelayCommand<object> DeleteAllCommand { get; private set; }
        #endregion

        /// <summary>
        /// Builds the commands, starts the enabled-state query and registers the two messenger
        /// handlers that Dispose later unregisters.
        /// </summary>
        public MainViewModel(string machieId)
            : base(machieId)
        {
          
            // Zone id passed to the zone enable query, to every set-zone call in SavePower and to
            // the exception process dialog.
            SystemProtectID = 4;
            Func = FuncMeunViewModel.CreateInstance(machieId).GetMeunByType(eFuncType.Web_AntiTamperFileMonitor);
            website_vm = WebSiteViewModel.CreateInstance(machieId);
            SetExcepProcessCommand = new RelayCommand(exec_SetExcepProcess);
            EditItemCommand = new RelayCommand<object>(exec_EditItem);
            DeleteAllCommand = new RelayCommand<object>(exec_DeleteAll);

            //获取开启状态
            
            var obj1 = new AsveSecModelControl();
            // Power takes the state the service reports; the end handler does nothing, so a failed
            // query leaves Power at its previous value.
            obj1.query_zone_enable += delegate(bool is_enabled, ECR ec, object user_param)
            {
                Power = is_enabled;
            };
            obj1.query_zone_enable_end += delegate(ECR ec, object user_param)
            {
            };
            obj1.call_query_zone_enable_async(hids, SystemProtectID);
            // A state change broadcast by any other sender clears isLoaded so the next Loaded
            // event refetches everything; this instance's own broadcasts are ignored by the sender
            // check.
            IMessengerEx.Register(machieId, this, eNotifyType.NotifyStateChange, tmp_notify_param =>
            {
                var tmp_sender = tmp_notify_param.Sender;
                if (tmp_sender == this)
                    return;
                isLoaded = false;
            });

            // Power notifications carry the machine id in Notification, an eFuncType in Sender and
            // the new state in Target; messages for other machines are dropped.
            IMessengerEx.Register(machieId, this, eNotifyType.NotifyFuncPower, delegate(NotificationMessage tmp_notify_param)
            {
                if (tmp_notify_param.Notification != MachineId)
                    return;
                if ((eFuncType)tmp_notify_param.Sender == eFuncType.Web_AntiTamperFileMonitor)
                {
                    // Target is read through ToString and bool.Parse, so it must render as "True"
                    // or "False"; the Web_High branch below casts Target to bool directly.
                    Power = bool.Parse(tmp_notify_param.Target.ToString());
                }
                else if ((eFuncType)tmp_notify_param.Sender == eFuncType.Web_High)
                {
                    _highProtectState = (bool)tmp_notify_param.Target;
                }
            });
            
        }
        /// <summary>
        /// Loads once per isLoaded cycle. The website list and the rule list arrive through two
        /// independent callbacks that share ls_anti and tmp_count; whichever finishes second brings
        /// the count to 2 and dispatches exec_Loaded. For example, websites done gives count 1 and
        /// nothing happens; the rules end callback then gives 2 and triggers the build. The mask
        /// stays up until GetHighProtectState clears it.
        /// </summary>
        protected override void execute_ViewModel_Loaded(object param)
        {

      
            if (isLoaded)
                return;
            isLoaded = true;
            ShowMask = true;
            int tmp_count = 0;

            List<WebAntiTamperNewInfo> ls_anti = new List<WebAntiTamperNewInfo>();
            // This callback counts as one of the two completions exec_Loaded waits for.
            website_vm.getWebSitesAsync(false,delegate
            {
                tmp_count++;
                if (tmp_count >= 2)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                      {
                          exec_Loaded(ls_anti);
                      }));
                    
                }
            });
            
            var obj1 = new AsveSecModelControl();
            // Each batch of rules is appended to the shared list; a null or empty batch adds
            // nothing.
            obj1.get_anti_tamper_new_rules += delegate(WebAntiTamperNewInfo[] rules, ECR ec, object user_param)
            {
                
                if (rules == null || rules.Length == 0)
                {
                    return;
                }
                ls_anti.AddRange(rules);
            };
            // The end callback counts as the second completion whatever ec holds, so on failure
            // the list is built from whatever rules had arrived.
            obj1.get_anti_tamper_new_rules_end += delegate(ECR ec, object user_param)
            {
                tmp_count++;
                if (tmp_count >= 2)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        exec_Loaded(ls_anti);
                    }));

                }
            };

            obj1.call_get_anti_tamper_new_rules_async(hids);
        }
        /// <summary>
        /// Turns raw rules into view items sorted by site name. It always starts from a new
        /// collection, so reloading never duplicates entries.
        /// </summary>
        private void exec_Loaded(List<WebAntiTamperNewInfo> ls_anti)
        {
            
            ItemsSource = new ObservableCollection<WebAntiTamperInfoVO>();
            // With no rules the list stays empty, but the advanced state is still queried so its
            // callback clears the mask.
            if (ls_anti == null || ls_anti.Count==0)
            {
               
                //获取开启状态
                GetHighProtectState();
                return;
            }
            
            var tmp_anti = new List<WebAntiTamperInfoVO>();
            foreach(var tmp_rule in ls_anti)
            {
                // Rules with an empty protect_path are skipped entirely.
                if (!string.IsNullOrEmpty(tmp_rule.protect_path))
                {
                    var tmp_path = tmp_rule.protect_path;

                    // The converted path is used both for the site lookup and as the displayed and
                    // stored path.
                    tmp_path = Resource.LinuxConvert(tmp_path, MachineId, true);
                    var tmp_site = website_vm.getWebSiteByPath(tmp_path);
                    // A path matching no known website is grouped under the custom-path label.
                    if (tmp_site == null)
                    {
                        tmp_site = new WebSiteInfo();
                        tmp_site.SiteName = "自定义路径";
                    }

                    var tmp_sub = new WebAntiTamperInfoVO();
                    tmp_sub.SiteHost = tmp_site.SiteName;
                    tmp_sub.WebAntiPath = tmp_path;
                    tmp_sub.is_open = tmp_rule.is_open;
                    tmp_sub.AllowCreate = tmp_rule.is_allow_create;
                    tmp_sub.AllowDel = tmp_rule.is_allow_delete;
                    // reserve3 carries the rights string that SetRight parses; GetRight produces
                    // the same field again when the rule is saved.
                    tmp_sub.SetRight(tmp_rule.reserve3);
                    tmp_sub.IsFolder = Helper.IsFolder(tmp_path);
                    // is_open selects the label: open rules are shown as protected paths, the
                    // others as monitored paths.
                    tmp_sub.Desc = tmp_rule.is_open ? "[受保护路径]" : "[受监控路径]";

                    tmp_sub.SubItems = new ObservableCollection<string>();
                    if (tmp_rule.except_path != null)
                    {
                        tmp_rule.except_path.ToList().ForEach(U =>
                            {
                                tmp_sub.SubItems.Add(U);
                            });
                    }
                    tmp_anti.Add(tmp_sub);
                }

            }
            // Groups rules by site name before they are added to the bound list; OrderBy is
            // stable, so rules of one site keep their server order.
            tmp_anti = tmp_anti.OrderBy(A => A.SiteHost).ToList();
            tmp_anti.ForEach(A =>
                {
                    ItemsSource.Add(A);
                });

            //获取开启状态
            GetHighProtectState();
        }
        /// <summary>
        /// Adds one rule. The dialog edits its own item, a JSON copy of it becomes the list entry,
        /// and the entry is appended only after the server accepts the rule.
        /// </summary>
        protected override void execute_AddExec(object param)
        {
            // Without advanced protection only one rule may exist; an empty list always lets the
            // first rule through.
            if (ItemsSource.Count > 0 && !_highProtectState)
            {
                MessageBox.Show(ViewBaseWin, "请开通高级防护，再添加更多规则。默认只有一条。");
                return;
            }
            var tmp_add_vm = new WebAntiEditViewModel(MachineId);
            tmp_add_vm.item.is_open = false;
            var tmp_add_ui = new WebAntiEditUI();
            // A null dialog result counts as cancel.
            var tmp_result = (DialogHelper.ShowSubDialog(tmp_add_ui, "新增规则", tmp_add_vm, ViewBaseWin) ?? false);
            if (!tmp_result)
                return;
            // The JSON copy detaches the list entry from the dialog's item.
            var subItem = JsonHelper.JsonCopy<WebAntiTamperInfoVO>(tmp_add_vm.item);
            // The label is set to the protected-path text whatever is_open holds, unlike
            // exec_Loaded.
            subItem.Desc = "[受保护路径]";
            subItem.SubItems = new ObservableCollection<string>();
            subItem.WebAntiPath = Resource.LinuxConvert(subItem.WebAntiPath, MachineId, true);
            if (tmp_add_vm.item.SubItems != null && tmp_add_vm.item.SubItems.Count > 0)
            {
                tmp_add_vm.item.SubItems.ToList().ForEach(A =>
                {
                    subItem.SubItems.Add(A);
                });
            }
            
            var site_info = website_vm.getWebSiteByPath(subItem.WebAntiPath);
            if (site_info == null)
            {
                subItem.SiteHost = "自定义路径";
            }
            else
            {
                subItem.SiteHost = site_info.SiteName;
            }
            // Request built from the converted path, the copied exceptions and the rights string
            // from GetRight.
            var temp = new WebAntiTamperNewInfo()
            {
                is_open = subItem.is_open,
                is_allow_create = subItem.AllowCreate,
                is_allow_delete = subItem.AllowDel,
                protect_path = subItem.WebAntiPath,
                except_path = subItem.SubItems.ToArray(),
                reserve3 = subItem.GetRight()
            };
            // The request never carries an empty or whitespace-only reserve3; such a value is
            // replaced by a fixed string.
            if (string.IsNullOrWhiteSpace(temp.reserve3))
            {
                temp.reserve3 = "test";
            }

            
            ShowMask = true;
            var obj = new AsveSecModelControl();
            // Runs on the UI thread through Dispatcher. It clears the mask and progress text. On
            // failure it shows and logs the error; on success it logs the request as JSON, appends
            // the entry and broadcasts the change.
            obj.add_anti_tamper_new_rule_end += delegate(ECR ec, object user_param)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    
                    ShowMask = false;
                    MaskMessage = "";
                    if (!ec)
                    {
                        string ErrorDesc = ec.Desc();
                        MessageBox.Show(ViewBaseWin, ErrorDesc);
                        ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_add_anti_tamper_new_rule_async", "新增规则-文件监控与防护", OperationLogType.eAddRule, ec, ec.Desc());
                        return;
                    }
                    ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_add_anti_tamper_new_rule_async", "新增规则-文件监控与防护", OperationLogType.eAddRule, ec, "新增规则" + JsonHelper.ToJsonString(temp));
                    ItemsSource.Add(subItem);
                    IMessengerEx.Send(new NotificationMessage(this, MachineId), eNotifyType.NotifyStateChange);
                }));
            };
            // Progress callbacks are subscribed only when the rights string contains "integer" or
            // "warn". Each successful callback adds 100 to the shown count, so three callbacks
            // show 300.
            if (temp.reserve3.Contains("integer") || temp.reserve3.Contains("warn"))
            {
                int count = 0;
                obj.add_anti_tamper_new_rule += delegate(ECR ec, object us)
                {
                    if (ec)
                    {
                        count = count + 100;
                        string per = "已添加文件个数：" + count;
                        MaskMessage = per;
                    }
                };
            }
            obj.call_add_anti_tamper_new_rule_async(hids, temp);
        }
        /// <summary>
        /// Edits a JSON copy of the clicked item, so cancelling or a failed save leaves the
        /// displayed item untouched.
        /// </summary>
        private void exec_EditItem(object param)
        {
            var sub_item = param as WebAntiTamperInfoVO;
            if (sub_item == null)
                return;
            var subItem_copy = JsonHelper.JsonCopy<WebAntiTamperInfoVO>(sub_item);
            var tmp_add_vm = new WebAntiEditViewModel(MachineId);
            tmp_add_vm.EditMode = true;
            tmp_add_vm.item = subItem_copy;
            // Both helper items get the current path before the dialog opens.
            tmp_add_vm.item2.WebAntiPath = tmp_add_vm.item3.WebAntiPath = subItem_copy.WebAntiPath;

            // Existing exceptions are loaded as data rows into the dialog's list; after the dialog
            // closes, the exceptions are read back from that list, not from item.SubItems.
            subItem_copy.SubItems.ToList().ForEach(A => 
                {
                    tmp_add_vm.ItemSource.Add(new ListBoxItemExVO { item = A, type = eColumnType.Data });
                });

            var tmp_add_ui = new WebAntiEditUI();
            var tmp_result = (DialogHelper.ShowSubDialog(tmp_add_ui, "编辑规则", tmp_add_vm, ViewBaseWin) ?? false);
            if (!tmp_result)
                return;
            subItem_copy.Desc = "[受保护路径]";
            subItem_copy.SubItems.Clear();
            // The path is converted again because the dialog may have changed it.
            subItem_copy.WebAntiPath = Resource.LinuxConvert(subItem_copy.WebAntiPath, MachineId, true);
            tmp_add_vm.ItemSource.ToList().ForEach(A => 
                {
                    subItem_copy.SubItems.Add(A.item);
                });

            // The edited rule is sent through the same add call used for new rules, with all
            // fields filled from the copy.
            var webAnti = new WebAntiTamperNewInfo();
            webAnti.is_open = subItem_copy.is_open;
            webAnti.is_allow_create = subItem_copy.AllowCreate;
            webAnti.is_allow_delete = subItem_copy.AllowDel;
            webAnti.protect_path = subItem_copy.WebAntiPath;
            webAnti.except_path = subItem_copy.SubItems.ToArray();
            webAnti.reserve3 = subItem_copy.GetRight();
            
            ShowMask = true;
            var obj = new AsveSecModelControl();
            // On success the log records the new value and the original item as JSON before the
            // original is updated.
            obj.add_anti_tamper_new_rule_end += delegate(ECR ec, object user_param)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    
                    ShowMask = false;
                    
                    if (!ec)
                    {
                        string ErrorDesc = ec.Desc();
                        MessageBox.Show(ViewBaseWin, ErrorDesc);
                        ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_add_anti_tamper_new_rule_async", "编辑文件与监控防护规则", OperationLogType.eModifyRule, ec, ec.Desc());
                        return;
                    }
                    ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_add_anti_tamper_new_rule_async", "编辑文件与监控防护规则",
                        OperationLogType.eModifyRule, ec, "编辑文件与监控防护规则，新值" + JsonHelper.ToJsonString(webAnti) + "，原值" + JsonHelper.ToJsonString(sub_item));
                    // Only the rights and the exception list are copied back to the displayed
                    // item; its path, flags and label are left as they were.
                    sub_item.SetRight(subItem_copy.GetRight());
                    sub_item.SubItems.Clear();
                    subItem_copy.SubItems.ToList().ForEach(A => 
                        {
                            sub_item.SubItems.Add(A);
                        });

                    IMessengerEx.Send(new NotificationMessage(this, MachineId), eNotifyType.NotifyStateChange);
                    
                }));
            };
            obj.call_add_anti_tamper_new_rule_async(hids, webAnti);
        }
        /// <summary>
        /// Deletes all rules after confirmation by passing "*" as the path. The result is logged
        /// before the UI update whatever ec holds, and a failure only clears the mask, with no
        /// message shown.
        /// </summary>
        private void exec_DeleteAll(object param)
        {
            if (ItemsSource == null || ItemsSource.Count == 0)
                return;
            var tmp_result = MessageBox.Show(ViewBaseWin, "您确定要删除全部规则吗？",
                "删除后目录将不受系统保护.", System.Windows.MessageBoxButton.OKCancel);
            if (tmp_result != System.Windows.MessageBoxResult.OK)
                return;
            ShowMask = true;
            
            var obj = new AsveSecModelControl();
            obj.del_anti_tamper_rule_end += delegate(ECR ec, object user_param)
            {
                ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_del_anti_tamper_rule_async", "删除所有规则-文件监控与防护"
                   , OperationLogType.eRuleRemove, ec, ec.Desc());
                Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowMask = false;
                        if (ec)
                        {
                            ItemsSource.Clear();
                            IMessengerEx.Send(new NotificationMessage(this, MachineId), eNotifyType.NotifyStateChange);
                        }
                    }));
            };
            obj.call_del_anti_tamper_rule_async(hids, "*");
        }
        /// <summary>
        /// Deletes one rule by its path after confirmation; the same item reference is removed from
        /// the list only on success.
        /// </summary>
        protected override void execute_DeleteExec(object param)
        {
            var tmp_anti = param as WebAntiTamperInfoVO;
            if (tmp_anti == null)
                return;
            var tmp_result = MessageBox.Show(ViewBaseWin, "您确定要删除该规则吗？",
                "删除后该目录将不受系统保护.", System.Windows.MessageBoxButton.OKCancel);
            if (tmp_result != System.Windows.MessageBoxResult.OK)
                return;
            ShowMask = true;
            
            var obj = new AsveSecModelControl();
            obj.del_anti_tamper_rule_end += delegate(ECR ec, object user_param)
            {
                // The log entry is written on the callback's thread, before the UI update, for
                // success and failure alike.
                ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_del_anti_tamper_rule_async",
                    string.Format("删除规则{0}-文件监控与防护", tmp_anti.WebAntiPath)
                    , OperationLogType.eModifyRule, ec, ec.Desc());
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowMask = false;
                    if (!ec)
                    {
                        string ErrorDesc = ec.Desc();
                        MessageBox.Show(ViewBaseWin, ErrorDesc);
                        return;
                    }

                    ItemsSource.Remove(tmp_anti);
                    IMessengerEx.Send(new NotificationMessage(this, MachineId), eNotifyType.NotifyStateChange);
                }));

            };

            obj.call_del_anti_tamper_rule_async(hids, tmp_anti.WebAntiPath);
        }
        /// <summary>
        /// Saving in this dialog means applying the on/off switch.
        /// </summary>
        protected override void execute_Save(object param)
        {
            SavePower(param);
       }

        /// <summary>
        /// Sends the current Power to the zone; Power already holds the new value when this runs. A
        /// null param does nothing. "99" marks the switch on the function name. On failure every
        /// branch flips Power back. The log text reads Power at callback time, so after a revert it
        /// names the opposite action.
        /// </summary>
        private void SavePower(object param)
        {
            if (param != null)
            {
                ShowMask = true;
                #region 当param=99时，代表功能名字上开关按钮开启文件防护
                if (param.ToString() == "99")
                {
                    if (Power == true)//文件监控防护开关开启
                    {
                        // Switching on with no rules first sends an open-tip notification, before
                        // the zone call is made.
                        if (ItemsSource == null || ItemsSource.Count == 0)
                        {
                            IMessengerEx.Send(new NotificationMessage(this, eFuncType.SystemProtectEx, MachineId), eNotifyType.NotifyFuncOpenTipPower);
                        }
                        var obj = new AsveSecModelControl();
                        obj.set_zone_enabled_end += delegate(ECR ec, object user_param)
                        {
                            ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_set_zone_enabled_async", string.Format("{0}文件监控与防护开关", Power ? "开启" : "关闭"),
                                    Power ? OperationLogType.eSwitchStart : OperationLogType.eSwitchClose,
                                    ec, ec.Desc());
                            ShowMask = false;
                            if (!ec)
                            {
                                // Restores the previous switch state because the service rejected
                                // the change.
                                this.Power = !this.Power;
                                return;
                            }
                            else
                            {
                                // When the zone is on but no rule exists, AddCommand is queued on
                                // the window's dispatcher so a first rule can be created.
                                if (ItemsSource == null || ItemsSource.Count == 0)
                                {
                                    if (Power == true && ViewBaseWin != null)
                                    {
                                        ViewBaseWin.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                             AddCommand.Execute(null);
                                        }));
                                        
                                    }
                                }
                                // Broadcasts the new state so other views, and this instance's
                                // Power handler, follow it.
                                IMessengerEx.Send(new NotificationMessage(eFuncType.Web_AntiTamperFileMonitor, (object)Power, MachineId), eNotifyType.NotifyFuncPower);
                            }
                        };
                        obj.call_set_zone_enabled_async(hids, SystemProtectID, Power);
                    }
                    else//关闭
                    {
                        // Switching off needs no rule check; success only broadcasts the new
                        // state.
                        var obj = new AsveSecModelControl();
                        obj.set_zone_enabled_end += delegate(ECR ec, object user_param)
                        {
                            ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_set_zone_enabled_async", string.Format("{0}文件监控与防护开关", Power ? "开启" : "关闭"),
                                   Power ? OperationLogType.eSwitchStart : OperationLogType.eSwitchClose,
                                   ec, ec.Desc());
                            ShowMask = false;
                            if (!ec)
                            {
                                this.Power = !this.Power;
                                return;
                            }
                            else
                            {
                                IMessengerEx.Send(new NotificationMessage(eFuncType.Web_AntiTamperFileMonitor, (object)Power, MachineId), eNotifyType.NotifyFuncPower);
                            }
                        };

                        obj.call_set_zone_enabled_async(hids, SystemProtectID, Power);
                    }
                }
                #endregion
                else
                {
                    // Any non-null param other than "99" takes this branch, handling both on and
                    // off without the pre-call tip. For example, SavePower(0) renders "0", which
                    // is not "99", so it lands here.
                    var obj = new AsveSecModelControl();
                    obj.set_zone_enabled_end += delegate(ECR ec, object user_param)
                    {
                        ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_set_zone_enabled_async", string.Format("{0}文件监控与防护开关", Power ? "开启" : "关闭"),
                            Power ? OperationLogType.eSwitchStart : OperationLogType.eSwitchClose,
                            ec, ec.Desc());
                        ShowMask = false;
                        if (!ec)
                        {
                            this.Power = !this.Power;
                            return;
                        }
                        else
                        {
                            if (ItemsSource == null || ItemsSource.Count == 0)
                            {
                                if (Power == true && ViewBaseWin != null)
                                {
                                    ViewBaseWin.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        AddCommand.Execute(null);
                                    }));

                                }
                            }
                            IMessengerEx.Send(new NotificationMessage(eFuncType.Web_AntiTamperFileMonitor, (object)Power, MachineId), eNotifyType.NotifyFuncPower);
                        }
                    };

                    obj.call_set_zone_enabled_async(hids, SystemProtectID, Power);
                }
            }
        }

        private void exec_SetExcepProcess()
        {
            var d_ui = new ExcepProcessUI();
            // The dialog is scoped to this machine and to the same zone id used for the switch.
            var d_vm = new ExcepProcessViewModel(MachineId, SystemProtectID);
            DialogHelper.ShowSubDialog(d_ui, "例外进程设置", d_vm, ViewBaseWin);
        }

        /// <summary>
        /// Decides whether more than one rule may be added. In cloud login mode an errorcode of "0"
        /// sets the flag to true, and nothing here sets it to false. In other modes a one-element
        /// status array sets the flag to whether that element equals 1. Both paths clear the mask
        /// that loading raised.
        /// </summary>
        private void GetHighProtectState()
        {
            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                var p = new List<HttpsPostParam>();
                p.Add(new HttpsPostParam() { Key = "newMachineId", Value = MachineId });
                p.Add(new HttpsPostParam() { Key = "func", Value = eCloudAPIType.eAdvOrVip.ToString() });
                Action<HttpsResult> callback = delegate(HttpsResult httpResult)
                {
                    if (httpResult.errorcode == "0")
                    {
                        _highProtectState = true;
                    }
                    ShowMask = false;
                };
                CloudAPIHelper.ExecAPI(eCloudAPIType.eGetMachineMonitorInfo
                    , p, true, true, false, false, callback);
            }
            else
            {
                var obj5 = new DataTransfer();
                obj5.get_adv_protect_status += delegate(uint[] status, ECR ec, object user_param)
                {
                    if (status.Length == 1)
                    {
                        _highProtectState = status[0] == 1;
                    }
                };
                obj5.get_adv_protect_status_end += delegate(ECR ec, object user_param)
                {
                    ShowMask = false;
                };
                // A one-element array is passed as the request argument.
                obj5.call_get_adv_protect_status_async(hids, new uint[1]);
            }
        }

        /// <summary>
        /// Reacts only to SystemProtectEx and only while the switch is off: it turns Power on and
        /// saves through the generic branch of SavePower.
        /// </summary>
        private void OnNotifySysPowerChange(eFuncType funcType)
        {
            if (funcType != eFuncType.SystemProtectEx)
                return;
            if (Power == true)
                return;
            Power = true;
            SavePower(0);
        }

        /// <summary>
        /// Unregisters the two messenger handlers added in the constructor before the base disposal
        /// runs.
        /// </summary>
        public override void Dispose()
        {
            IMessengerEx.Unregister(MachineId, this, eNotifyType.NotifyFuncPower);
            IMessengerEx.Unregister(MachineId, this, eNotifyType.NotifyStateChange);
            base.Dispose();
        }
    }
}
