/*
 * Builds the right-click menu tree for the multi-server management control, one MenuItemEx per
 * operation type, by calling getRightMenus recursively for submenus. Each item's header and
 * enabled state depend on the servers checked in ItemSource, on their online status, on
 * ClientConfig.ClientType, on _bach_manage and on HiddenModule. The group list comes from
 * tmp_cloud_main_vm. For a single online server, several submenus start with a GetData placeholder
 * and query the server's current state asynchronously. The reply is marshalled back through the
 * Dispatcher, where the placeholder is swapped for On/Off children and the option matching the
 * current state is disabled.
 */
using GalaSoft.MvvmLight.Messaging;
using JRpc.AsveSecModelControl;
using Microsoft.Win32;
using PC.Common;
using static PC.Common.YSClient;
using PC.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor
{
    /// <summary>
    ///  MultiManage.xaml 的交互逻辑
    /// </summary>
    public partial class MultiManage : UserControl
    {
        /// <summary>
        /// Builds one context-menu item for the given operation and, for submenu operations,
        /// recursively builds its children. Submenu parents get OptType Nomal and lose the click
        /// handler, so only leaf items dispatch to MenuItemEx_Click. For a single checked online
        /// server, some submenus start with a disabled "loading" placeholder that an async reply
        /// later replaces.
        /// </summary>
        private MenuItemEx getRightMenus(eMultiOperateType param_opt_type)
        {
            // A new item is created on every call and nothing is cached, so the menu reflects the
            // checked servers and their status at the moment it is built.
            MenuItemEx tmp_menu_item = new MenuItemEx();
            // Every item subscribes to the click handler first, and the OptType passed in is
            // stored. Submenu parents below unsubscribe again, and the removal matches because the
            // delegate wraps the same instance method.
            tmp_menu_item.Click += new RoutedEventHandler(MenuItemEx_Click);
            tmp_menu_item.OptType = param_opt_type;

            // Plain leaf cases only set a Header and keep both the click handler and the OptType
            // passed in. Cases that hold children switch the handler off so that clicking the
            // parent does not dispatch an operation.
            switch (param_opt_type)
            {
                case eMultiOperateType.Group_Add:
                    tmp_menu_item.Header = "添加分组";
                    break;
                case eMultiOperateType.Group_Refer:
                    tmp_menu_item.Header = "刷新";
                    break;
                case eMultiOperateType.Group_Rename:
                    tmp_menu_item.Header = "重命名";
                    break;
                case eMultiOperateType.Group_Delete:
                    tmp_menu_item.Header = "删除";
                    break;
                case eMultiOperateType.Group_Move:
                    tmp_menu_item.Header = "移动至";
                    // The parent "move to" item only opens the list of groups; each child carries
                    // the real Group_Move type and the target group id in Key.
                    tmp_menu_item.OptType = eMultiOperateType.Nomal;
                    // Removing the handler after it was added in the constructor sequence leaves
                    // the parent inert; only the children built below respond to clicks.
                    tmp_menu_item.Click -= MenuItemEx_Click;

                    // Collects the distinct group ids of the checked servers. With nothing checked
                    // the list is empty, so the single-group skip below never applies and no
                    // default-group entry is added.
                    List<String> tmp_group_id_list = ItemSource.Where(A => A.IsChecked).Select(A => A.GroupID).Distinct().ToList();
                    // Ids equal to "-2" are dropped before counting, so servers in that group do
                    // not count as a distinct source group.
                    tmp_group_id_list.RemoveAll(A => A == "-2");
                    MenuItemEx tmp_sub_menu_item = null;

                    // Offers every group known to tmp_cloud_main_vm as a target, minus the
                    // exclusions below, in that collection's order.
                    foreach (var tmp_item in tmp_cloud_main_vm.ItemSource)
                    {
                        // A group with id "-2" is never offered as a move target.
                        if (tmp_item.id == "-2")
                        {
                            continue;
                        }

                        // The group currently selected in tmp_cloud_main_vm is excluded as a
                        // target.
                        if (tmp_cloud_main_vm.SelectGroup.id == tmp_item.id)//当前分组就是选中的目标分组
                        {
                            continue;
                        }

                        // When all checked servers share one group, that group is left out. For
                        // example, checked servers all in group "5" give the list ["5"], so "5" is
                        // skipped; servers in "5" and "7" give a count of 2, so neither is
                        // skipped.
                        if (tmp_group_id_list.Count == 1 && tmp_group_id_list[0] == tmp_item.id)//选中的服务器正处于某一个分组中
                        {
                            continue;
                        }

                        // Each child keeps the click handler and carries Group_Move plus the
                        // target group id in Key, which is what the click handler receives.
                        tmp_sub_menu_item = new MenuItemEx();
                        tmp_sub_menu_item.Key = tmp_item.id;
                        tmp_sub_menu_item.Header = tmp_item.name;
                        tmp_sub_menu_item.OptType = eMultiOperateType.Group_Move;
                        tmp_sub_menu_item.Click += new RoutedEventHandler(MenuItemEx_Click);
                        tmp_menu_item.Items.Add(tmp_sub_menu_item);

                    }

                    // Adds a default-group target (Key "-1") unless the only source group is
                    // already "-1". For example, ["5"] or ["-1","5"] add it, ["-1"] does not, and
                    // an empty list does not.
                    if (tmp_group_id_list.Count > 1 || (tmp_group_id_list.Count == 1 && tmp_group_id_list[0] != "-1"))
                    {
                        tmp_sub_menu_item = new MenuItemEx();
                        tmp_sub_menu_item.Key = "-1";
                        tmp_sub_menu_item.Header = "默认分组";
                        tmp_sub_menu_item.OptType = eMultiOperateType.Group_Move;
                        tmp_sub_menu_item.Click += new RoutedEventHandler(MenuItemEx_Click);
                        // Inserting at index 0 places the default group above the groups added in
                        // the loop.
                        tmp_menu_item.Items.Insert(0, tmp_sub_menu_item);
                    }

                    break;
                case eMultiOperateType.Server_Add:
                    tmp_menu_item.Header = "添加服务器";
                    break;
                case eMultiOperateType.Server_Rename:
                    tmp_menu_item.Header = "重命名";
                    break;
                case eMultiOperateType.Server_Delete:
                    tmp_menu_item.Header = "删除服务器";
                    break;
                case eMultiOperateType.Server_Update:
                    tmp_menu_item.Header = "检查更新";
                    break;
                case eMultiOperateType.Server_Reset:
                    tmp_menu_item.Header = "重启服务器";
                    break;
                case eMultiOperateType.Server_Manage:
                    tmp_menu_item.Header = "详细设置";
                    break;
                case eMultiOperateType.Server_Remote:
                    tmp_menu_item.Header = "远程桌面";
                    break;
                case eMultiOperateType.Server_NotifyManage:
                    tmp_menu_item.Header = "消息推送设置";
                    break;
                case eMultiOperateType.Server_Scan:
                    tmp_menu_item.Header = "开始巡检";
                    break;
                case eMultiOperateType.Server_CommonSet:
                    tmp_menu_item.Header = "常用设置";
                    // The common-settings parent only groups the children below, so its OptType
                    // becomes Nomal and it loses the handler.
                    tmp_menu_item.OptType = eMultiOperateType.Nomal;
                    tmp_menu_item.Click -= MenuItemEx_Click;

                    // Each child is built by a recursive call, so every child applies its own
                    // checks against the current selection, and some may start an async state
                    // query.
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.IPList_BlackWhite_Meuns));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_NotifyManage));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Protect_OS));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Protect_OS_Except));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Pam_Config));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Modify_Port));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Port_Scan));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Self_Protect));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_High_Protect_Off));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Web_Monitor));

                    // The fortress entry is offered only for the G01 client type, and only when no
                    // checked server is offline and System_Fortress is not listed in HiddenModule.
                    // With nothing checked the offline count is 0, so it is still added.
                    if (ClientConfig.ClientType == eClientType.G01)
                    {
                        if (ItemSource.Where(A => A.IsChecked && A.onlineStatus != (Int32)eOnLineStatus.Online).Count() == 0 && !HiddenModule.Contains(eFuncType.System_Fortress.ToString()))
                        {
                            tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Fortress));
                        }
                    }
                    // Rule import is always appended last, after the optional fortress entry.
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_RuleImport));

                    break;
                case eMultiOperateType.Server_Protect_OS://操作系统加固
                    tmp_menu_item.Header = "操作系统加固";
                    // This parent holds the On/Off children, so it is made inert like the other
                    // submenu parents.
                    tmp_menu_item.OptType = eMultiOperateType.Nomal;
                    tmp_menu_item.Click -= MenuItemEx_Click;

                    // For G01 outside _bach_manage, a selection of more than one server disables
                    // the whole submenu. Its children are still built below.
                    if (ClientConfig.ClientType == eClientType.G01 && !_bach_manage)
                    {
                        if ((ItemSource.Where(A => A.IsChecked)).Count() > 1)
                        {
                            tmp_menu_item.IsEnabled = false;
                        }
                    }

                    // Takes the query path only when exactly one server is checked and that server
                    // is online. Any other selection gets plain On/Off children with both left
                    // enabled.
                    if ((ItemSource.Where(A => A.IsChecked)).Count() == 1 && ItemSource.Any(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online))
                    {
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.GetData));
                        // Given the condition above, this picks the single checked server, whose
                        // hids identifies it to the proxy.
                        MachineInfo tmp_select_machine = ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online).FirstOrDefault();
                        // A new proxy is created for this one query. The handler is attached
                        // before the call is made so the reply is received.
                        AsveSecModelControl tmp_proxy = new AsveSecModelControl();
                        // The reply carries the current enabled flag and a status code. It is
                        // handled through this event rather than a return value.
                        tmp_proxy.query_zone_enable += (Boolean is_enabled, ECR ec, Object user_param) =>
                        {
                            // The reply is pushed onto the control's Dispatcher, since the menu
                            // items are WPF elements and are changed there.
                            this.Dispatcher.BeginInvoke(new Action(
                                () =>
                                {
                                    // Index 0 holds the GetData placeholder added above. It has
                                    // to be removed before the two real items are added, so that
                                    // they end up at indexes 0 and 1 for the checks below.
                                    tmp_menu_item.Items.RemoveAt(0);
                                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Protect_OS_On));
                                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Protect_OS_Off));
                                    // When the status code reports failure, both On and Off stay
                                    // enabled. On success, an enabled state disables On (index 0)
                                    // and a disabled state disables Off (index 1), so only the
                                    // option that changes the state can be clicked.
                                    if ((Boolean)ec)
                                    {
                                        if (is_enabled)
                                        {
                                            (tmp_menu_item.Items[0] as MenuItemEx).IsEnabled = false;
                                        }
                                        else
                                        {
                                            (tmp_menu_item.Items[1] as MenuItemEx).IsEnabled = false;
                                        }
                                    }
                                }
                                ));
                        };
                        // Sends the query for the selected server with 2u as the second argument.
                        // The self-protection menu below uses the same call with 1u.
                        tmp_proxy.call_query_zone_enable_async(tmp_select_machine.hids, 2u, null);
                    }
                    else
                    {
                        // Without a single online server there is no state to show, so both
                        // options stay enabled and the click handler decides what to do.
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Protect_OS_On));
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Protect_OS_Off));
                    }

                    break;
                case eMultiOperateType.Server_Protect_OS_On:
                    tmp_menu_item.Header = "开启";
                    tmp_menu_item.OptType = eMultiOperateType.Server_Protect_OS_On;
                    break;
                case eMultiOperateType.Server_Protect_OS_Off:
                    tmp_menu_item.Header = "关闭";
                    tmp_menu_item.OptType = eMultiOperateType.Server_Protect_OS_Off;
                    break;
                case eMultiOperateType.Server_Fortress:
                    tmp_menu_item.Header = "堡垒锁";
                    // The fortress parent only holds the lock/unlock children.
                    tmp_menu_item.OptType = eMultiOperateType.Nomal;
                    tmp_menu_item.Click -= MenuItemEx_Click;

                    // For G01 outside _bach_manage with more than one server checked, the item is
                    // disabled and the break leaves the switch at once, so this item gets no
                    // children.
                    if (ClientConfig.ClientType == eClientType.G01 && !_bach_manage)
                    {
                        if ((ItemSource.Where(A => A.IsChecked)).Count() > 1)
                        {
                            tmp_menu_item.IsEnabled = false;
                            // This break exits the switch, not just the if, and skips the child
                            // building below.
                            break;
                        }
                    }

                    // Any offline server in the selection disables the fortress item, and it gets
                    // no children.
                    if ((ItemSource.Where(A => A.IsChecked && A.onlineStatus != (Int32)eOnLineStatus.Online)).Count() > 0)
                    {
                        tmp_menu_item.IsEnabled = false;
                    }
                    else if ((ItemSource.Where(A => A.IsChecked)).Count() == 1)
                    {
                        // Reached only with exactly one checked server, which must be online
                        // because the previous branch ruled out offline ones.
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.GetData));
                        MachineInfo tmp_select_machine = ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online).FirstOrDefault();
                        // Pre-set to a new empty instance so that the end handler still has an
                        // object to inspect when no rules arrive.
                        WebAntiFileUpInfo tmp_item = new WebAntiFileUpInfo();
                        AsveSecModelControl tmp_proxy = new AsveSecModelControl();
                        //获取防篡改数据
                        tmp_proxy.query_all_anti_fileup_info += (WebAntiFileUpInfo[] fileup_rules, ECR ec, Object user_parame) =>
                        {
                            // Empty or null batches are ignored. Otherwise only element 0 is kept,
                            // and a later batch would overwrite it.
                            if (fileup_rules == null || fileup_rules.Length == 0) return;
                            tmp_item = fileup_rules[0];
                        };
                        // The menu is rebuilt only when the end event fires, so the decision uses
                        // whatever rule the info event last stored.
                        tmp_proxy.query_all_anti_fileup_info_end += (ECR ec, Object user_param) =>
                        {
                            this.Dispatcher.BeginInvoke(new Action(
                                () =>
                                {
                                    // Removes the GetData placeholder at index 0 so that lock and
                                    // unlock land at indexes 0 and 1.
                                    tmp_menu_item.Items.RemoveAt(0);
                                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Fortress_On));
                                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Fortress_Off));
                                    if ((Boolean)ec)
                                    {
                                        // With no rule path there is no state to read, so the
                                        // whole fortress submenu is disabled even though its
                                        // children were just added.
                                        if (tmp_item.path == null)
                                        {
                                            tmp_menu_item.IsEnabled = false;
                                            return;
                                        }
                                        // Trailing '*' and '\' characters are stripped before the
                                        // path is parsed as JSON. For example, {"power":true}\*
                                        // becomes {"power":true}.
                                        JsonModel obj_model = JsonHelper.FromJsonString<JsonModel>(tmp_item.path.TrimEnd('*', '\\'));

                                        // If the JSON cannot be turned into a model, the whole
                                        // submenu is disabled.
                                        if (obj_model == null)
                                        {
                                            tmp_menu_item.IsEnabled = false;
                                            return;
                                        }

                                        // With power true, lock (index 0) is disabled so only
                                        // unlock can be chosen; otherwise unlock (index 1) is
                                        // disabled.
                                        if (obj_model.power == true)
                                        {
                                            (tmp_menu_item.Items[0] as MenuItemEx).IsEnabled = false;
                                        }
                                        else
                                        {
                                            (tmp_menu_item.Items[1] as MenuItemEx).IsEnabled = false;
                                        }
                                    }
                                    else
                                    {
                                        // A failed query disables the whole submenu and writes the
                                        // status description to the console log.
                                        tmp_menu_item.IsEnabled = false;
                                        ClientLog.ConsoleLog(ec.Desc());
                                    }
                                }
                                ));
                        };
                        // Starts the rule query for the selected server; the two handlers above
                        // receive the result.
                        tmp_proxy.call_query_all_anti_fileup_info_async(tmp_select_machine.hids, null);
                    }
                    else
                    {
                        // Zero checked servers, or several that are all online, get both options
                        // enabled with no query.
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Fortress_On));
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Fortress_Off));
                    }
                    break;
                case eMultiOperateType.Server_Fortress_On:
                    tmp_menu_item.Header = "锁定";
                    tmp_menu_item.OptType = eMultiOperateType.Server_Fortress_On;
                    break;
                case eMultiOperateType.Server_Fortress_Off:
                    tmp_menu_item.Header = "解锁";
                    tmp_menu_item.OptType = eMultiOperateType.Server_Fortress_Off;
                    break;
                case eMultiOperateType.Server_RuleImport:
                    tmp_menu_item.Header = "规则导入";
                    tmp_menu_item.OptType = eMultiOperateType.Server_RuleImport;

                    // Rule import stays clickable with its own OptType, but for G01 outside
                    // _bach_manage it is disabled when more than one server is checked.
                    if (ClientConfig.ClientType == eClientType.G01 && !_bach_manage)
                    {
                        if ((ItemSource.Where(A => A.IsChecked)).Count() > 1)
                        {
                            tmp_menu_item.IsEnabled = false;
                        }
                    }
                    break;
                case eMultiOperateType.IPList_BlackWhite_Meuns:
                    tmp_menu_item.Header = "黑白名单设置";
                    // The black/white list parent only groups the four list actions below.
                    tmp_menu_item.OptType = eMultiOperateType.Nomal;
                    tmp_menu_item.Click -= MenuItemEx_Click;

                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.IPList_Manage_BlackList));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.IPList_Manage_WhiteList));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.IPList_Import_BlackList));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.IPList_Import_WhiteList));
                    break;
                case eMultiOperateType.IPList_Manage_WhiteList:
                    tmp_menu_item.Header = "编辑白名单";
                    break;
                case eMultiOperateType.IPList_Manage_BlackList:
                    tmp_menu_item.Header = "编辑黑名单";
                    break;
                case eMultiOperateType.IPList_Import_WhiteList:
                    tmp_menu_item.Header = "导入白名单";
                    break;
                case eMultiOperateType.IPList_Import_BlackList:
                    tmp_menu_item.Header = "导入黑名单";
                    break;
                case eMultiOperateType.Server_Protect_OS_Except:
                    tmp_menu_item.Header = "添加例外进程";
                    break;
                case eMultiOperateType.Server_Pam_Config:
                    tmp_menu_item.Header = "允许修改PAM配置";
                    break;
                case eMultiOperateType.Server_Modify_Port:
                    tmp_menu_item.Header = "修改服务器监听端口";
                    break;
                case eMultiOperateType.Server_Port_Scan:
                    tmp_menu_item.Header = "防端口扫描";
                    // The port-scan parent groups On, Off and Set, and none of these three queries
                    // the server's state.
                    tmp_menu_item.OptType = eMultiOperateType.Nomal;
                    tmp_menu_item.Click -= MenuItemEx_Click;
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Port_Scan_On));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Port_Scan_Off));
                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Port_Scan_Set));
                    break;
                case eMultiOperateType.Server_Port_Scan_On:
                    tmp_menu_item.Header = "开启";
                    tmp_menu_item.OptType = eMultiOperateType.Server_Port_Scan_On;
                    break;
                case eMultiOperateType.Server_Port_Scan_Off:
                    tmp_menu_item.Header = "关闭";
                    tmp_menu_item.OptType = eMultiOperateType.Server_Port_Scan_Off;
                    break;
                case eMultiOperateType.Server_Port_Scan_Set:
                    tmp_menu_item.Header = "设置";
                    break;
                case eMultiOperateType.Server_Self_Protect:
                    tmp_menu_item.Header = "自身防护";
                    // Only the click handler is removed here. OptType is left as Server_Self_Protect and
                    // is not set to Nomal.
                    tmp_menu_item.Click -= MenuItemEx_Click;

                    // Counts only checked servers that are online, unlike the OS hardening case.
                    // For example, two checked servers with one online give a count of 1, so the
                    // online one is queried.
                    if ((ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online)).Count() == 1)
                    {
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.GetData));
                        // Picks the one checked online server counted above.
                        MachineInfo tmp_select_machine = ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online).FirstOrDefault();
                        AsveSecModelControl tmp_proxy = new AsveSecModelControl();
                        tmp_proxy.query_zone_enable += (Boolean is_enabled, ECR ec, Object user_param) =>
                        {
                            this.Dispatcher.BeginInvoke(new Action(
                                () =>
                                {
                                    // Drops the placeholder first so the On/Off pair sits at
                                    // indexes 0 and 1 for the enabling logic below.
                                    tmp_menu_item.Items.RemoveAt(0);
                                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Self_Protect_On));
                                    tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Self_Protect_Off));
                                    if ((Boolean)ec)
                                    {
                                        if (is_enabled)
                                        {
                                            (tmp_menu_item.Items[0] as MenuItemEx).IsEnabled = false;
                                        }
                                        else
                                        {
                                            (tmp_menu_item.Items[1] as MenuItemEx).IsEnabled = false;
                                        }
                                    }
                                }
                                ));
                        };
                        // Same query as the OS hardening case but with 1u as the second argument;
                        // the reply is handled the same way.
                        tmp_proxy.call_query_zone_enable_async(tmp_select_machine.hids, 1u, null);
                    }
                    else
                    {
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Self_Protect_On));
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Self_Protect_Off));
                    }
                    break;
                case eMultiOperateType.Server_Self_Protect_On:
                    tmp_menu_item.Header = "开启";
                    break;
                case eMultiOperateType.Server_Self_Protect_Off:
                    tmp_menu_item.Header = "关闭";
                    break;
                case eMultiOperateType.Server_High_Protect_Off:
                    tmp_menu_item.Header = "关闭高级防护";
                    break;
                case eMultiOperateType.Server_Web_Monitor://监控模式
                    tmp_menu_item.Header = "监控模式";
                    // The handler is removed but the OptType passed in is kept, like the
                    // self-protection case.
                    tmp_menu_item.Click -= MenuItemEx_Click;
                    // Uses the same one-online-server rule as self-protection.
                    if ((ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online)).Count() == 1)
                    {
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.GetData));
                        MachineInfo tmp_select_machine = ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online).FirstOrDefault();

                        // This query is keyed by the server's newMachineId rather than hids, and
                        // reads the server's XML configuration through a view model.
                        XmlDocumentViewModel tmp_xml_document = XmlDocumentViewModel.CreateInstance(tmp_select_machine.newMachineId);
                        // Requests the configuration document at the path that XmlDocumentHelper
                        // gives for this function type. The callback receives the parsed document
                        // or null.
                        tmp_xml_document.AsyncGetXmlDocument(XmlDocumentHelper.getXmlPath(eFuncType.牧马人), false, (tmp_result) =>
                        {
                            // On a null result the callback returns without changing the menu, so
                            // the disabled placeholder stays as the only child.
                            if (tmp_result == null)
                            {
                                return;
                            }
                            // The menu is rebuilt only when the monitor node exists. Otherwise the
                            // placeholder is likewise left in place.
                            if (tmp_result.SelectSingleNode("/yunsuo_config/config/monitor") != null)
                            {

                                // Reads the monitor node's "bool" attribute as an unsigned number,
                                // passing 0 as the last argument.
                                UInt32 tmp_result2 = XmlDocumentHelper.getAttributeValue(tmp_result, "/yunsuo_config/config/monitor", "bool",0);

                                // Only the value 1 counts as on. For example, 0 or 2 both give
                                // false, which disables Off and leaves On clickable.
                                Boolean monitor = (tmp_result2 == 1) ? true : false;//0关闭 1开启
                                // Built inside the node check, so the menu is touched only when a
                                // monitor value was actually read.
                                this.Dispatcher.BeginInvoke(new Action(
                                    () =>
                                    {
                                        tmp_menu_item.Items.RemoveAt(0);
                                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Web_Monitor_On));
                                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Web_Monitor_Off));
                                        if (monitor)
                                        {
                                            (tmp_menu_item.Items[0] as MenuItemEx).IsEnabled = false;
                                        }
                                        else
                                        {
                                            (tmp_menu_item.Items[1] as MenuItemEx).IsEnabled = false;
                                        }
                                    }
                                    ));

                            }
                        });
                    }
                    else
                    {
                        // Without exactly one online server, both monitor options are offered
                        // enabled.
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Web_Monitor_On));
                        tmp_menu_item.Items.Add(getRightMenus(eMultiOperateType.Server_Web_Monitor_Off));
                    }
                    break;
                case eMultiOperateType.Server_Web_Monitor_On:
                    tmp_menu_item.Header = "开启";
                    break;
                case eMultiOperateType.Server_Web_Monitor_Off:
                    tmp_menu_item.Header = "关闭";
                    break;
                case eMultiOperateType.GetData:
                    // GetData is a disabled, non-clickable placeholder shown while a state query
                    // is running. Async callbacks remove it by assuming it sits at index 0.
                    tmp_menu_item.IsEnabled = false;
                    tmp_menu_item.Header = "正在获取数据……";
                    break;
                // Any other type returns an item with no Header that keeps the click handler and
                // its given OptType.
                default:
                    break;
            }
            // The caller receives the fully built item. Any async query started above keeps
            // changing this same instance after it has been returned.
            return tmp_menu_item;
        }
    }
}
