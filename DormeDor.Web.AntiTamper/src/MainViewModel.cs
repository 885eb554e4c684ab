/*
 * The constructor reads the zone switch state and listens for rule-change notices from other views
 * of the same machine. The first Loaded, or the next Loaded after such a notice, fetches the site
 * list and the rule list at the same time and builds rows sorted by site name once both have
 * finished. Add, edit, delete and the switch each send one asynchronous call. The success callback
 * changes the rows on the dispatcher and sends a notice that this instance ignores but other views
 * use to reload. The inherited isLoaded flag ties the notice handler to the Loaded handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JRpc.AsveSecModelControl;
using PC.Common;
using MessageBox = PC.Common.MessageBox;

namespace DormeDor.Web.AntiTamper
{
    /// <summary>
    /// View model for the file anti-tamper rules of one machine: the rule list grouped by site,
    /// add, edit, delete one or all, the switch of zone SystemProtectID and its exempt processes.
    /// The list changes only after the machine accepts each call.
    /// </summary>
    public class MainViewModel : DialogViewModel
    {
        /// <summary>
        /// Per-machine site list from CreateInstance. getSiteName can only match a path to a site
        /// after getWebSitesAsync has loaded it.
        /// </summary>
        private WebSiteViewModel website_vm;

        private FuncMeunVO func;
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

        private ObservableCollection<WebAntiTamperInfoVO> itemsSource;
        /// <summary>
        /// Loading replaces the whole collection, which raises the change notice. Add and delete
        /// change the existing collection in place.
        /// </summary>
        public ObservableCollection<WebAntiTamperInfoVO> ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource != value)
                {
                    itemsSource = value;
                    this.RaisePropertyChanged("ItemsSource");
                }
            }
        }

        public RelayCommand SetExcepProcessCommand { get; private set; }

        public RelayCommand<object> EditItemCommand { get; private set; }

        /// <summary>
        /// The command parameter is ignored; the command always deletes every rule.
        /// </summary>
        public RelayCommand<object> DeleteAllCommand { get; private set; }

        public MainViewModel(string machieId)
            : base(machieId)
        {
            // Zone of the file anti-tamper driver, used for the switch and the exempt processes.
            SystemProtectID = 3;
            // Menu entry for Web_AntiTamper on this machine, taken from the per-machine menu view
            // model.
            Func = FuncMeunViewModel.CreateInstance(machieId).GetMeunByType(eFuncType.Web_AntiTamper);
            website_vm = WebSiteViewModel.CreateInstance(machieId);
            ItemsSource = new ObservableCollection<WebAntiTamperInfoVO>();
            SetExcepProcessCommand = new RelayCommand(exec_SetExcepProcess);
            EditItemCommand = new RelayCommand<object>(exec_EditItem);
            DeleteAllCommand = new RelayCommand<object>(exec_DeleteAll);

            var obj1 = new AsveSecModelControl();
            // Power keeps its default value until this query answers.
            obj1.query_zone_enable += delegate(bool is_enabled, ECR ec, object user_param)
            {
                Power = is_enabled;
            };
            obj1.call_query_zone_enable_async(hids, SystemProtectID);

            // Rules changed by another view of this machine: reload on the next Loaded.
            IMessengerEx.Register(machieId, this, eNotifyType.NotifyAntiTamperRuleChange, tmp_notify_param =>
            {
                // This instance sends its own notice only after it has already updated its rows,
                // so it skips that notice.
                if (tmp_notify_param.Sender == this)
                    return;
                // Nothing reloads right away. Clearing the flag only lets the next Loaded fetch
                // the rules again.
                isLoaded = false;
            });
        }

        protected override void execute_ViewModel_Loaded(object param)
        {
            // Stops repeated Loaded events from fetching again while the rows are still current.
            if (isLoaded)
                return;
            isLoaded = true;
            ShowMask = true;
            // The site list and the rule list load together; the second to finish builds the rows.
            int tmp_count = 0;
            // Filled in chunks by the rules callback and read only after both sources have
            // finished.
            List<WebAntiTamperNewInfo> ls_anti = new List<WebAntiTamperNewInfo>();
            website_vm.getWebSitesAsync(false, delegate
            {
                tmp_count++;
                if (tmp_count >= 2)
                {
                    Dispatcher.BeginInvoke(new Action(() => { exec_Loaded(ls_anti); }));
                }
            });

            var obj1 = new AsveSecModelControl();
            obj1.get_anti_tamper_new_rules += delegate(WebAntiTamperNewInfo[] rules, ECR ec, object user_param)
            {
                // An empty chunk adds nothing. Only the end event moves the counter, so an empty
                // rule set still produces an empty list.
                if (rules == null || rules.Length == 0)
                {
                    return;
                }
                ls_anti.AddRange(rules);
            };
            obj1.get_anti_tamper_new_rules_end += delegate(ECR ec, object user_param)
            {
                tmp_count++;
                if (tmp_count >= 2)
                {
                    Dispatcher.BeginInvoke(new Action(() => { exec_Loaded(ls_anti); }));
                }
            };
            obj1.call_get_anti_tamper_new_rules_async(hids);
        }

        private void exec_Loaded(List<WebAntiTamperNewInfo> ls_anti)
        {
            ShowMask = false;
            var tmp_anti = new List<WebAntiTamperInfoVO>();
            foreach (var tmp_rule in ls_anti)
            {
                // A rule with no protect path gets no row.
                if (string.IsNullOrEmpty(tmp_rule.protect_path))
                {
                    continue;
                }
                var tmp_sub = new WebAntiTamperInfoVO();
                // The path is converted for this machine first, so the site lookup and the folder
                // check both work on the converted form.
                tmp_sub.WebAntiPath = Resource.LinuxConvert(tmp_rule.protect_path, MachineId, true);
                tmp_sub.SiteHost = getSiteName(tmp_sub.WebAntiPath);
                tmp_sub.is_open = tmp_rule.is_open;
                tmp_sub.AllowCreate = tmp_rule.is_allow_create;
                tmp_sub.AllowDel = tmp_rule.is_allow_delete;
                // The rights travel in reserve3. ConvertEx writes GetRight back to the same field.
                tmp_sub.SetRight(tmp_rule.reserve3);
                tmp_sub.IsFolder = Helper.IsFolder(tmp_sub.WebAntiPath);
                tmp_sub.Desc = tmp_rule.is_open ? "[受保护路径]" : "[受监控路径]";
                // A null except_path becomes an empty sub-path list.
                tmp_sub.SubItems = new ObservableCollection<string>(tmp_rule.except_path ?? new string[0]);
                tmp_anti.Add(tmp_sub);
            }
            // A path that matches no site sorts under the fallback name from getSiteName.
            ItemsSource = new ObservableCollection<WebAntiTamperInfoVO>(tmp_anti.OrderBy(A => A.SiteHost));
        }

        protected override void execute_AddExec(object param)
        {
            var tmp_add_vm = new WebAntiEditViewModel(MachineId);
            // A null dialog result counts as a cancel.
            var tmp_result = (DialogHelper.ShowSubDialog(new WebAntiEditUI(), "新增规则", tmp_add_vm, ViewBaseWin) ?? false);
            if (!tmp_result)
                return;
            // The JSON copy keeps the new row separate from the dialog's item after the dialog
            // closes.
            var subItem = JsonHelper.JsonCopy<WebAntiTamperInfoVO>(tmp_add_vm.item);
            subItem.Desc = "[受保护路径]";
            subItem.WebAntiPath = Resource.LinuxConvert(subItem.WebAntiPath, MachineId, true);
            // A new collection holds the sub-paths, and a null list becomes an empty one.
            subItem.SubItems = new ObservableCollection<string>(tmp_add_vm.item.SubItems ?? new ObservableCollection<string>());
            subItem.SiteHost = getSiteName(subItem.WebAntiPath);
            // The row joins the list only after the machine accepts the rule.
            SaveRule(subItem, "新增规则-文件防篡改", OperationLogType.Add, () => ItemsSource.Add(subItem));
        }

        /// <summary>
        /// Edits a JSON copy; the row takes the copy's rights and sub-paths once the machine
        /// accepts the rule. The path itself stays fixed in edit mode.
        /// </summary>
        private void exec_EditItem(object param)
        {
            var sub_item = param as WebAntiTamperInfoVO;
            if (sub_item == null)
                return;
            // Because the dialog works on a copy, cancelling or a refused call leaves the row
            // unchanged.
            var subItem_copy = JsonHelper.JsonCopy<WebAntiTamperInfoVO>(sub_item);
            var tmp_add_vm = new WebAntiEditViewModel(MachineId);
            tmp_add_vm.EditMode = true;
            tmp_add_vm.item = subItem_copy;
            tmp_add_vm.item2.WebAntiPath = tmp_add_vm.item3.WebAntiPath = subItem_copy.WebAntiPath;
            (subItem_copy.SubItems ?? new ObservableCollection<string>()).ToList().ForEach(A =>
            {
                // Each sub-path goes into the dialog's list as a Data row. The dialog edits that
                // list, not the copy's SubItems.
                tmp_add_vm.ItemSource.Add(new ListBoxItemExVO { item = A, type = eColumnType.Data });
            });
            var tmp_result = (DialogHelper.ShowSubDialog(new WebAntiEditUI(), "编辑规则", tmp_add_vm, ViewBaseWin) ?? false);
            if (!tmp_result)
                return;
            // The edited sub-paths are read back from the dialog's list into the copy before the
            // copy is sent.
            subItem_copy.SubItems = new ObservableCollection<string>(tmp_add_vm.ItemSource.Select(A => A.item));
            SaveRule(subItem_copy, "编辑规则-文件防篡改", OperationLogType.Modify, () =>
            {
                // Only the rights and the sub-paths return to the row. Its path, site name and
                // other flags keep their old values.
                sub_item.SetRight(subItem_copy.GetRight());
                sub_item.SubItems = subItem_copy.SubItems;
            });
        }

        /// <summary>
        /// Sends a rule (new or edited, the agent keeps one per path); onSaved runs once the machine
        /// accepts it.
        /// </summary>
        private void SaveRule(WebAntiTamperInfoVO param, string logText, OperationLogType logType, Action onSaved)
        {
            // The mask stays on until the callback hides it on the dispatcher.
            ShowMask = true;
            var obj = new AsveSecModelControl();
            obj.add_anti_tamper_new_rule_end += delegate(ECR ec, object user_param)
            {
                // The log is uploaded for both success and failure, before any UI update.
                ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_add_anti_tamper_new_rule_async", logText, logType, ec, ec.Desc());
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowMask = false;
                    // ec is tested as a bool. On false its description is shown and neither
                    // onSaved nor the notice runs.
                    if (!ec)
                    {
                        MessageBox.Show(ViewBaseWin, ec.Desc());
                        return;
                    }
                    onSaved();
                    // The sender is this instance, so its own handler in the constructor skips the
                    // notice.
                    IMessengerEx.Send(new NotificationMessage(this, MachineId), eNotifyType.NotifyAntiTamperRuleChange);
                }));
            };
            obj.call_add_anti_tamper_new_rule_async(hids, ConvertEx(param));
        }

        private void exec_DeleteAll(object param)
        {
            // With no rows there is no prompt and no call.
            if (ItemsSource == null || ItemsSource.Count == 0)
                return;
            var tmp_result = MessageBox.Show(ViewBaseWin, "您确定要删除全部规则吗？", "删除后目录将不受系统保护.", System.Windows.MessageBoxButton.OKCancel);
            if (tmp_result != System.Windows.MessageBoxResult.OK)
                return;
            // The path "*" with a null item tells DeleteRule to clear every row once the call
            // succeeds.
            DeleteRule("*", null);
        }

        protected override void execute_DeleteExec(object param)
        {
            var tmp_anti = param as WebAntiTamperInfoVO;
            if (tmp_anti == null)
                return;
            var tmp_result = MessageBox.Show(ViewBaseWin, "您确定要删除该规则吗？", "删除后该目录将不受系统保护.", System.Windows.MessageBoxButton.OKCancel);
            if (tmp_result != System.Windows.MessageBoxResult.OK)
                return;
            DeleteRule(tmp_anti.WebAntiPath, tmp_anti);
        }

        /// <summary>
        /// "*" removes every rule; otherwise only the given row leaves the list.
        /// </summary>
        private void DeleteRule(string path, WebAntiTamperInfoVO item)
        {
            ShowMask = true;
            var obj = new AsveSecModelControl();
            obj.del_anti_tamper_rule_end += delegate(ECR ec, object user_param)
            {
                // For a delete-all the log text carries "*" as the path.
                ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_del_anti_tamper_rule_async", string.Format("删除规则{0}-文件防篡改", path), OperationLogType.Delete, ec, ec.Desc());
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowMask = false;
                    if (!ec)
                    {
                        MessageBox.Show(ViewBaseWin, ec.Desc());
                        return;
                    }
                    // A null item means a delete-all, so the whole list is cleared.
                    if (item == null)
                    {
                        ItemsSource.Clear();
                    }
                    else
                    {
                        ItemsSource.Remove(item);
                    }
                    IMessengerEx.Send(new NotificationMessage(this, MachineId), eNotifyType.NotifyAntiTamperRuleChange);
                }));
            };
            obj.call_del_anti_tamper_rule_async(hids, path);
        }

        /// <summary>
        /// Power is already the requested value (bound to the switch); a refused call flips it back.
        /// </summary>
        protected override void execute_Save(object param)
        {
            // On both success and failure the callback hides the mask without going through the
            // dispatcher.
            ShowMask = true;
            var obj = new AsveSecModelControl();
            obj.set_zone_enabled_end += delegate(ECR ec, object user_param)
            {
                // The log text and type follow the requested Power value.
                ClientLog.UploadLogToCloudCenter(MachineId, "AsveSecModelControl.call_set_zone_enabled_async", string.Format("{0}文件防篡改开关", Power ? "开启" : "关闭"),
                    Power ? OperationLogType.Open : OperationLogType.Close, ec, ec.Desc());
                ShowMask = false;
                if (!ec)
                {
                    // A refused call restores the previous switch state and sends no notice.
                    this.Power = !this.Power;
                    return;
                }
                // The notice carries the function type and the new state as an object, for
                // listeners of the same machine.
                IMessengerEx.Send(new NotificationMessage(eFuncType.Web_AntiTamper, (object)Power, MachineId), eNotifyType.NotifySysPowerChange);
            };
            obj.call_set_zone_enabled_async(hids, SystemProtectID, Power);
        }

        private void exec_SetExcepProcess()
        {
            // The exempt-process dialog works on the same zone as the switch.
            DialogHelper.ShowSubDialog(new ExcepProcessUI(), "例外进程设置", new ExcepProcessViewModel(MachineId, SystemProtectID), ViewBaseWin);
        }

        /// <summary>
        /// Example: a path under a known site returns that site's SiteName; any other path returns
        /// the fixed custom-path text.
        /// </summary>
        private string getSiteName(string path)
        {
            var tmp_site = website_vm.getWebSiteByPath(path);
            return tmp_site == null ? "自定义路径" : tmp_site.SiteName;
        }

        /// <summary>
        /// The rule sent to the agent for a row.
        /// </summary>
        private static WebAntiTamperNewInfo ConvertEx(WebAntiTamperInfoVO param)
        {
            // Reverses the mapping in exec_Loaded. A null SubItems list is sent as an empty
            // except_path array.
            return new WebAntiTamperNewInfo
            {
                protect_path = param.WebAntiPath,
                is_open = param.is_open,
                is_allow_create = param.AllowCreate,
                is_allow_delete = param.AllowDel,
                except_path = (param.SubItems ?? new ObservableCollection<string>()).ToArray(),
                reserve3 = param.GetRight(),
            };
        }

        public override void Dispose()
        {
            // Unregisters the notice handler so the messenger no longer calls this instance after
            // disposal, then disposes the base.
            IMessengerEx.Unregister(MachineId, this, eNotifyType.NotifyAntiTamperRuleChange);
            base.Dispose();
        }
    }
}
