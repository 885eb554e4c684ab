/*
 * View model for the dialog that creates or edits one login protection rule. In create mode,
 * loading fetches the target machine's accounts through the Windows or Unix RPC client and adds an
 * "all users" entry. Excluded ids are filtered out, and UserList is filled on the UI thread. The
 * add, edit and delete commands change the rule's four string lists (IP ranges, time windows, PC
 * names, domains) through small sub-dialogs, reject duplicates and call Helper.SetDesc after each
 * change. Save copies the chosen user into the rule and empties the IP or domain section when it
 * is switched off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using JRpc;

using PC.Common;
using GalaSoft.MvvmLight.Command;

using DormeDor;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// 登录防护规则编辑viue逻辑
    /// </summary>
    public class LoginRuleEditViewModel : DialogViewModel
    {
        /// <summary>
        /// User ids left out when UserList is filled, so they cannot be selected; null means
        /// nothing is excluded.
        /// </summary>
        internal List<string> exceptUserId { get; set; }

        /// <summary>
        /// Set by the caller; in edit mode no user list is fetched and Save keeps the rule's uid
        /// and uname, so the caller must set SelectUser itself for canExecute_Save to allow saving.
        /// </summary>
        internal bool isEditMode { get; set; }
       

        private JRpc.WinSysInfoUser.WinSysUserInfo selectUser;
        /// <summary>
        /// 当前选择用户
        /// </summary>
        public JRpc.WinSysInfoUser.WinSysUserInfo SelectUser
        {
            get
            {
                return this.selectUser;
            }
            set
            {
                if (this.selectUser != value)
                {
                    this.selectUser = value;
                    RaisePropertyChanged("SelectUser");
                }
            }
        }

        private ObservableCollection<JRpc.WinSysInfoUser.WinSysUserInfo> _userList;
        /// <summary>
        /// 用户列表
        /// </summary>
        public ObservableCollection<JRpc.WinSysInfoUser.WinSysUserInfo> UserList
        {
            get
            {
                return this._userList;
            }
            set
            {
                if (this._userList != value)
                {
                    this._userList = value;
                    RaisePropertyChanged("UserList");
                }
            }
        }


        /// <summary>
        /// The rule being edited; commands change its lists in place and Save only adjusts it, so
        /// the caller reads the result from this same object.
        /// </summary>
        private login_protect_item_vo _rule;
        public login_protect_item_vo rule
        {
            get
            {
                return this._rule;
            }
            set
            {
                if (this._rule != value)
                {
                    this._rule = value;
                    RaisePropertyChanged("rule");
                }
            }
        }
        
     
        /// <summary>
        /// Edit and delete commands receive the entry text itself as parameter; entries are found
        /// by string value, not by position.
        /// </summary>
        public RelayCommand<object> EditIPItemCommand { get; private set; }
        public RelayCommand<object> EditTimeItemCommand { get; private set; }
        public RelayCommand<object> EditPCNameItemCommand { get; private set; }
        public RelayCommand<object> EditADNameItemCommand { get; private set; }
        public RelayCommand<object> DeleteIPItemCommand { get; private set; }
        public RelayCommand<object> DeleteTimeItemCommand { get; private set; }
        public RelayCommand<object> DeletePCNameItemCommand { get; private set; }
        public RelayCommand<object> DeleteADNameItemCommand { get; private set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public LoginRuleEditViewModel(string machineId)
            : base(machineId)
        {
            this.EditIPItemCommand = new RelayCommand<object>(this.EditIPItem);
            this.EditTimeItemCommand = new RelayCommand<object>(this.EditTimeItem);
            this.EditPCNameItemCommand = new RelayCommand<object>(this.EditPCNameItem);
            this.EditADNameItemCommand = new RelayCommand<object>(this.EditDomainNameItem);

            this.DeleteIPItemCommand = new RelayCommand<object>(this.DeleteIPItem);
            this.DeleteTimeItemCommand = new RelayCommand<object>(this.DeleteTimeItem);
            this.DeletePCNameItemCommand = new RelayCommand<object>(this.DeletePCNameItem);
            this.DeleteADNameItemCommand = new RelayCommand<object>(this.DeleteDomainNameItem);
        }

        /// <summary>
        /// 重写添加到缓存列表方法
        /// </summary>
        protected override void AddToCacheList()
        {
        }

        /// <summary>
        /// 重写 load方法
        /// </summary>
        protected override void execute_ViewModel_Loaded(Object param)
        {
            // Loading is skipped when isLoaded is already set.
            if(isLoaded)
            {
                return;
            }
            isLoaded = false;

            if (this.isEditMode)
            {
                return;
            }

            this.ShowMask = true;

            if (this.UserList == null)
            {
                this.UserList = new ObservableCollection<JRpc.WinSysInfoUser.WinSysUserInfo>();
            }

            this.UserList.Clear();
            List<JRpc.WinSysInfoUser.WinSysUserInfo> uis = new List<JRpc.WinSysInfoUser.WinSysUserInfo>();
            // Placeholder with uid "-1" stands for every user; it goes through the same sorting
            // and exclusion as real accounts, so it is not guaranteed to end up first.
            uis.Add(new JRpc.WinSysInfoUser.WinSysUserInfo() { uid = "-1", uname = "所有用户", desc = "对所有用户进行设置" });

            PC.Common.MachineInfo m = PC.Common.Resource.GetMachineInfo(this.MachineId);
            if (m.ServerOS == PC.Common.OSType.ePLANTFORM_WINDOWS)
            {
                JRpc.WinSysInfoUser.WinSysInfoUser mp_win = new JRpc.WinSysInfoUser.WinSysInfoUser();
                // Each result batch is appended to the local list, which is re-sorted by uname
                // after every batch; null or empty batches are ignored.
                mp_win.get_all_user_info += (JRpc.WinSysInfoUser.WinSysUserInfo[] win_uis_param, ECR ec, Object user_param) =>
                    {
                        if (win_uis_param == null || win_uis_param.Length <= 0)
                        {
                            return;
                        }

                        uis.AddRange(win_uis_param);
                        uis = uis.OrderBy(A => A.uname).ToList();
                    };

                mp_win.get_all_user_info_end += (ECR ec, Object user_param) =>
                {
                    this.ShowMask = false;

                    // UserList is an ObservableCollection bound to the view, so it is filled
                    // through the dispatcher instead of directly in the callback.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            uis.ForEach(A =>
                            {
                                if (exceptUserId == null || !exceptUserId.Contains(A.uid))
                                {
                                    UserList.Add(A);
                                }
                            });

                            // The first remaining entry becomes the default selection, which also
                            // satisfies the user check in canExecute_Save.
                            if (this.UserList.Count > 0)
                            {
                                this.SelectUser = this.UserList[0];
                            }
                        }));
                };

                mp_win.call_get_all_user_info_async(this.hids);
            }
            else if (m.ServerOS == PC.Common.OSType.ePLANTFORM_LINUX)
            {
                // Unix accounts are converted to the Windows user type so both branches feed one
                // list: pw_uid becomes uid, pw_name the name and pw_shell the description.
                JRpc.UnixSysInfoUser.UnixSysInfoUser mp_unix = new JRpc.UnixSysInfoUser.UnixSysInfoUser();
                mp_unix.get_users_info += (JRpc.UnixSysInfoUser.UnixSysUserData[] user, ECR ec, Object user_param) =>
                    {
                        if (user == null || user.Length <= 0)
                        {
                            return;
                        }

                        user.ToList().ForEach(A =>
                            {
                                uis.Add(new JRpc.WinSysInfoUser.WinSysUserInfo()
                                {
                                    uid = A.pw_uid.ToString(),
                                    uname = A.pw_name,
                                    desc = A.pw_shell
                                });
                            });

                        uis = uis.OrderBy(A => A.uname).ToList();
                    };

                mp_unix.get_users_info_end += (ECR ec, Object user_param) =>
                {
                    this.ShowMask = false;

                    this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            uis.ForEach(A =>
                            {
                                if (exceptUserId == null || !exceptUserId.Contains(A.uid))
                                {
                                    UserList.Add(A);
                                }
                            });
                            if (this.UserList.Count > 0)
                            {
                                this.SelectUser = this.UserList[0];
                            }
                        }));
                };

                mp_unix.call_get_users_info_async(this.hids);
            }
        }

        /// <summary>
        /// 新增规则match
        /// </summary>
        protected override void execute_AddExec(object param)
        {
            // The parameter selects what to add: "1" IP range, "2" time window, "3" PC name, "4"
            // domain; any other value, or null, does nothing.
            if (param != null && param.ToString() == "1")
            {
                this.AddIPAddress();
            }
            else if (param != null && param.ToString() == "2")
            {
                this.AddTime();
            }
            else if (param != null && param.ToString() == "3")
            {
                this.AddPCName();
            }
            else if(param != null && param.ToString() == "4")
            {
                this.AddDomainName();
            }
        }

        /// <summary>
        /// 重写保存方法
        /// </summary>
        protected override void execute_Save(Object param)
        {
            // In create mode the rule takes its user from the current selection.
            if (!this.isEditMode)
            {
                this.rule.uid = this.SelectUser.uid;
                this.rule.uname = this.SelectUser.uname;
            }
            
            // A disabled IP section has its ranges and description cleared so no stale entries are
            // saved; time windows and PC names are kept either way.
            if (!this.rule.IPEnable)
            {
                this.rule.IPAddress.Clear();
                this.rule.IPAddressDesc = string.Empty;
            }
            if (!this.rule.DomainEnable)
            {
                this.rule.Domains.Clear();
                this.rule.DomainDesc = string.Empty;
            }

            this.DialogResult = true;
        }

        /// <summary>
        /// 重写 close方法
        /// </summary>
        protected override void execute_Closed(Object param)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 重写保存按钮是否可用
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected override bool canExecute_Save(Object param)
        {
            // Null lists are replaced with empty ones, so the counts below and the add, edit and
            // delete methods work on real collections.
            if(this.SelectUser == null)
            {
                return false;
            }
            if (rule == null)
            {
                return false;
            }
            if (rule.IPAddress == null)
            {
                rule.IPAddress = new ObservableCollection<string>();
            }
            if (rule.Times == null)
            {
                rule.Times = new ObservableCollection<string>();
            }
            if (rule.PCNames == null)
            {
                rule.PCNames = new ObservableCollection<string>();
            }
            if (rule.Domains == null)
            {
                rule.Domains = new ObservableCollection<string>();
            }

            // An enabled IP section needs at least one IP range, time window or PC name unless
            // alarm_method is 1 or 2; e.g. IPEnable true, all lists empty and alarm_method 0
            // disables Save, while alarm_method 1 allows it.
            if(rule.IPEnable && 
               rule.IPAddress.Count == 0 && rule.Times.Count == 0 && rule.PCNames.Count == 0 &&
               rule.alarm_method != 1 && rule.alarm_method != 2)
            {
                return false;
            }
            // Same rule for the domain section, counting domains in place of IP ranges.
            if (rule.DomainEnable &&
               rule.Domains.Count == 0 && rule.Times.Count == 0 && rule.PCNames.Count == 0 &&
               rule.alarm_method != 1 && rule.alarm_method != 2)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 编辑ip地址
        /// </summary>
        /// <param name="param"></param>
        private void EditIPItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            string paramString = param.ToString();

            // Splits "begin - end" as written by IPAddressRange; the surrounding spaces are trimmed
            // off each half.
            string[] items = paramString.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            // Text that does not split into exactly two parts is left alone.
            if (items.Length != 2)
            {
                return;
            }

            JIPRangeViewModel vm = new JIPRangeViewModel();
            vm.IPAddressBegin = items[0].Trim();
            vm.IPAddressEnd = items[1].Trim();

            JIPRange v = new JIPRange();
            bool? isOk = DialogHelper.ShowSubDialog(v, "IP范围设置", vm, this.ViewBaseWin);

            // A null or false dialog result means cancel, and the rule stays unchanged.
            if(!isOk.HasValue || !isOk.Value)
            {
                return;
            }

            // Another existing entry equal to the new text blocks the edit; keeping the same text
            // passes because the entry being edited is excluded.
            string item = rule.IPAddress.FirstOrDefault(A => A != paramString && A == vm.IPAddressRange);
            if (item != null)
            {
                return;
            }

            // The entry is replaced at its old index to keep list order; if the old text is no
            // longer in the list, nothing is written.
            int index = rule.IPAddress.IndexOf(paramString);
            if (index != -1)
            {
                rule.IPAddress[index] = vm.IPAddressRange;
            }

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 编辑时间范围
        /// </summary>
        /// <param name="param"></param>
        private void EditTimeItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            String paramS = param.ToString();

            // For "08:00 - 18:00" the split gives "08:00 " and " 18:00", trimmed below into the
            // dialog's start and end.
            string[] items = paramS.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

            if (items.Length != 2)
            {
                return;
            }

            JTimeRangeViewModel vm = new JTimeRangeViewModel();
            vm.TimeBegin = items[0].Trim();
            vm.TimeEnd = items[1].Trim();

            JTimeRange v = new JTimeRange();
            bool? isOk = DialogHelper.ShowSubDialog(v, "时间范围设置", vm, this.ViewBaseWin);

            if (!isOk.HasValue || !isOk.Value)
            {
                return;
            }
            string item = rule.Times.FirstOrDefault(A => A != paramS && A == vm.TimeRangeValue);
            if (item != null)
            {
                return;
            }
            int index = rule.Times.IndexOf(paramS);
            if (index != -1)
            {
                rule.Times[index] = vm.TimeRangeValue;
            }

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 编辑计算机名
        /// </summary>
        /// <param name="param"></param>
        private void EditPCNameItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            String paramS = param.ToString();

            JPCNameRangeViewModel vm = new JPCNameRangeViewModel();
            vm.PCName = paramS;

            JPCNameRange v = new JPCNameRange();
            bool? isOk = DialogHelper.ShowSubDialog(v, "计算机名设置", vm, this.ViewBaseWin);

            if (!isOk.HasValue || !isOk.Value)
            {
                return;
            }

            // Names are compared and stored trimmed, so " PC1" and "PC1" count as the same entry.
            string item = rule.PCNames.FirstOrDefault(A => A != paramS && A == vm.PCName.Trim());
            if (item != null)
            {
                return;
            }

            int index = rule.PCNames.IndexOf(paramS);
            if (index != -1)
            {
                rule.PCNames[index] = vm.PCName.Trim();
            }

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 编辑域名
        /// </summary>
        /// <param name="param"></param>
        private void EditDomainNameItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            String paramS = param.ToString();

            JDomainNameViewModel vm = new JDomainNameViewModel();
            vm.ADName = paramS;

            JDomainName v = new JDomainName();
            bool? isOk = DialogHelper.ShowSubDialog(v, vm, this.ViewBaseWin);

            if (!isOk.HasValue || !isOk.Value)
            {
                return;
            }

            // Same trimmed comparison and in-place replacement as for PC names.
            string item = rule.Domains.FirstOrDefault(A => A != paramS && A == vm.ADName.Trim());
            if (item != null)
            {
                return;
            }

            int index = rule.Domains.IndexOf(paramS);
            if (index != -1)
            {
                rule.Domains[index] = vm.ADName.Trim();
            }

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 删除ip地址
        /// </summary>
        /// <param name="param"></param>
        private void DeleteIPItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            // Remove drops the first entry equal to the text and does nothing if none matches.
            rule.IPAddress.Remove(param.ToString());

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 删除时间范围
        /// </summary>
        /// <param name="param"></param>
        private void DeleteTimeItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            rule.Times.Remove(param.ToString());

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 删除计算机名
        /// </summary>
        /// <param name="param"></param>
        private void DeletePCNameItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            rule.PCNames.Remove(param.ToString());

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 删除域名
        /// </summary>
        /// <param name="param"></param>
        private void DeleteDomainNameItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            rule.Domains.Remove(param.ToString());

            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 新增ip地址
        /// </summary>
        private void AddIPAddress()
        {
            JIPRangeViewModel vm = new JIPRangeViewModel();
            JIPRange v = new JIPRange();
            bool? isOk = DialogHelper.ShowSubDialog(v, "IP范围设置", vm, this.ViewBaseWin);

            if (!isOk.HasValue || !isOk.Value)
            {
                return;
            }

            // Duplicates are found by exact text; every range is built by the same "begin - end"
            // format, so the same pair of addresses always gives the same string.
            string item = rule.IPAddress.FirstOrDefault(A => A == vm.IPAddressRange);
            if (item != null)
            {
                return;
            }
            rule.IPAddress.Add(vm.IPAddressRange);
            // The section is switched on so the new range counts in canExecute_Save and is not
            // cleared by Save.
            rule.IPEnable = true;
            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 新增时间范围
        /// </summary>
        private void AddTime()
        {
            JTimeRangeViewModel vm = new JTimeRangeViewModel();
            JTimeRange v = new JTimeRange();
            bool? isOk = DialogHelper.ShowSubDialog(v, "时间范围设置", vm, this.ViewBaseWin);

            if (!isOk.HasValue || !isOk.Value)
            {
                return;
            }

            string item = rule.Times.FirstOrDefault(A => A == vm.TimeRangeValue);
            if (item != null)
            {
                return;
            }

            // Time windows have no enable flag of their own and are kept by Save whatever the
            // section flags are.
            rule.Times.Add(vm.TimeRangeValue);
            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 新增计算机名
        /// </summary>
        private void AddPCName()
        {
            JPCNameRangeViewModel vm = new JPCNameRangeViewModel();
            JPCNameRange v = new JPCNameRange();
            bool? isOk = DialogHelper.ShowSubDialog(v, "计算机名设置", vm, this.ViewBaseWin);
            if (!isOk.HasValue || !isOk.Value)
            {
                return;
            }

            // The duplicate check compares the trimmed name, as it is stored.
            string item = rule.PCNames.FirstOrDefault(A => A == vm.PCName.Trim());
            if (item != null)
            {
                return;
            }

            rule.PCNames.Add(vm.PCName.Trim());
            Helper.SetDesc(rule);
        }

        /// <summary>
        /// 新增域名
        /// </summary>
        private void AddDomainName()
        {
            JDomainNameViewModel vm = new JDomainNameViewModel();
            JDomainName v = new JDomainName();
            bool? isOk = DialogHelper.ShowSubDialog(v, "域名设置", vm, this.ViewBaseWin);
            if (!isOk.HasValue || !isOk.Value)
            {
                return;
            }

            string item = rule.Domains.FirstOrDefault(A => A == vm.ADName.Trim());
            if(item != null)
            {
                return;
            }

            rule.Domains.Add(vm.ADName.Trim());
            // Switched on for the same reason as IPEnable in AddIPAddress: otherwise Save would
            // clear the new domain.
            rule.DomainEnable = true;
            Helper.SetDesc(rule);
        }
    }
}
