/*
 * Runs the login-protection settings dialog for one machine. It loads the per-user login
 * restriction rules, the remote desktop or SSH port and the overall protection switch through
 * asynchronous RPC calls. It then lets the user add, edit, delete, enable or disable rules and
 * change the port. Each call creates its own RPC object, attaches completion handlers before
 * issuing the async call, and updates UI-bound state through the dispatcher. Rule loading tries
 * the v3 rule RPC first and falls back to v2 when the server reports it unimplemented; the result,
 * kept in SupportNewRpc, picks the v3 or v2 write for later adds and edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using PC.Common;
using JRpc.LoginRestrict;
using JRpc.ServerBaseInfo;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using MessageBox = PC.Common.MessageBox;


/*
 * 添加登录防护规则类型，修改，以前的规则UI上的事件处理代码。
 * 添加远程桌面连接端口修改。
 *   
 * 添加支持SSH端口号更改
 * */

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// Config.items holds the rule rows plus one trailing placeholder of type Add, appended after
    /// loading; new rules are inserted before it so the placeholder stays last.
    /// </summary>
    public class MainViewModel : DialogViewModel
    {
        /// <summary>
        /// Service helper for this machine, used both to read the protection status bit and to
        /// start or stop the login plugin service in SavePower.
        /// </summary>
        ServiceViewModel opt_service_vm = null;
        /// <summary>
        /// Set when the v3 rule query completes: false when the server answers NO_IMPL, true
        /// otherwise; AddItem and EditRuleItem read it to choose the v3 or v2 write.
        /// </summary>
        public bool SupportNewRpc { get; set; }

        public MainViewModel(string machieId)
            : base(machieId)
        {
            // Registration is keyed by machine id and is undone in Dispose; OnNotifySysPowerChange
            // additionally filters on the message's Notification.
            IMessengerEx.Register(machieId, this, eNotifyType.NotifySysPowerChange, OnNotifySysPowerChange);
            Func = FuncMeunViewModel.CreateInstance(machieId).GetMeunByType(eFuncType.System_Protect_Login);
            opt_service_vm = ServiceViewModel.CreateInstance(this.MachineId);
            Config = new LoginProtectVO();
            Config.items = new ObservableCollection<login_protect_item_vo>();
            Machine = PC.Common.Resource.GetMachineInfo(this.MachineId);
            // The SSH public key hint is set only when machine info was found and reports Linux.
            if (Machine != null && Machine.ServerOS == OSType.ePLANTFORM_LINUX)
            {
                this.Config.MessageDesc = "SSH使用Public Key方式登录系统时, 如果遇到无法登录的情况, 请关闭登录防护功能。";
            }

            this.AddCommand = new RelayCommand<object>(AddItem);
            this.SetSinglePowerCommand = new RelayCommand<object>(SetItemPower);
            this.EditRuleItemCommand = new RelayCommand<object>(EditRuleItem);
            this.DeleteCommand = new RelayCommand<object>(DeleteItem);

            //添加端口更改命令
            this.SetRemotePortCommand = new RelayCommand<object>(SetRemotePort);
            this.SetSSHPortCommand = new RelayCommand<object>(SetSSHPort);
            // Asynchronous; Power stays at its previous value until the status callback arrives.
            getLoginRestrictPower();
        }

        private MachineInfo Machine
        {
            get;
            set;
        }
        //获取功能权限
        private void getLoginRestrictPower()
        {
            // A null status reads as off; otherwise bit 2 of protect_status decides, e.g. status 3
            // gives 3 & 2 = 2, so Power is true, and status 1 gives 0, so Power is false.
            opt_service_vm.call_get_login_service_async((tmp_call_back) =>
            {
                if (tmp_call_back == null)
                {
                    this.Power = false;
                    return;
                }
                this.Power = (tmp_call_back.protect_status & 2) != 0;
            });
        }
        private FuncMeunVO func;
        public FuncMeunVO Func
        {
            get { return func; }
            set
            {
                if (func != value)
                {
                    func = value;
                    RaisePropertyChanged("Func");
                }
            }
        }
        private LoginProtectVO config;
        public LoginProtectVO Config
        {
            get { return config; }
            set
            {
                if (config != value)
                {
                    config = value;
                    RaisePropertyChanged("Config");
                }
            }
        }
        public bool OpenDynamicToken { get; set; }
        public RelayCommand<object> SetSinglePowerCommand { get; private set; }
        public RelayCommand<object> SetRemotePortCommand { get; private set; }
        public RelayCommand<object> SetSSHPortCommand { get; private set; }
        public RelayCommand<object> EditRuleItemCommand { get; private set; }
        
        //数据加载
        protected override void execute_ViewModel_Loaded(object param)
        {
            // The isLoaded guard makes loading run once per instance; later Loaded events return
            // immediately.
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;
            this.ShowMask = true;
            // One LoginRestrict instance serves the port query and the rule queries, so each
            // query's handlers are attached to this shared instance before its call is issued.
            LoginRestrict rpc_instance = new LoginRestrict();
            //加载远程端口。
            //判断系统，是windows，还是linux
            if (Machine.ServerOS == OSType.ePLANTFORM_WINDOWS)
            {
                this.Config.ShowWindowsFunc = Visibility.Visible;

                // The data event stores the port in this captured local and the end event reads
                // it; both fields get the value only on success, so SetRemotePort sees no change
                // until the user edits the port.
                uint tmp_windows_remote_port = 0;
                rpc_instance.get_remote_desktop_port += (uint port, ECR ec, object user_param) =>
                {
                    tmp_windows_remote_port = port;
                };
                rpc_instance.get_remote_desktop_port_end += (ECR ec, object user_param) =>
                {
                    if (ec)
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                           {
                                Config.WindowsRemoteDefaultPort = tmp_windows_remote_port;
                                Config.WindowsRemotePort = tmp_windows_remote_port;
                           }));
                    }
                };
                rpc_instance.call_get_remote_desktop_port_async(hids);
            }
            if (Machine.ServerOS == OSType.ePLANTFORM_LINUX)
            {
                this.Config.ShowLinuxFunc = Visibility.Visible;
                // On Linux the same remote desktop port query is issued, and its value fills the
                // SSH port fields and makes the SSH port row visible only on success.
                uint tmp_ssh_port = 0;
                rpc_instance.get_remote_desktop_port += (uint port, ECR ec, object user_param) =>
                {
                    tmp_ssh_port = port;
                };
                rpc_instance.get_remote_desktop_port_end += (ECR ec, object user_param) =>
                {
                    if (ec)
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            Config.LinuxSSHDefaultPort = tmp_ssh_port;
                            Config.LinuxSSHPort = tmp_ssh_port;
                            Config.ShowLinuxSSHPort = System.Windows.Visibility.Visible;
                        }));
                    }
                };
                rpc_instance.call_get_remote_desktop_port_async(hids);
            }

            //加载规则列表
            eLoginMode mode = Resource.LoginMode;
            // Guards against items having been replaced with null before the list is cleared and
            // refilled.
            if (this.Config.items == null)
            {
                this.Config.items = new ObservableCollection<login_protect_item_vo>();
            }
            this.Config.items.Clear();
            // Rows are gathered here off the UI thread and copied into Config.items in one
            // dispatcher pass, followed by the Add placeholder.
            List<login_protect_item_vo> tmp_lst_login_rules = new List<login_protect_item_vo>();
            rpc_instance.get_all_restrict_infos_v3 += (JRpc.LoginRestrict.UserRestrictInfo_V3[] user_info, ECR ec, object user_param) =>
            {
                // A null or empty batch adds nothing, which is not an error; the end event still
                // fills the list.
                if (user_info == null || user_info.Length == 0)
                {
                    return;
                }
                user_info.ToList().ForEach(A => tmp_lst_login_rules.Add(A.ConvertEx()));
            };
            rpc_instance.get_all_restrict_infos_v3_end += (ECR ecr, object user_param) =>
            {
                // Only NO_IMPL triggers the v2 fallback, which reuses the same instance and list;
                // any other outcome, failures included, counts as v3 support and shows whatever
                // rows were gathered.
                if (ecr.Equals(ec.T_FWSERVER.M_RPC_S_AGENT.C_RPC_PACK_IMPL.e.NO_IMPL))
                {
                    SupportNewRpc = false;
                    rpc_instance.get_all_restrict_infos_v2 += (JRpc.LoginRestrict.UserRestrictInfo_V2[] user_info_ex, ECR ec_ex, object user_param_ex) =>
                    {
                        if (user_info_ex == null || user_info_ex.Length == 0)
                        {
                            return;
                        }
                        user_info_ex.ToList().ForEach(A => tmp_lst_login_rules.Add(A.ConvertEx()));
                    };

                    rpc_instance.get_all_restrict_infos_v2_end += (ECR ec_ex, object user_param_ex) =>
                    {
                        // In the v2 path the mask is cleared and the placeholder appended whatever
                        // the v2 result is.
                        this.ShowMask = false;
                        Dispatcher.BeginInvoke((Action)(() =>
                            {
                                tmp_lst_login_rules.ForEach(A => Config.items.Add(A));
                                Config.items.Add(new login_protect_item_vo() { type = eColumnType.Add });
                            }));
                    };
                    rpc_instance.call_get_all_restrict_infos_v2_async(hids);
                }
                else
                {
                    SupportNewRpc = true;
                    this.ShowMask = false;
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        tmp_lst_login_rules.ForEach(A => Config.items.Add(A));
                        Config.items.Add(new login_protect_item_vo() { type = eColumnType.Add });
                    }));
                }
            };
            rpc_instance.call_get_all_restrict_infos_v3_async(hids);
        }

        #region Append ㄑ
        //新增记录
        private void AddItem(object param)
        {
            // A new rule starts as a data row with empty address, time, PC name and domain lists
            // and IP filtering enabled.
            login_protect_item_vo tmp_add_rule = new login_protect_item_vo();
            tmp_add_rule.type = eColumnType.Data;
            tmp_add_rule.IPAddress = new ObservableCollection<string>();
            tmp_add_rule.Times = new ObservableCollection<string>();
            tmp_add_rule.PCNames = new ObservableCollection<string>();
            tmp_add_rule.Domains = new ObservableCollection<string>();
            tmp_add_rule.IPEnable = true;

            LoginRuleEditViewModel vm = new LoginRuleEditViewModel(this.MachineId);
            vm.isEditMode = false;
            // Passes the uid of every current row, placeholder included, so the editor can leave
            // out users that already have a rule.
            vm.exceptUserId = Config.items.Select(A => A.uid).ToList();
            vm.rule = tmp_add_rule;
            // Unlike the edit path, the view model is handed to ShowSubDialog rather than set as
            // DataContext directly.
            LoginRuleEditUI view = new LoginRuleEditUI(this.MachineId,SupportNewRpc);
            bool? result_dialog = DialogHelper.ShowSubDialog(view, "新增规则", vm, this.ViewBaseWin);
            // A null or false dialog result means cancel; nothing is sent to the server.
            if (!result_dialog.HasValue || !result_dialog.Value)
            {
                return;
            }
            // Only the editor's reference is cleared; tmp_add_rule keeps the edited values for
            // conversion and for the row insert.
            vm.rule = null;
            this.ShowMask = true;
            if (SupportNewRpc)
            {
                UserRestrictInfo_V3 tmp_info_v3 = tmp_add_rule.ConvertExV3();
                LoginRestrict rpc_instance = new LoginRestrict();
                rpc_instance.set_user_restrict_v3_end += (ECR ec, object user_param) =>
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (ec)
                        {
                            // Inserting at Count - 1 keeps the Add placeholder last, e.g. three
                            // rules plus the placeholder give Count 4, so the new rule goes to
                            // index 3.
                            this.Config.items.Insert(this.Config.items.Count - 1, tmp_add_rule);
                            // Success logs the rule as JSON, while failure logs the error
                            // description; the mask is cleared in both cases.
                            ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v3_async", "新增登录防护规则", OperationLogType.OP, ec, JsonHelper.ToJsonString(tmp_add_rule));
                        }
                        else
                        {
                            ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v3_async", "新增登录防护规则", OperationLogType.OP, ec, ec.Desc());
                        }
                        this.ShowMask = false;
                    }));
                };
                rpc_instance.call_set_user_restrict_v3_async(this.hids, tmp_info_v3.uid, tmp_info_v3);
                return;
            }
            UserRestrictInfo_V2 tmp_info = tmp_add_rule.ConvertExV2();
            LoginRestrict rpc_instance_ex = new LoginRestrict();
            rpc_instance_ex.set_user_restrict_v2_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (ec)
                    {
                        this.Config.items.Insert(this.Config.items.Count - 1, tmp_add_rule);
                        ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v2_async", "新增登录防护规则", OperationLogType.OP, ec, JsonHelper.ToJsonString(tmp_add_rule));
                    }
                    else
                    {
                        ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v2_async", "新增登录防护规则", OperationLogType.OP, ec, ec.Desc());
                    }
                    this.ShowMask = false;
                }));
            };
            rpc_instance_ex.call_set_user_restrict_v2_async(this.hids, tmp_info.uid, tmp_info);
        }
        //项点击事件
        #endregion
        private void EditRuleItem(object param)
        {
            login_protect_item_vo tmp_item_vo = param as login_protect_item_vo;
            if (tmp_item_vo == null)
            {
                return;
            }
            // Editing works on a clone, so a cancelled dialog or a failed RPC leaves the visible
            // row unchanged; Copy writes back only on success.
            login_protect_item_vo tmp_edit_rule = tmp_item_vo.CloneEx();
            LoginRuleEditViewModel vm = new LoginRuleEditViewModel(this.MachineId);
            vm.isEditMode = true;
            // The user list holds only the rule's own user and the user selector is disabled
            // below, so an edit cannot move the rule to another user.
            vm.UserList = new ObservableCollection<JRpc.WinSysInfoUser.WinSysUserInfo>() { new JRpc.WinSysInfoUser.WinSysUserInfo() { uid = tmp_edit_rule.uid, uname = tmp_edit_rule.uname,desc=tmp_edit_rule.uname } };
            vm.SelectUser = vm.UserList[0];
            vm.rule = tmp_edit_rule;
            LoginRuleEditUI view = new LoginRuleEditUI(this.MachineId,SupportNewRpc);
            view.user_list.IsEnabled = false;
            view.DataContext = vm;
            bool? result_dialog = DialogHelper.ShowSubDialog(view, "编辑规则", this.ViewBaseWin);
            if (!result_dialog.HasValue || !result_dialog.Value)
            {
                return;
            }
            this.ShowMask = true;
            if (SupportNewRpc)
            {
                UserRestrictInfo_V3 tmp_info_v3 = tmp_edit_rule.ConvertExV3();
                LoginRestrict rpc_instance = new LoginRestrict();
                rpc_instance.set_user_restrict_v3_end += (ECR ec, object user_param) =>
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (ec)
                        {
                            tmp_item_vo.Copy(tmp_edit_rule);
                            ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v3_async", "修改登录防护规则", OperationLogType.OP_UPDATE, ec, JsonHelper.ToJsonString(tmp_edit_rule));
                        }
                        else
                        {
                            ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v3_async", "修改登录防护规则", OperationLogType.OP_UPDATE, ec, ec.Desc());
                        }
                        this.ShowMask = false;
                    }));
                };
                rpc_instance.call_set_user_restrict_v3_async(this.hids, tmp_info_v3.uid, tmp_info_v3);
                return;
            }

            UserRestrictInfo_V2 tmp_info = tmp_edit_rule.ConvertExV2();
            LoginRestrict rpc_instance_ex = new LoginRestrict();
            rpc_instance_ex.set_user_restrict_v2_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (ec)
                    {
                        tmp_item_vo.Copy(tmp_edit_rule);
                        ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v2_async", "修改登录防护规则", OperationLogType.OP_UPDATE, ec, JsonHelper.ToJsonString(tmp_edit_rule));
                    }
                    else
                    {
                        ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_user_restrict_v2_async", "修改登录防护规则", OperationLogType.OP_UPDATE, ec, ec.Desc());
                    }
                    this.ShowMask = false;
                }));
            };
            rpc_instance_ex.call_set_user_restrict_v2_async(this.hids, tmp_info.uid, tmp_info);
        }
        //删除
        private void DeleteItem(object param)
        {
            // Rows are only removed after the server confirms; the delete is logged with the
            // rule's uid whatever the result.
            login_protect_item_vo rule_item = param as login_protect_item_vo;
            if (rule_item == null)
            {
                return;
            }
            // Nothing is sent unless the user confirms with OK.
            if (MessageBox.Show(this.ViewBaseWin, "是否确定要删除该数据？", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            this.ShowMask = true;
            LoginRestrict rpc_instance = new LoginRestrict();
            rpc_instance.del_user_restrict_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (ec)
                    {
                        this.Config.items.Remove(rule_item);
                    }
                    this.ShowMask = false;
                    ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_del_user_restrict_async", "删除登录防护规则：" + rule_item.uid, OperationLogType.OP_DELETE, ec, ec.Desc());
                }));
            };
            rpc_instance.call_del_user_restrict_async(this.hids, rule_item.uid);
        }

        /// <summary>
        /// 打开登录防护规则状态
        /// </summary>
        /// <param name="param"></param>
        private void SetItemPower(object param)
        {
            login_protect_item_vo rule_item = param as login_protect_item_vo;
            if (rule_item == null)
            {
                return;
            }
            this.ShowMask = true;
            LoginRestrict rpc_instance = new LoginRestrict();
            // is_restrict is read as the requested state: true calls open, false calls close, and
            // on failure the flag is inverted back to its former value.
            if (rule_item.is_restrict == true)
            {
                rpc_instance.open_user_restrict_end += (ECR ec, object user_param) =>
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                        {
                            if (ec == false)
                            {
                                rule_item.is_restrict = !rule_item.is_restrict;
                            }
                            this.ShowMask = false;
                            ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_open_user_restrict_async", "开启登录防护规则：" + rule_item.uid, OperationLogType.SERVICE_START, ec, ec.Desc());
                        }));
                };
                rpc_instance.call_open_user_restrict_async(this.hids, rule_item.uid);
            }
            else
            {
                rpc_instance.close_user_restrict_end += (ECR ec, object user_param) =>
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                   {
                       if (ec == false)
                       {
                           rule_item.is_restrict = !rule_item.is_restrict;
                       }
                       this.ShowMask = false;
                       ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_close_user_restrict_async", "关闭登录防护规则：" + rule_item.uid, OperationLogType.SERVICE_CLOSE, ec, ec.Desc());
                   }));
                };
                rpc_instance.call_close_user_restrict_async(this.hids, rule_item.uid);
            }
        }

        //更改Remote_Desktop_port
        private void SetRemotePort(object param)
        {
            // When the edited port equals the last confirmed one, no RPC is made.
            if (Config.WindowsRemotePort == Config.WindowsRemoteDefaultPort)
            {
                return;
            }
            this.ShowMask = true;
            LoginRestrict rpc_instance = new LoginRestrict();
            // WindowsRemoteDefaultPort acts as the last confirmed port: on failure the edited
            // value is reset to it, on success it takes the new value.
            set_remote_desktop_port_async(this.Config.WindowsRemotePort, (tmp_result) =>
            {
                this.ShowMask = false;
                if (tmp_result == false)
                {
                    this.Config.WindowsRemotePort = this.Config.WindowsRemoteDefaultPort;
                    string tmp_msg = tmp_result.Desc();
                    MessageBox.Show(this.ViewBaseWin, string.Format("远程桌面连接端口修改失败：{0}", tmp_msg));
                    return;
                }
                else
                {
                    this.Config.WindowsRemoteDefaultPort = this.Config.WindowsRemotePort;
                    //提示是否重启。
                    if (MessageBox.Show(this.ViewBaseWin, string.Format("远程桌面连接端口成功修改为{0}，需要重启服务器后生效，是否立即重启服务器？", this.Config.WindowsRemoteDefaultPort), "", "", MessageBoxButton.OKCancel, "立即重启", "暂不重启") == MessageBoxResult.Cancel)
                    {
                        return;
                    }
                    ServerBaseInfo brs = new ServerBaseInfo();
                    brs.call_restart_computer_async(this.hids, true);
                }
            });
        }
        //更改SSHPort端口
        private void SetSSHPort(object param)
        {
            // SSH changes go through the same port-setting helper; on success the new port becomes
            // the confirmed one and a SSHPortChanged message is sent for this machine.
            if (Config.LinuxSSHPort == Config.LinuxSSHDefaultPort)
            {
                return;
            }
            this.ShowMask = true;
            LoginRestrict rpc_instance = new LoginRestrict();
            set_remote_desktop_port_async(this.Config.LinuxSSHPort, (tmp_result) =>
            {
                this.ShowMask = false;
                if (tmp_result == false)
                {
                    this.Config.LinuxSSHPort = this.Config.LinuxSSHDefaultPort;
                    string tmp_msg = tmp_result.Desc();
                    MessageBox.Show(this.ViewBaseWin, string.Format("SSH端口修改失败：{0}", tmp_msg));
                    return;
                }
                else
                {
                    this.Config.LinuxSSHDefaultPort = this.Config.LinuxSSHPort;
                    IMessengerEx.Send(new NotificationMessage(this, "SSH Port Changed", this.MachineId), eNotifyType.SSHPortChanged);
                }
            });
        }
        /// <summary>
        /// Shared by the Windows and SSH port changes: it issues the port RPC, logs it on the
        /// dispatcher, then passes the result to callBack.
        /// </summary>
        private void set_remote_desktop_port_async(uint port, Action<ECR> callBack)
        {
            LoginRestrict rpc_instance = new LoginRestrict();
            rpc_instance.set_remote_desktop_port_end += (ECR ec, object user_param) =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // The old port is read before callBack updates it, e.g. a Linux change
                            // from 22 to 2222 logs new 2222 and old 22, and only then does
                            // SetSSHPort store 2222 as the default.
                            ClientLog.UploadLogToCloudCenter(this.MachineId, "LoginRestrict.call_set_remote_desktop_port_async", string.Format("修改登录防护端口号为{0},旧端口:{1}", port, Machine.ServerOS == OSType.ePLANTFORM_LINUX ? Config.LinuxSSHDefaultPort : Config.WindowsRemoteDefaultPort), OperationLogType.OP_UPDATE, ec, ec.Desc());
                            // A null callBack is allowed; the change is then only logged.
                            if (callBack != null)
                            {
                                callBack(ec);
                            }
                        }));
            };
            rpc_instance.call_set_remote_desktop_port_async(hids, port);
        }
        //保存规则状态
        protected override void execute_Save(object param)
        {
            // A null parameter, "0" and "99" all save the power switch; any other value does
            // nothing.
            if (param == null || (param != null && param.ToString() == "0"))
            {
                SavePower();
                return;
            }

            switch (param.ToString())
            {
                case "99"://修复全部
                    SavePower();
                    break;
            }
        }

        //此处为调用的插件启停
        private void SavePower()
        {
            this.ShowMask = true;
            // Power already holds the requested state when this runs; every early exit below
            // inverts it back so the switch shows the actual state.
            opt_service_vm.call_collect_service_info_async(false, (tmp_call_back) =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.ShowMask = false;
                    // The service entry with service_type 2 is the one switched; if none is
                    // reported, the toggle is reverted and nothing is sent.
                    var tmp_item_vo = tmp_call_back.FirstOrDefault(A => A.service_type == 2);
                    if (tmp_item_vo == null)
                    {
                        this.Power = !this.Power;
                        return;
                    }
                    // When turning off while bit 128 of that entry's status is set, a confirmation
                    // names both protection types via getProtectTypeName; cancelling reverts the
                    // toggle.
                    bool result1 = (tmp_item_vo.protect_status & 128) != 0;
                    if (this.Power == false)
                    {
                        if (result1)
                        {
                            Paragraph paral = new Paragraph();
                            string tmp_depends = Resource.getProtectTypeName(2);
                            string tmp_protect_type = Resource.getProtectTypeName(128);
                            string tmp_msg = string.Format("{0}的当前操作存在其他关联操作，是否确认继续执行？", tmp_item_vo.name);

                            string tmp_values = string.Format("{0}的{1}依赖于{2}，当您关闭{3}防护时，对应的{4}防护将同时关闭.", tmp_item_vo.service_type_s, tmp_protect_type, tmp_depends, tmp_depends, tmp_protect_type);
                            paral.Foreground = new SolidColorBrush(Color.FromRgb(247, 96, 61));
                            paral.Inlines.Add(tmp_values);
                            FlowDocument flow = new FlowDocument();
                            flow.Blocks.Add(paral);
                            if (MessageBox.Show(this.ViewBaseWin, tmp_msg, flow, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                            {
                                this.Power = !this.Power;
                                return;
                            }
                        }
                    }
                    this.ShowMask = true;
                    // Power true maps to Start and false to Stop.
                    eServiceOpCode tmp_optype = this.Power ? eServiceOpCode.Start : eServiceOpCode.Stop;
                    opt_service_vm.call_set_login_plugin_service(tmp_item_vo, tmp_optype, (tmp_call_back2) =>
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            ClientLog.UploadLogToCloudCenter(this.MachineId, "ServerManager.call_set_service_async", string.Format("{0}登录防护开关", this.Power ? "开启" : "关闭"), this.Power ? OperationLogType.SERVICE_START : OperationLogType.SERVICE_CLOSE, tmp_call_back2.Result, tmp_call_back2.Message);
                            this.ShowMask = false;
                            // A failed start or stop reverts the toggle; only success broadcasts
                            // the new state, with an eFuncType sender and bool target as
                            // OnNotifySysPowerChange expects.
                            if (tmp_call_back2.Result == false)
                            {
                                this.Power = !this.Power;
                                return;
                            }
                            IMessengerEx.Send(new NotificationMessage(eFuncType.System_Protect_Login, this.Power, this.MachineId), eNotifyType.NotifySysPowerChange);
                        }));
                    });
                }));
            });
        }

        //功能状态改变回调。
        private void OnNotifySysPowerChange(NotificationMessage notify)
        {
            // Messages for other machines are ignored; the machine id travels in Notification.
            if (notify.Notification != this.MachineId)
            {
                return;
            }
            bool tmp_power;
            if (notify.Target != null)
            {
                // A single or full fix message means protection was switched on, so Power is set
                // to true without reading Sender.
                if ((notify.Target).ToString() == "Fix_Single" || notify.Target.ToString() == "Fix_All")
                {
                    this.Power = true;
                    return;
                }
            }
            // Sender is cast to eFuncType, so any non-fix message on this channel must carry an
            // eFuncType sender. A bool Target is expected for System_Protect_Login.
            eFuncType tmp_message_enum = (eFuncType)notify.Sender;
            // Only System_Protect_Login changes Power; messages for other function types pass
            // through with no effect.
            switch (tmp_message_enum)
            {
                case eFuncType.System_Protect_Login:
                    tmp_power = (bool)(notify.Target);
                    this.Power = tmp_power;
                    break;
            }
        }
        public override void Dispose()
        {
            // Removes the registration made in the constructor before base cleanup.
            IMessengerEx.Unregister(this.MachineId, this, eNotifyType.NotifySysPowerChange);
            base.Dispose();
        }
    }
}
