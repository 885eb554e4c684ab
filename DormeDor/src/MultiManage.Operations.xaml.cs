/*
 * Carries out the right-click menu actions of the multi-server management view. MenuItemEx_Click
 * sends group moves and web-service restarts straight to their handlers and routes every other
 * OptType through execMenuFunc's switch to group, server, protection and IP-list operations. Most
 * batch actions take the checked servers from getSelectMachineIds or ItemSource, ask for
 * confirmation, then start one asynchronous call per server whose callback builds an OperateLogVO
 * for tmp_cloud_main_vm.AddOperateLog. ShowOperateMsg is usually called as soon as the calls are
 * issued, not when they complete. The server check chains BeginScanA, Scan_Preview_Start and
 * BeginScanB around WebScan and SystemCheck status events.
 */
using JRpc.AsveSecModelControl;
using JRpc.SystemCheck;
using JRpc.WebScan;
using Microsoft.Win32;
using PC.Common;
using PC.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using MessageBox = PC.Common.MessageBox;

namespace DormeDor
{
    /// <summary>
    /// MultiManage.xaml 的交互逻辑
    /// </summary>
    public partial class MultiManage : UserControl
    {
        /// <summary>
        /// 右击菜单实现
        /// </summary>
        private void MenuItemEx_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast gives null when the sender is not a MenuItemEx, and items of type Nomal
            // carry no action, so both cases end here.
            MenuItemEx param_menu = sender as MenuItemEx;
            if (param_menu == null || param_menu.OptType == eMultiOperateType.Nomal)
                return;

            // Group_Move is handled before the restart checks because its Key holds the target
            // group id and must not be read as a restart key.
            if (param_menu.OptType == eMultiOperateType.Group_Move)
            {
                // For Group_Move the item's Key is the id of the destination group, so it is
                // passed on as is.
                MoveGroup(param_menu.Key);
                return;
            }

            // Only the four web-service restart types read Key and Tag below; every other
            // operation type is sent to execMenuFunc.
            if ((param_menu.OptType == eMultiOperateType.Web_ResetIIS
                || param_menu.OptType == eMultiOperateType.Web_ResetApache
                || param_menu.OptType == eMultiOperateType.Web_ResetNginx
                || param_menu.OptType == eMultiOperateType.Web_ResetOther
                ) == false)
            {
                execMenuFunc(param_menu.OptType);
                return;
            }

            // A Key of "-1" marks the entry that restarts a standard web server by type on every
            // selected machine. For example, Web_ResetNginx with Key "-1" becomes
            // ResetAllWebService_Common(eWebserverType.Nginx).
            if (param_menu.Key == "-1" && param_menu.OptType == eMultiOperateType.Web_ResetIIS)
            {
                ResetAllWebService_Common(eWebserverType.IIS);
                return;
            }
            if (param_menu.Key == "-1" && param_menu.OptType == eMultiOperateType.Web_ResetApache)
            {
                ResetAllWebService_Common(eWebserverType.Apache);
                return;
            }
            if (param_menu.Key == "-1" && param_menu.OptType == eMultiOperateType.Web_ResetNginx)
            {
                ResetAllWebService_Common(eWebserverType.Nginx);
                return;
            }
            // For Web_ResetOther the Key is taken as the service name, whatever its value,
            // including "-1".
            if (param_menu.OptType == eMultiOperateType.Web_ResetOther)
            {
                //重启其他服务
                ResetAllWebService_Other(param_menu.Key);
                return;
            }

            // What remains is an IIS, Apache or Nginx restart item whose Key is not "-1". Its Tag
            // must hold the specific WebServiceVO to restart, otherwise the click does nothing.
            if (param_menu.Tag == null || (param_menu.Tag is WebServiceVO) == false)
                return;

            ResetWebService(param_menu.Tag as WebServiceVO);
        }

        #region 批量服务重启
        /// <summary>
        /// 批量重启服务
        /// </summary>
        /// <param name="param_web_service"></param>
        private void ResetAllWebService_Common(eWebserverType param_web_service)
        {
            // An empty or null selection returns before any prompt is shown.
            var tmp_lst_keys = getSelectMachineIds();
            if (tmp_lst_keys == null ||
                tmp_lst_keys.Count == 0)
                return;
            // The enum name, for example "IIS", is used both in the confirmation text and in each
            // log line.
            string param_desc = param_web_service.ToString();
            if (MessageBox.Show(string.Format("当前选中{0}项，确认需要重启 {1} 吗？", tmp_lst_keys.Count, param_desc)
                , MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            foreach (var tmp_key in tmp_lst_keys)
            {
                // One WebFilterViewModel is created per selected machine id. A non-empty
                // WebServers list is taken to mean the instance is already loaded and can be
                // called directly.
                var tmp_filer_vm = WebFilterViewModel.CreateInstance(tmp_key);
                if (tmp_filer_vm.WebServers.Count > 0)
                {
                    //实例已经存在，直接调用相应接口
                    tmp_filer_vm.Cloud_Reset_Common_WebService(param_web_service, tmp_result =>
                    {
                        // The machine is looked up again when the result arrives. If it is no
                        // longer known, no log entry is written for it.
                        var tmp_info = Resource.GetMachineInfo(tmp_filer_vm.MachineId);
                        if (tmp_info == null)
                            return;

                        OperateLogVO tmp_log = new OperateLogVO();
                        tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  重启{3}服务  ", tmp_info.name,
                            tmp_info.mIp, tmp_info.ip, param_desc);
                        // + binds tighter than ?:, so a failure appends "失败：" followed by the
                        // message and a success appends only "成功". For example, Result false with
                        // Message "timeout" ends the line with "失败：timeout".
                        tmp_log.Log += tmp_result.Result ? "成功" : "失败：" + tmp_result.Message;
                        tmp_log.Success = tmp_result.Result;
                        tmp_cloud_main_vm.AddOperateLog(tmp_log);
                    });
                }
                else
                {
                    //实例不存在，需要异步加载然后再调用接口
                    tmp_filer_vm.AsyncLoaded(tmp_call_back =>
                    {
                        // The reset is only called from inside the AsyncLoaded callback, so the
                        // view model has loaded its server data before the restart request is
                        // made.
                        tmp_filer_vm.Cloud_Reset_Common_WebService(param_web_service, tmp_result =>
                        {
                            var tmp_info = Resource.GetMachineInfo(tmp_filer_vm.MachineId);
                            if (tmp_info == null)
                                return;

                            OperateLogVO tmp_log = new OperateLogVO();
                            tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  重启{3}服务  ", tmp_info.name,
                                tmp_info.mIp, tmp_info.ip, param_desc);
                            tmp_log.Log += tmp_result.Result ? "成功" : "失败：" + tmp_result.Message;
                            tmp_log.Success = tmp_result.Result;
                            tmp_cloud_main_vm.AddOperateLog(tmp_log);
                        });
                    });
                }
            }
            // This runs right after the requests are sent, before any of the callbacks above have
            // logged a result.
            ShowOperateMsg();
        }
        /// <summary>
        /// 批量重启其他服务
        /// </summary>
        /// <param name="param_webservice_name"></param>
        private void ResetAllWebService_Other(string param_webservice_name)
        {
            // Without a service name there is nothing to restart, so the method returns before
            // even checking the selection.
            if (string.IsNullOrEmpty(param_webservice_name))
                return;
            var tmp_lst_keys = getSelectMachineIds();
            if (tmp_lst_keys == null ||
                tmp_lst_keys.Count == 0)
                return;
            if (MessageBox.Show(string.Format("当前选中{0}项，确认需要重启{1}吗？", tmp_lst_keys.Count, param_webservice_name)
                , MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            foreach (var tmp_key in tmp_lst_keys)
            {
                // Same load-or-call pattern as ResetAllWebService_Common, but the restart is
                // addressed by the free-text service name.
                var tmp_filer_vm = WebFilterViewModel.CreateInstance(tmp_key);
                if (tmp_filer_vm.WebServers.Count > 0)
                {
                    //实例已经存在，直接调用相应接口
                    tmp_filer_vm.Cloud_Reset_WebService(param_webservice_name, tmp_result =>
                    {
                        var tmp_info = Resource.GetMachineInfo(tmp_filer_vm.MachineId);
                        if (tmp_info == null)
                            return;

                        OperateLogVO tmp_log = new OperateLogVO();
                        tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  重启{3}服务  ", tmp_info.name,
                            tmp_info.mIp, tmp_info.ip, param_webservice_name);
                        tmp_log.Log += tmp_result.Result ? "成功" : "失败：" + tmp_result.Message;
                        tmp_log.Success = tmp_result.Result;
                        tmp_cloud_main_vm.AddOperateLog(tmp_log);
                    });
                }
                else
                {
                    //实例不存在，需要异步加载然后再调用接口
                    tmp_filer_vm.AsyncLoaded(tmp_call_back =>
                    {
                        tmp_filer_vm.Cloud_Reset_WebService(param_webservice_name, tmp_result =>
                        {
                            var tmp_info = Resource.GetMachineInfo(tmp_filer_vm.MachineId);
                            if (tmp_info == null)
                                return;
                            OperateLogVO tmp_log = new OperateLogVO();
                            tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  重启{3}服务  ", tmp_info.name,
                                tmp_info.mIp, tmp_info.ip, param_webservice_name);
                            tmp_log.Log += tmp_result.Result ? "成功" : "失败：" + tmp_result.Message;
                            tmp_log.Success = tmp_result.Result;
                            tmp_cloud_main_vm.AddOperateLog(tmp_log);
                        });
                    });
                }
            }
            ShowOperateMsg();
        }

        /// <summary>
        /// Restarts one specific WebServiceVO on every selected machine. Unlike the two batch
        /// methods above, it does not check WebServers or wait for AsyncLoaded before calling the
        /// view model.
        /// </summary>
        private void ResetWebService(WebServiceVO param_web_service)
        {
            if (param_web_service == null)
                return;
            var tmp_lst_keys = getSelectMachineIds();
            if (tmp_lst_keys == null ||
                tmp_lst_keys.Count == 0)
                return;

            // The service's own Name, not an enum name, appears in the prompt and in the logs.
            string param_desc = param_web_service.Name;
            if (MessageBox.Show(string.Format("当前选中{0}项，确认需要重启 {1} 吗？", tmp_lst_keys.Count, param_desc)
                , MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            foreach (var tmp_key in tmp_lst_keys)
            {
                // Each loop iteration has its own tmp_key and tmp_filer_vm, so each callback logs
                // against the machine it was issued for.
                var tmp_filer_vm = WebFilterViewModel.CreateInstance(tmp_key);
                tmp_filer_vm.Cloud_Reset_WebService(param_web_service, tmp_result =>
                {
                    var tmp_info = Resource.GetMachineInfo(tmp_filer_vm.MachineId);
                    if (tmp_info == null)
                        return;
                    OperateLogVO tmp_log = new OperateLogVO();
                    tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  重启{3}服务  ", tmp_info.name,
                        tmp_info.mIp, tmp_info.ip, param_desc);
                    tmp_log.Log += tmp_result.Result ? "成功" : "失败：" + tmp_result.Message;
                    tmp_log.Success = tmp_result.Result;
                    tmp_cloud_main_vm.AddOperateLog(tmp_log);
                });
            }
            ShowOperateMsg();
        }
        #endregion

        /// <summary>
        /// Dispatches the non-restart menu operations. Any operation type without a case here falls
        /// through the switch and does nothing.
        /// </summary>
        private void execMenuFunc(eMultiOperateType param_type)
        {
            switch (param_type)
            {
                //分组管理
                #region 分组管理
                case eMultiOperateType.Group_Add:
                    AddGroup();
                    break;
                case eMultiOperateType.Group_Refer:
                    ReferGroup();
                    break;
                case eMultiOperateType.Group_Rename:
                    RenameGroup();
                    break;
                case eMultiOperateType.Group_Delete:
                    DeleteGroup();
                    break;
                #endregion
                //服务器管理
                #region 服务器管理
                case eMultiOperateType.Server_Add:
                    AddServer();
                    break;
                case eMultiOperateType.Server_Rename:
                    RenameServer();
                    break;
                case eMultiOperateType.Server_Delete:
                    DeleteServer();
                    break;
                case eMultiOperateType.Server_Update:
                    UpdateServer();
                    break;
                case eMultiOperateType.Server_Reset:
                    ResetServer();
                    break;
                case eMultiOperateType.Server_Manage:
                    EnterManageView();
                    break;
                case eMultiOperateType.Server_Remote:
                    EnterRemoteView();
                    break;
                case eMultiOperateType.Server_Scan:
                    ScanServer();
                    break;
                case eMultiOperateType.Server_NotifyManage:
                    MultiNotifyMessageSetting();//消息推送设置
                    break;

                case eMultiOperateType.Server_Protect_OS_On:
                    //开启系统保护
                    SetServerProtectOS(true);
                    break;
                case eMultiOperateType.Server_Protect_OS_Off:
                    //关闭系统保护
                    SetServerProtectOS(false);
                    break;
                case eMultiOperateType.Server_Fortress_On:
                    //开启堡垒机模式
                    SetFortress(true);
                    break;
                case eMultiOperateType.Server_Fortress_Off:
                    //关闭堡垒机模式
                    SetFortress(false);
                    break;
                case eMultiOperateType.Server_RuleImport:
                    ServerRuleImport();
                    break;
                case eMultiOperateType.Server_Protect_OS_Except:
                    SetExceptProcess();//设置例外进程
                    break;
                case eMultiOperateType.Server_Pam_Config:
                    SetPamConfig();
                    break;
                case eMultiOperateType.Server_Modify_Port:
                    SetServerListenerPort();
                    break;

                case eMultiOperateType.Server_Port_Scan_On:
                    SetPortScan(1, true);
                    break;
                case eMultiOperateType.Server_Port_Scan_Off:
                    SetPortScan(1, false);
                    break;
                case eMultiOperateType.Server_Port_Scan_Set:
                    SetBanTime();//扫描器统一封禁时间
                    break;

                case eMultiOperateType.Server_Self_Protect_On:
                    SetSelfProtect(true);
                    break;

                case eMultiOperateType.Server_Self_Protect_Off:
                    SetSelfProtect(false);
                    break;
                case eMultiOperateType.Server_High_Protect_Off:
                    CloseHighProtect();
                    break;
                case eMultiOperateType.Server_Web_Monitor_On:
                    // The on/off state is passed as the string "1" or "0", which SetWebMonitor
                    // writes unchanged into its config attribute.
                    SetWebMonitor("1");
                    break;
                case eMultiOperateType.Server_Web_Monitor_Off:
                    SetWebMonitor("0");
                    break;
                #endregion


                //IP名单管理
                #region IP名单管理
                case eMultiOperateType.IPList_Manage_WhiteList:
                    // The white-list and black-list entries share one method each for manual
                    // editing and for file import, told apart by eIPListType.
                    MultiIPListSetting(eIPListType.WhiteList);
                    break;
                case eMultiOperateType.IPList_Manage_BlackList:
                    MultiIPListSetting(eIPListType.BlackList);
                    break;
                case eMultiOperateType.IPList_Import_WhiteList:
                    MultiImportIPList(eIPListType.WhiteList);
                    break;
                case eMultiOperateType.IPList_Import_BlackList:
                    MultiImportIPList(eIPListType.BlackList);
                    break;

                    #endregion

            }
        }
        #region 操作分组
        /// <summary>
        /// 新增分组
        /// </summary>
        private void AddGroup()
        {
            // JGroupView is created without an existing group, which here means creating a new
            // one.
            JGroupView tmp_group = new JGroupView();

            bool? tmp_result;
            // When IsMainWindowOverFlow is true, ShowSubDialog is used instead of ShowDialog. The
            // same choice is repeated in every dialog-based action in this file.
            if (Resource.IsMainWindowOverFlow())
            {
                tmp_result = DialogHelper.ShowSubDialog(tmp_group, "新增分组");
            }
            else
            {
                tmp_result = DialogHelper.ShowDialog(tmp_group, "新增分组");
            }
            // A null or false dialog result counts as cancelled, and ShowOperateMsg is skipped.
            if (tmp_result.HasValue == false ||
                tmp_result.Value == false)
                return;

            ShowOperateMsg();
        }

        /// <summary>
        /// 刷新分组
        /// </summary>
        private void ReferGroup()
        {
            // The bound server list is cleared before the groups are reloaded, so rows from the
            // old state do not remain while the refresh runs.
            ItemSource.Clear();
            tmp_cloud_main_vm.ReferGroup();
            ShowOperateMsg();
        }
        /// <summary>
        /// 分组重命名
        /// </summary>
        private void RenameGroup()
        {
            // Renaming needs a group selected in lstServerGroup. That group is passed to
            // JGroupView so the dialog edits it instead of creating a new one.
            var tmp_item = lstServerGroup.SelectedItem as ServerGroup;
            if (tmp_item == null)
                return;
            JGroupView tmp_group = new JGroupView(tmp_item);
            bool? tmp_result;
            if (Resource.IsMainWindowOverFlow())
            {
                tmp_result = DialogHelper.ShowSubDialog(tmp_group, "修改分组");
            }
            else
            {
                tmp_result = DialogHelper.ShowDialog(tmp_group, "修改分组");
            }
            if (tmp_result.HasValue == false ||
                tmp_result.Value == false)
                return;

            ShowOperateMsg();
        }

        /// <summary>
        /// 删除分组
        /// </summary>
        private void DeleteGroup()
        {
            var tmp_item = lstServerGroup.SelectedItem as ServerGroup;
            if (tmp_item == null)
                return;

            // The parameterless DeleteGroup resolves the selected group and delegates to the
            // overload below.
            DeleteGroup(tmp_item);
        }

        private void DeleteGroup(ServerGroup group_item)
        {
            if (group_item == null)
                return;
            // The removal result arrives in a callback, and all of its UI work is posted through
            // Dispatcher.BeginInvoke.
            tmp_cloud_main_vm.RemoveGroup(group_item.id, tmp_result =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Error code "-2" ends without any message. Any other non-"0" code shows
                    // errormeg, and only "0" leads to ShowOperateMsg.
                    if (tmp_result.errorcode == "-2")
                        return;

                    if (tmp_result.errorcode != "0")
                    {
                        MessageBox.Show(tmp_result.errormeg);
                        return;
                    }

                    ShowOperateMsg();
                }));

            });
        }
        #endregion

        #region 操作服务器
        /// <summary>
        /// 服务器添加
        /// </summary>
        private void AddServer()
        {
            // JServerView with no arguments opens the add-server form.
            JServerView tmp_add_server = new JServerView();
            //添加服务器添加成功事件
            tmp_add_server.OnAddServerCompleted += new EventHandlerEx2((sender, sender2) =>
            {
                resetBindItems();
                SetDataGridServerCheckedItem();
            });
            bool? tmp_result;
            if (Resource.IsMainWindowOverFlow())
            {
                tmp_result = DialogHelper.ShowSubDialog(tmp_add_server, "添加服务器");
            }
            else
            {
                tmp_result = DialogHelper.ShowDialog(tmp_add_server, "添加服务器");
            }
            if (tmp_result.HasValue == false ||
                tmp_result.Value == false)
                return;

            ShowOperateMsg();
        }

        /// <summary>
        /// 服务器重命名
        /// </summary>
        private void RenameServer()
        {
            // Renaming works on exactly one row. With no selection or several selected rows,
            // nothing happens.
            if (dataGridServer.SelectedItems == null ||
                dataGridServer.SelectedItems.Count != 1)
                return;

            var tmp_item = dataGridServer.SelectedItems[0] as MachineInfo;
            if (tmp_item == null)
                return;
            JServerRenameView tmp_rename = new JServerRenameView(tmp_item);
            bool? tmp_result;
            if (Resource.IsMainWindowOverFlow())
            {
                tmp_result = DialogHelper.ShowSubDialog(tmp_rename, "服务器重命名");
            }
            else
            {
                tmp_result = DialogHelper.ShowDialog(tmp_rename, "服务器重命名");
            }
            if (tmp_result.HasValue == false ||
                tmp_result.Value == false)
                return;

            ShowOperateMsg();
        }

        /// <summary>
        /// 删除服务器
        /// </summary>
        private void DeleteServer()
        {
            // Deletion uses the ids of the checked servers, not the grid's row selection.
            var tmp_lst_keys = getSelectMachineIds();
            if (tmp_lst_keys == null ||
                tmp_lst_keys.Count == 0)
                return;

            if (MessageBox.Show(string.Format("当前选中{0}项，确认要删除服务器吗？", tmp_lst_keys.Count)
                , MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;
            tmp_cloud_main_vm.RemoveServer(tmp_lst_keys, callResult =>
            {
                //以同步方式执行，确保没有线程问题
                if (callResult.errorcode != "0")
                    return;
                // The loop walks backwards so that RemoveAt(i) does not shift rows that are still
                // to be visited. With rows [a, b, c] and b deleted, removing index 1 leaves index
                // 0 still pointing at a.
                for (int i = ItemSource.Count - 1; i >= 0; i--)
                {
                    if (tmp_lst_keys.Contains(ItemSource[i].newMachineId))
                        ItemSource.RemoveAt(i);
                }
                SetDataGridServerCheckedItem();
                // Each deleted id is also dropped from the common-use server list, and
                // getCommonUseServer then refreshes that list.
                tmp_lst_keys.ForEach(A => JCommonUseServer.DeleteUseServer(A));
                getCommonUseServer();
            });
            // This is called right after RemoveServer is started, whether or not the removal later
            // succeeds.
            ShowOperateMsg();
        }

        //移动分组
        private void MoveGroup(string groupid)
        {
            // An empty target group id means there is nowhere to move the servers.
            if (string.IsNullOrEmpty(groupid))
                return;

            var tmp_lst_keys = getSelectMachineIds();
            if (tmp_lst_keys == null ||
                tmp_lst_keys.Count == 0)
                return;

            tmp_cloud_main_vm.MoveServer(tmp_lst_keys, groupid, callResult =>
            {
                //以同步方式执行，确保没有线程问题
                if (callResult.errorcode != "0")
                {
                    MessageBox.Show(callResult.errormeg);
                    return;
                }

                // When the currently selected group has id "-2", the moved servers are left in the
                // displayed list. Otherwise they are removed from it.
                if (tmp_cloud_main_vm.SelectGroup.id == "-2")
                    return;
                // The matching rows are copied with ToList first, so removing them does not change
                // the collection being enumerated.
                var tmp_lst_items = ItemSource.Where(A => tmp_lst_keys.Contains(A.newMachineId)).ToList();
                tmp_lst_items.ForEach(A => ItemSource.Remove(A));
                SetDataGridServerCheckedItem();
            });
            ShowOperateMsg();
        }
        /// <summary>
        /// 升级服务器
        /// </summary>
        private void UpdateServer()
        {

            var tmp_lst_keys = getSelectMachineIds();
            if (tmp_lst_keys == null ||
                tmp_lst_keys.Count == 0)
                return;
            // An upgrade starts without a confirmation prompt. The whole id list goes to
            // AsyncThreadNewVersion in one call.
            tmp_cloud_main_vm.AsyncThreadNewVersion(tmp_lst_keys);
            ShowOperateMsg();

        }


        private void ScanServer()
        {
            // The server check reads the checked entries of SelectGroup.promotionMachineList
            // rather than getSelectMachineIds.
            if (tmp_cloud_main_vm.SelectGroup.promotionMachineList == null || tmp_cloud_main_vm.SelectGroup.promotionMachineList.Count == 0)
                return;
            List<MachineInfo> tmp_lst_machines = tmp_cloud_main_vm.SelectGroup.promotionMachineList.Where(A => A.IsChecked).ToList();

            if (tmp_lst_machines.Count == 0)
                return;

            if (MessageBox.Show(string.Format("当前选中{0}项，是否立即进行服务器安全检查？", tmp_lst_machines.Count)
                , MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            foreach (var tmp_info in tmp_lst_machines)
            {
                // Status polling starts first. The log entry below is written right away, without
                // waiting for the scan.
                BeginScanA(tmp_info);

                OperateLogVO tmp_log = new OperateLogVO();
                // The log text depends on whether the server is online, but Success is set to true
                // in both branches.
                if (tmp_info.onlineStatus == (Int32)eOnLineStatus.Online)
                {
                    tmp_log.Log = string.Format("服务器[名称：{0} ]  启动巡检成功  ", tmp_info.name);
                }
                else
                {
                    tmp_log.Log = string.Format("服务器[名称：{0} ]  启动巡检失败  服务器不在线", tmp_info.name);
                }
                tmp_log.Success = true;
                tmp_cloud_main_vm.AddOperateLog(tmp_log);
                // The progress text starts at 0% and is later overwritten by the status handlers
                // in BeginScanA and BeginScanB.
                tmp_info.scanDesc = "巡检中…0%";

                // A scan operation record is uploaded to the cloud center for every checked
                // server, including offline ones.
                PC.Common.ClientLog.UploadLogToCloudCenter(tmp_info.newMachineId, "WebScan.call_start_scan2_async", "服务器巡检", PC.Common.OperationLogType.Scan, true, "");
            }

            ShowOperateMsg();
        }

        /// <summary>
        /// Starts two preview requests, a SystemCheck preview and a WebScan preview, on the
        /// machine's hids. Each adds the counts it reports to a local counter captured by its
        /// lambda.
        /// </summary>
        private void Scan_Preview_Start(MachineInfo machineInfo)
        {
            if (machineInfo == null)
            {
                return;
            }

            uint tmp_preview_count = 0;
            uint tmp_item_count = 0;
            SystemCheck tmp_system_check = new SystemCheck();
            tmp_system_check.preview_system_check += (count, ret, ec, user_param) =>
            {
                // When a preview report fails, Scan_Preview_End is called. Both failure branches
                // pass tmp_item_count, the WebScan counter, not tmp_preview_count.
                if (ret == false)
                {
                    Scan_Preview_End(tmp_item_count);
                }
                else
                {
                    tmp_preview_count += count;
                }
            };
            tmp_system_check.preview_system_check_end += (ec, param) =>
            {

            };
            tmp_system_check.call_preview_system_check_async(machineInfo.hids);


            WebScan tmp_preview_scan = new WebScan();
            tmp_preview_scan.preview_start_scan += (result, count, ec, user_param) =>
            {
                if (result == false)
                {
                    Scan_Preview_End(tmp_item_count);
                }
                else
                {
                    tmp_item_count += count;
                }
            };
            tmp_preview_scan.preview_start_scan_end += (ec, param) =>
            {

            };
            tmp_preview_scan.call_preview_start_scan_async(machineInfo.hids);
        }

        /// <summary>
        /// Convert.ToInt32 on a uint throws OverflowException for values above int.MaxValue. For
        /// example, 2147483648 throws, while 120 becomes 120.
        /// </summary>
        private void Scan_Preview_End(uint tmp_item_count)
        {
            int time = Convert.ToInt32(tmp_item_count);
        }

        /// <summary>
        /// 首先开始查询巡检状态
        /// 1、新状态查询接口自身对预扫描状态也有返回，只要PC判断巡检状态首个值为true就应当开始巡检进度查询
        /// 2、新状态查询接口对预扫描内条目数已经移除（该接口本身也哦没有那个参数了），所以不需要考虑预扫描条目数
        /// </summary>
        /// <param name="machineInfo"></param>
        private void BeginScanA(MachineInfo machineInfo)
        {


            // isScaning starts true. It only becomes false if a status report says no scan is
            // running, and the end handler uses it to choose between starting a scan and
            // finishing.
            WebScan tmp_scan = new WebScan();
            bool isScaning = true;
            tmp_scan.get_scan_status += (is_scaning, time, preview_count, cur_count, abnormal_count, ec, user_param) =>
            {

                if (is_scaning == false)
                {
                    isScaning = false;
                    return;
                }
                // Progress is cur_count / preview_count * 100, and a zero preview_count is skipped
                // so there is no division by zero. With 3 of 8, c is 37.5, and Convert.ToInt32
                // rounds half to even, giving "巡检中…38%".
                if (preview_count > 0)
                {
                    var a = Convert.ToDouble(cur_count);
                    var b = Convert.ToDouble(preview_count);
                    double c = (a / b) * 100;

                    machineInfo.scanDesc = "巡检中…" + Convert.ToInt32(c).ToString() + "%";

                }

            };
            // When the last status said no scan is running, a new scan is started. That means the
            // preview, then the SystemCheck check, then start_scan2 once the check ends, with
            // BeginScanB queued to poll.
            tmp_scan.get_scan_status_end += (ecr, user_param) =>
            {
                if (isScaning == false)
                {
                    //巡检前预扫描
                    Scan_Preview_Start(machineInfo);
                    //赋值漏洞加固
                    var tmp_system_check = new SystemCheck();
                    tmp_system_check.start_system_check_end += (ec, param) =>
                    {
                        // The captured tmp_scan is replaced with a fresh WebScan here, so
                        // start_scan2 is called on a new proxy after the system check ends.
                        tmp_scan = new WebScan();
                        tmp_scan.call_start_scan2_async(machineInfo.hids);
                    };
                    tmp_system_check.call_start_system_check_async(machineInfo.hids);
                    BeginScanB(machineInfo);

                }
                else
                {
                    machineInfo.scanDesc = null;
                    OperateLogVO tmp_log = new OperateLogVO();
                    tmp_log.Log = string.Format("服务器[名称：{0} ]  巡检完成 ", machineInfo.name);
                    tmp_cloud_main_vm.AddOperateLog(tmp_log);
                    // ShowOperateMsg is posted to the Dispatcher because this end handler is a
                    // proxy callback.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowOperateMsg();
                    }));
                }




            };
            tmp_scan.call_get_scan_status_async(machineInfo.hids);
        }

        /// <summary>
        /// Queries the scan status once more, one second after BeginScanA starts the new scan. It
        /// sends a single query and does not loop.
        /// </summary>
        private void BeginScanB(MachineInfo machineInfo)
        {

            // The whole poll is queued on a thread-pool thread. Thread.Sleep waits there for
            // one second before the query is sent.
            ThreadPool.QueueUserWorkItem(new WaitCallback(tmp_state =>
            {
                Thread.Sleep(1000);
                WebScan tmp_scan = new WebScan();

                // Same flag as in BeginScanA: it stays true unless a status report says no scan is
                // running.
                bool isScaning = true;

                tmp_scan.get_scan_status += (is_scaning, time, preview_count, cur_count, abnormal_count, ec, user_param) =>
                {

                    if (is_scaning == false)
                    {
                        isScaning = false;
                        return;
                    }
                    if (preview_count > 0)
                    {
                        var a = Convert.ToDouble(cur_count);
                        var b = Convert.ToDouble(preview_count);
                        double c = (a / b) * 100;

                        machineInfo.scanDesc = "巡检中…" + Convert.ToInt32(c).ToString() + "%";
                    }




                };
                tmp_scan.get_scan_status_end += (ecr, user_param) =>
                {
                    // Completion is logged only while isScaning is still true. If the report said
                    // no scan is running, the end handler does nothing.
                    if (isScaning)
                    {
                        machineInfo.scanDesc = null;
                        OperateLogVO tmp_log = new OperateLogVO();
                        tmp_log.Log = string.Format("服务器[名称：{0} ]  巡检完成 ", machineInfo.name);
                        tmp_cloud_main_vm.AddOperateLog(tmp_log);
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ShowOperateMsg();
                        }));
                    }

                };

                // The query is sent from the thread-pool thread after the one-second wait.
                tmp_scan.call_get_scan_status_async(machineInfo.hids);
            }));



        }

        /// <summary>
        /// 服务器重启
        /// </summary>
        private void ResetServer()
        {
            var tmp_lst_keys = getSelectMachineIds();
            if (tmp_lst_keys == null ||
                tmp_lst_keys.Count == 0)
                return;
            if (MessageBox.Show(string.Format("当前选中{0}项，确认需要重启服务器吗？", tmp_lst_keys.Count)
                , MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                return;

            foreach (var tmp_key in tmp_lst_keys)
            {
                // Each iteration creates its own ServerFilterViewModel. The callback captures that
                // iteration's tmp_key, so the log names the right machine.
                ServerFilterViewModel.CreateInstance(tmp_key).Cloud_ResetSystem(tmp_result =>
                {
                    var tmp_info = Resource.GetMachineInfo(tmp_key);
                    if (tmp_info == null)
                        return;

                    OperateLogVO tmp_log = new OperateLogVO();
                    tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  重启服务器  ", tmp_info.name,
                        tmp_info.mIp, tmp_info.ip);
                    // As in the web restarts, a failure appends "失败：" followed by the message, and
                    // a success appends "成功".
                    tmp_log.Log += tmp_result.Result ? "成功" : "失败：" + tmp_result.Message;
                    tmp_log.Success = tmp_result.Result;
                    tmp_cloud_main_vm.AddOperateLog(tmp_log);
                });
            }
            ShowOperateMsg();
        }

        /// <summary>
        /// 消息推送设置
        /// </summary>
        private void MultiNotifyMessageSetting()
        {
            List<string> tmp_keys = getSelectMachineIds();
            if (tmp_keys == null || tmp_keys.Count == 0)
                return;
            // The dialog title includes the number of servers, for example "消息推送设置(已选中3台服务器)".
            string tmp_title = string.Format("消息推送设置(已选中{0}台服务器)", tmp_keys.Count);
            JMultiAlartSettingUI tmp_notify_view = new JMultiAlartSettingUI(tmp_keys);
            bool? tmp_result;
            if (Resource.IsMainWindowOverFlow())
            {
                tmp_result = DialogHelper.ShowSubDialog(tmp_notify_view, tmp_title);
            }
            else
            {
                tmp_result = DialogHelper.ShowDialog(tmp_notify_view, tmp_title);
            }
            if (tmp_result.HasValue == false ||
                tmp_result.Value == false)
                return;

            // Continuing needs a confirmed dialog and at least one settings group in ItemsSource.
            if (tmp_notify_view.ItemsSource == null || tmp_notify_view.ItemsSource.Count == 0)
                return;

            //修改页面数据结构，遍历每个选项，转成List类型
            List<AlertNotifyVO> tmp_lst_vo = new List<AlertNotifyVO>();
            // The SubItems of every group are converted with JsonHelper.JsonCopy and appended to
            // one flat list. The same list is then saved to every selected server.
            tmp_notify_view.ItemsSource.ForEach(A =>
            {
                tmp_lst_vo.AddRange(JsonHelper.JsonCopy<List<AlertNotifyVO>>(A.SubItems));
            });

            if (tmp_lst_vo == null || tmp_lst_vo.Count == 0)
                return;
            // The mask stays up until every server's save callback has run.
            tmp_cloud_main_vm.ShowMask = true;
            int tmp_key_count = tmp_keys.Count;
            foreach (var param_key in tmp_keys)
            {

                ServerNotifyViewModel tmp_notify_vm = ServerNotifyViewModel.CreateInstance(param_key);

                tmp_notify_vm.SaveNotifySetting(tmp_lst_vo, tmp_save_result =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var tmp_info = Resource.GetMachineInfo(tmp_notify_vm.MachineId);

                        if (tmp_info != null)
                        {
                            OperateLogVO tmp_log = new OperateLogVO();
                            tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  消息推送设置  ", tmp_info.name,
                                tmp_info.mIp, tmp_info.ip);
                            tmp_log.Log += tmp_save_result.errorcode == "0" ? "成功" : "失败：" + tmp_save_result.errormeg;
                            tmp_log.Success = tmp_save_result.errorcode == "0";
                            tmp_cloud_main_vm.AddOperateLog(tmp_log);
                        }
                        // tmp_key_count counts down once per callback on the UI thread, including
                        // when the machine lookup fails, and the mask is lowered at zero. With
                        // three servers the count goes 3, 2, 1, 0.
                        tmp_key_count--;
                        if (tmp_key_count <= 0)
                        {
                            tmp_cloud_main_vm.ShowMask = false;
                        }
                    }));

                });
            }
            ShowOperateMsg();



        }

        /// <summary>
        /// 详细设置: the management window of each checked online server.
        /// </summary>
        private void EnterManageView()
        {
            // Only checked servers that are online get a management window. The ToList makes a
            // snapshot before ShowServer runs for each one.
            ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online).ToList().ForEach(A => ShowServer(A));
        }

        /// <summary>
        /// Opens the server's management window and counts it among the common-use servers.
        /// </summary>
        private void ShowServer(MachineInfo param_server)
        {
            // The server is recorded as a common-use server and the list is refreshed before its
            // window opens.
            JCommonUseServer.SaveUseServer(param_server.newMachineId);
            getCommonUseServer();
            WindowHelper.ShowWinServer(param_server);
        }

        /// <summary>
        /// 远程桌面
        /// </summary>
        private void EnterRemoteView()
        {
            // Remote desktop opens for every checked server. Online status is not checked.
            ItemSource.Where(A => A.IsChecked).ToList().ForEach(A => WindowHelper.ShowWinMstsc(A));
        }

        /// <summary>
        /// 操作系统加固 (zone 2) on the checked servers; call_set_zone_enabled_async logs each result.
        /// </summary>
        private void SetServerProtectOS(bool power)
        {
            // Nothing is done unless at least one row is checked. The mask is raised before the
            // zone call is started.
            if (!ItemSource.Any(A => A.IsChecked))
                return;
            tmp_cloud_main_vm.ShowMask = true;
            call_set_zone_enabled_async(power);
        }

        /// <summary>
        /// 自身防护 (zone 1) on the checked servers.
        /// </summary>
        private void SetSelfProtect(bool power)
        {
            List<MachineInfo> tmp_lst_servers = ItemSource.Where(A => A.IsChecked).ToList();
            if (tmp_lst_servers.Count == 0)
                return;
            // The counters are reset for each batch and compared in the callbacks to find the last
            // reply.
            _selfProtectCount = 0;
            _selfProtectTotalCount = tmp_lst_servers.Count;
            tmp_cloud_main_vm.ShowMask = true;
            foreach (var tmp_server in tmp_lst_servers)
            {
                // Zone 1u is the one switched here, with the given on/off state, per server id.
                SafeModelViewModel.call_set_zone_enabled(1u, power, tmp_server.newMachineId, (ECR ec, object user_param) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The increment and comparison run on the UI thread via BeginInvoke, so
                        // callbacks cannot race on the counter. With four servers the mask drops
                        // when _selfProtectCount reaches 4.
                        _selfProtectCount++;
                        if (_selfProtectCount == _selfProtectTotalCount)
                        {
                            tmp_cloud_main_vm.ShowMask = false;
                        }
                        OperateLogVO tmp_log = new OperateLogVO();
                        // ec is used as a bool for the success check and Success, and ec.Desc()
                        // provides the failure text.
                        tmp_log.Log = string.Format("服务器[名称：{0} ]  {1}自身防护", tmp_server.name, power ? "开启" : "关闭") + (ec ? "成功" : "失败：" + ec.Desc());
                        tmp_log.Success = ec;
                        tmp_cloud_main_vm.AddOperateLog(tmp_log);
                        ClientLog.UploadLogToCloudCenter(tmp_server.newMachineId, "AsveSecModelControl.call_set_zone_enabled_async 1", string.Format("{0}自身防护功能", power ? "打开" : "关闭"), power ? OperationLogType.Open : OperationLogType.Close, ec, ec.Desc());
                        ShowOperateMsg();
                    }));
                });
            }
        }

        /// <summary>
        /// 监控模式: the "bool" attribute of /yunsuo_config/config/monitor ("1" on, "0" off), the node
        /// getRightMenus reads the state from.
        /// </summary>
        private void SetWebMonitor(string param_power)
        {
            List<MachineInfo> tmp_lst_servers = ItemSource.Where(A => A.IsChecked).ToList();
            if (tmp_lst_servers.Count == 0)
                return;
            // These counters are reset for each batch. zone_protect_setting_callback receives
            // every server's result.
            _monitorCount = 0;
            _monitorTotalCount = tmp_lst_servers.Count;
            tmp_cloud_main_vm.ShowMask = true;
            foreach (var tmp_server in tmp_lst_servers)
            {
                // Each checked server gets its own XmlDocumentViewModel, and the "bool" attribute
                // at the monitor path is set to param_power.
                XmlDocumentViewModel.CreateInstance(tmp_server.newMachineId).set_webfilter_attr_async(eFuncType.牧马人, "/yunsuo_config/config/monitor", "bool", param_power, ec =>
                {
                    OperateLogVO tmp_log = new OperateLogVO();
                    tmp_log.Log = string.Format("服务器[名称：{0} ]  {1}监控模式", tmp_server.name, param_power == "1" ? "开启" : "关闭") + (ec ? "成功" : "失败：" + ec.Desc());
                    tmp_log.Success = ec;
                    tmp_cloud_main_vm.AddOperateLog(tmp_log);
                    zone_protect_setting_callback(ec);
                });
            }
            // This runs right after all the attribute writes have been started.
            ShowOperateMsg();
        }

        /// <summary>
        /// IP白名单/黑名单设置: the addresses added and removed in JMultiIPListUI, on every checked
        /// server.
        /// </summary>
        private void MultiIPListSetting(eIPListType param_type)
        {
            List<string> tmp_keys = getSelectMachineIds();
            if (tmp_keys.Count == 0)
                return;
            // tmp_desc is used both in the dialog title and as part of every log line.
            string tmp_desc = param_type == eIPListType.WhiteList ? "IP白名单" : "IP黑名单";
            string tmp_title = string.Format("{0}设置(已选中{1}台服务器)", tmp_desc, tmp_keys.Count);
            JMultiIPListUI tmp_view = new JMultiIPListUI();
            bool? tmp_result;
            if (Resource.IsMainWindowOverFlow())
            {
                tmp_result = DialogHelper.ShowSubDialog(tmp_view, tmp_title);
            }
            else
            {
                tmp_result = DialogHelper.ShowDialog(tmp_view, tmp_title);
            }
            // != true treats both a cancelled dialog (false) and a missing result (null) as
            // cancel. An empty edit list also stops here.
            if (tmp_result != true || tmp_view.ItemSource.Count == 0)
                return;

            // Entries marked Add are sent as additions. Every other OperateType is treated as a
            // deletion.
            List<IpScopeEx> tmp_add = tmp_view.ItemSource.Where(A => A.OperateType == (int)eIpScopeEx2OperateType.Add).Cast<IpScopeEx>().ToList();
            List<IpScopeEx> tmp_del = tmp_view.ItemSource.Where(A => A.OperateType != (int)eIpScopeEx2OperateType.Add).Cast<IpScopeEx>().ToList();
            foreach (var tmp_key in tmp_keys)
            {
                var tmp_vm = IPBlackWhiteListViewModel.CreateInstance(tmp_key);
                if (tmp_add.Count > 0)
                {
                    // The callback captures this iteration's tmp_key, so AddServerOperateLog
                    // reports against the server that answered.
                    Action<HttpsResult> tmp_add_end = tmp_call_result => AddServerOperateLog(tmp_key, "添加" + tmp_desc, tmp_call_result);
                    if (param_type == eIPListType.WhiteList)
                        tmp_vm.call_add_ip_white_list_async(tmp_add, tmp_add_end);
                    else
                        tmp_vm.call_add_ip_black_list_async(tmp_add, tmp_add_end);
                }
                // Additions and deletions are separate calls started one after the other. Nothing
                // here orders their completion.
                if (tmp_del.Count > 0)
                {
                    Action<HttpsResult> tmp_del_end = tmp_call_result => AddServerOperateLog(tmp_key, "删除" + tmp_desc, tmp_call_result);
                    if (param_type == eIPListType.WhiteList)
                        tmp_vm.call_delete_ip_white_list_async(tmp_del, tmp_del_end);
                    else
                        tmp_vm.call_delete_ip_black_list_async(tmp_del, tmp_del_end);
                }
            }
            ShowOperateMsg();
        }

        /// <summary>
        /// 导入IP白名单/黑名单: one file (a line per address or range) imported on every checked server.
        /// </summary>
        private void MultiImportIPList(eIPListType param_type)
        {
            List<string> tmp_keys = getSelectMachineIds();
            if (tmp_keys.Count == 0)
                return;
            string tmp_desc = param_type == eIPListType.WhiteList ? "导入IP白名单" : "导入IP黑名单";
            // Only .txt files are offered. The chosen path is sent unchanged to every selected
            // server.
            OpenFileDialog tmp_dialog = new OpenFileDialog { Title = tmp_desc, Filter = "文本文件(*.txt)|*.txt" };
            if (tmp_dialog.ShowDialog() != true)
                return;
            foreach (var tmp_key in tmp_keys)
            {
                var tmp_vm = IPBlackWhiteListViewModel.CreateInstance(tmp_key);
                // Each server's result is logged with the import description, for example
                // "导入IP黑名单".
                Action<HttpsResult> tmp_end = tmp_call_result => AddServerOperateLog(tmp_key, tmp_desc, tmp_call_result);
                if (param_type == eIPListType.WhiteList)
                    tmp_vm.call_import_ip_white_list_async(tmp_dialog.FileName, tmp_end);
                else
                    tmp_vm.call_import_ip_black_list_async(tmp_dialog.FileName, tmp_end);
            }
            ShowOperateMsg();
        }

        /// <summary>
        /// Shared result logger for the IP-list calls. Error code "0" is success; any other code
        /// appends errormeg. For example, code "5" with message "x" ends with "失败：x".
        /// </summary>
        private void AddServerOperateLog(string param_machine_id, string param_desc, HttpsResult param_result)
        {
            var tmp_info = Resource.GetMachineInfo(param_machine_id);
            // A machine that can no longer be found produces no log entry.
            if (tmp_info == null)
                return;
            OperateLogVO tmp_log = new OperateLogVO();
            tmp_log.Log = string.Format("服务器[名称：{0}  外网IP：{1}  内网IP：{2}]  {3}  ", tmp_info.name, tmp_info.mIp, tmp_info.ip, param_desc);
            tmp_log.Log += param_result.errorcode == "0" ? "成功" : "失败：" + param_result.errormeg;
            tmp_log.Success = param_result.errorcode == "0";
            tmp_cloud_main_vm.AddOperateLog(tmp_log);
        }

        /// <summary>
        /// 添加例外进程: one process added to the exempt processes of 操作系统加固 (zone 2) on every
        /// checked server, as 012/013 add them to their own zones.
        /// </summary>
        private void SetExceptProcess()
        {
            List<MachineInfo> tmp_lst_servers = ItemSource.Where(A => A.IsChecked).ToList();
            if (tmp_lst_servers.Count == 0)
                return;
            string tmp_title = string.Format("添加例外进程(已选中{0}台服务器)", tmp_lst_servers.Count);
            JInputUI tmp_view = new JInputUI("例外进程");
            bool? tmp_result;
            if (Resource.IsMainWindowOverFlow())
            {
                tmp_result = DialogHelper.ShowSubDialog(tmp_view, tmp_title);
            }
            else
            {
                tmp_result = DialogHelper.ShowDialog(tmp_view, tmp_title);
            }
            // PropertyValue is read before the result is checked, but the check below requires
            // both a confirmed dialog and a non-empty process name.
            string tmp_process = tmp_view.PropertyValue;
            if (tmp_result != true || string.IsNullOrEmpty(tmp_process))
                return;
            foreach (var tmp_server in tmp_lst_servers)
            {
                // A new proxy per server gives each add_subjects_in_zone_end handler its own
                // captured server, so the log names the right machine.
                AsveSecModelControl tmp_proxy = new AsveSecModelControl();
                tmp_proxy.add_subjects_in_zone_end += (ECR ec, object user_param) =>
                {
                    OperateLogVO tmp_log = new OperateLogVO();
                    tmp_log.Log = string.Format("服务器[名称：{0} ]  添加例外进程{1}", tmp_server.name, tmp_process) + (ec ? "成功" : "失败：" + ec.Desc());
                    tmp_log.Success = ec;
                    tmp_cloud_main_vm.AddOperateLog(tmp_log);
                    ClientLog.UploadLogToCloudCenter(tmp_server.newMachineId, "AsveSecModelControl.call_add_subjects_in_zone_async", string.Format("添加例外进程{0}-操作系统加固", tmp_process), OperationLogType.Add, ec, ec.Desc());
                };
                // The process goes into zone 2u as a one-element array, with null as user_param.
                tmp_proxy.call_add_subjects_in_zone_async(tmp_server.hids, 2u, new string[] { tmp_process }, null);
            }
            ShowOperateMsg();
        }

        // What the following menu actions do is not known from this source: no RPC, view or
        // setting in the code names it (README).
        private void SetFortress(bool power) { }
        private void ServerRuleImport() { }
        private void SetPamConfig() { }
        private void SetServerListenerPort() { }
        private void SetPortScan(int type, bool power) { }
        private void SetBanTime() { }
        private void CloseHighProtect() { }
        #endregion
    }
}
