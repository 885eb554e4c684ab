/*
 * Keeps a checkable list of process names for one protected zone, and loads, adds and deletes them
 * through asynchronous AsveSecModelControl calls. Each operation creates a new control, attaches
 * lambdas to its callbacks and only then starts the call. Results are passed back through
 * Dispatcher.BeginInvoke before ItemsSource is changed. ShowMask is set true before each call and
 * cleared in the end callback. A three-state IsCheckedAll is kept in step with the item checks by
 * CheckBoxClickCommand.
 */
using GalaSoft.MvvmLight.Command;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JRpc.AsveSecModelControl;

namespace DormeDor.Web.AntiTamper
{
    /// <summary>
    /// ViewModel 处理进程例外
    /// </summary>
    public class ExcepProcessViewModel : DialogViewModel
    {
        /// <summary>
        /// 添加到应用对话框添加成功的事件通知
        /// </summary>
        internal event EventHandlerEx OnAddItemSuccessNotify;
        /// <summary>
        /// 保存退出编辑模式的通知
        /// </summary>
        internal event EventHandlerEx OnExitEditModeNotify;
        /// <summary>
        /// Three states: true when every item is checked, false when none are, and null when only
        /// some are (set by the "1" branch of exec_CheckBoxClick).
        /// </summary>
        private bool? _IsCheckedAll;
        /// <summary>
        /// 是否全选
        /// </summary>
        public bool? IsCheckedAll {
            get
            {
                return this._IsCheckedAll;
            }
            set
            {
                // The equality guard means no PropertyChanged is raised when the value is assigned
                // again unchanged.
                if (this._IsCheckedAll != value)
                {
                    this._IsCheckedAll = value;
                    this.RaisePropertyChanged("IsCheckedAll");
                }
            }
        }
        private ObservableCollection<CheckKeyValue> _ItemsSource;
        /// <summary>
        /// 处理应用项的集合源
        /// </summary>
        public ObservableCollection<CheckKeyValue> ItemsSource
        {
            get
            {
                return this._ItemsSource;
            }
            set
            {
                if (_ItemsSource != value)
                {
                    _ItemsSource = value;
                    RaisePropertyChanged("ItemsSource");
                }
            }
        }
        /// <summary>
        /// 全选按钮事件
        /// </summary>
        public RelayCommand<object> CheckBoxClickCommand { get; private set; }
        /// <summary>
        /// SystemProtectID is sent with hids on every zone call below, so it chooses which zone
        /// this list reads and edits.
        /// </summary>
        public ExcepProcessViewModel(string machieId, uint sysProtectID): base(machieId)
        {
            this.SystemProtectID = sysProtectID;
            this.ItemsSource = new ObservableCollection<CheckKeyValue>();
            this.CheckBoxClickCommand = new RelayCommand<object>(exec_CheckBoxClick);
        }

        protected override void execute_ViewModel_Loaded(object param)
        {
            // Loading happens once per instance, so a later Loaded event does not append the same
            // names again.
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;

            // Collects names across any number of query_subjects_in_zone callbacks and is read
            // only in the end callback.
            var tmp_lst_items = new List<string>();

            this.ShowMask = true;
            var ctrl = new AsveSecModelControl();
            ctrl.query_subjects_in_zone += (string[] subjects, ECR ec, object user_param) =>
                {
                    if (subjects == null || subjects.Length == 0)
                    {
                        return;
                    }
                    tmp_lst_items.AddRange(subjects.ToList());
                };
            ctrl.query_subjects_in_zone_end += (ECR ec, object user_param) =>
                {
                    // The mask is cleared on the dispatcher even when nothing came back.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.ShowMask = false;

                            // Null and empty names are dropped, so a result of "a.exe", "" and
                            // null adds one item. Each item gets a new Guid key and starts
                            // unchecked.
                            tmp_lst_items.RemoveAll(A => string.IsNullOrEmpty(A));
                            if (tmp_lst_items.Count == 0)
                            {
                                return;
                            }
                            tmp_lst_items.ForEach(A =>
                                {
                                    this.ItemsSource.Add(new CheckKeyValue { Key = PC.Common.Guid.NewGuid(), Value = A, IsChecked = false });
                                });
                        }));
                };
            // The handlers are attached before this call starts, so no callback can arrive before
            // they exist.
            ctrl.call_query_subjects_in_zone_async(this.hids, this.SystemProtectID, null);
        }

        /// <summary>
        /// 多选按钮事件方法实现
        /// </summary>
        /// <param name="param">事件参数</param>
        private void exec_CheckBoxClick(object param)
        {
            if (param == null)
            {
                return;
            }
            // "0" copies IsCheckedAll onto every item. When IsCheckedAll is null (indeterminate),
            // nothing changes.
            if (param.ToString() == "0")
            {
                if (!this.IsCheckedAll.HasValue)
                {
                    return;
                }
                foreach (var tmp_item in this.ItemsSource)
                {
                    tmp_item.IsChecked = this.IsCheckedAll.Value;
                }
            }
            else if (param.ToString() == "1")
            {
                //子绑定父
                if (this.ItemsSource == null || this.ItemsSource.Count == 0)
                {
                    return;
                }
                // With three items, 0 checked gives false, 3 gives true, and 1 or 2 gives null.
                int tmp_check_count = this.ItemsSource.Where(A => A.IsChecked).Count();
                if (tmp_check_count == 0)
                {
                    this.IsCheckedAll = false;
                }
                else if (tmp_check_count == this.ItemsSource.Count)
                {
                    this.IsCheckedAll = true;
                }
                else
                {
                    this.IsCheckedAll = null;
                }
            }
        }

        protected override void execute_AddExec(object param)
        {
            if (param == null)
            {
                return;
            }
            string tmp_rule_string = param.ToString();
            if (string.IsNullOrEmpty(tmp_rule_string))
            {
                return;
            }
            // The duplicate check ignores case through ToLower, so "Foo.exe" is rejected when
            // "foo.exe" is listed, and no call is made.
            if (this.ItemsSource.FirstOrDefault(A => A.Value.ToLower() == tmp_rule_string.ToLower()) != null)
            {
                return;
            }
            this.ShowMask = true;
            var ctrl = new AsveSecModelControl();
            ctrl.add_subjects_in_zone_end += ( ec, user_param) =>
                {
                    // The log is uploaded on every completion, success or not, before dispatching.
                    // It carries ec and its description.
                    ClientLog.UploadLogToCloudCenter(this.MachineId, "AsveSecModelControl.call_add_subjects_in_zone_async", string.Format("添加例外进程{0}-文件防篡改", tmp_rule_string), OperationLogType.Add, ec, ec.Desc());
                    this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.ShowMask = false;
                            // ec is tested as a boolean. On failure the list is left unchanged and
                            // no event is raised.
                            if (!ec)
                            {
                                return;
                            }
                            // The item is added locally only after the service reports success,
                            // with a new Guid key.
                            this.ItemsSource.Add(new CheckKeyValue { Key = PC.Common.Guid.NewGuid(), Value = tmp_rule_string, IsChecked = false });

                            if (this.OnAddItemSuccessNotify != null)
                            {
                                this.OnAddItemSuccessNotify(null);
                            }
                        }));
                    
                };
            ctrl.call_add_subjects_in_zone_async(this.hids, this.SystemProtectID, new string[] { tmp_rule_string }, null);
        }

        protected override void execute_DeleteExec(object param)
        {
            if (param == null)
            {
                return;
            }
            var tmp_lst_del_items = new List<CheckKeyValue>();
            // "-1" deletes every checked item. Any other param is cast to a single CheckKeyValue;
            // a failed cast yields null, which is removed below so the method returns.
            if (param.ToString() == "-1")
            {
                tmp_lst_del_items = this.ItemsSource.Where(A => A.IsChecked).ToList();
            }
            else
            {
                tmp_lst_del_items.Add(param as CheckKeyValue);
            }
            if (tmp_lst_del_items == null)
            {
                return;
            }
            // Nulls are stripped so that no null Value reaches the request array or the log.
            tmp_lst_del_items.RemoveAll(A => A == null);
            if (tmp_lst_del_items.Count == 0)
            {
                return;
            }
            this.ShowMask = true;
            var ctrl = new AsveSecModelControl();
            // The handler closes over tmp_lst_del_items, so the same list is logged, sent and
            // removed.
            ctrl.delete_subjects_in_zone_end += ( ec, user_param) =>
                {
                    // The deleted names are joined with commas into the one log entry.
                    ClientLog.UploadLogToCloudCenter(this.MachineId, "AsveSecModelControl.call_add_subjects_in_zone_async", string.Format("删除例外进程{0}-文件防篡改", string.Join(",", tmp_lst_del_items.Select(A=>A.Value))), OperationLogType.Delete, ec, ec.Desc());
                    this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            this.ShowMask = false;
                            if (!ec)
                            {
                                return;
                            }
                            // Remove works on the same item references that were sent, so only
                            // those rows disappear.
                            tmp_lst_del_items.ForEach(A =>
                                {
                                    this.ItemsSource.Remove(A);
                                });
                            // Unlike the add event, this one passes the view model as its
                            // argument.
                            if (this.OnExitEditModeNotify != null)
                            {
                                this.OnExitEditModeNotify(this);
                            }
                        }));
                    
                };
            // Only the Value strings go to the service. The Guid keys are local and exist only to
            // identify rows in this list.
            ctrl.call_delete_subjects_in_zone_async(this.hids, this.SystemProtectID, tmp_lst_del_items.Select(A => A.Value).ToArray(), null);
        }
    }
}
