using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;

namespace PC.Common
{
    /// <summary>
    /// 云端登录: the cloud account's server groups and servers, kept through the cloud API
    /// (CloudAPIHelper). Group "-2" lists every server; "-1" is the default group.
    /// </summary>
    public class MainCloudViewModel : DialogViewModel
    {
        /// <summary>
        /// Id of the group made here that lists every server; cloud groups with this id are dropped
        /// in setGroups, so it never appears twice.
        /// </summary>
        public const string AllGroupId = "-2";

        /// <summary>
        /// 分组列表, group "-2" first.
        /// </summary>
        public ObservableCollection<ServerGroup> ItemSource { get; private set; }

        private ServerGroup selectGroup;
        public ServerGroup SelectGroup
        {
            get { return selectGroup; }
            set
            {
                if (selectGroup != value)
                {
                    selectGroup = value;
                    RaisePropertyChanged("SelectGroup");
                }
            }
        }

        /// <summary>
        /// 操作日志, newest first.
        /// </summary>
        public ObservableCollection<OperateLogVO> OperateLogItems { get; private set; }

        private MainCloudViewModel()
            : base()
        {
            ItemSource = new ObservableCollection<ServerGroup>();
            OperateLogItems = new ObservableCollection<OperateLogVO>();
            // Starts with only an empty "-2" group, so getAllServers and SelectGroup work before
            // the first reply.
            setGroups(new List<ServerGroup>());
            YSCloudLogin tmp_login = YSCloudLogin.CreateInstance();
            // Cloud events carry the server session as a string; setServerState ignores sessions
            // it does not know.
            tmp_login.OnServerOnLine += (sender, session) => setServerState(session as string, true);
            tmp_login.OnServerOffLine += (sender, session) => setServerState(session as string, false);
            ReferGroup();
        }

        public static MainCloudViewModel CreateInstance()
        {
            // Reuses the view model found under this key; otherwise it builds one, which also
            // starts a group load.
            MainCloudViewModel vm = GetViewModel("SYVIZA-DORMEDOR-2015", typeof(MainCloudViewModel)) as MainCloudViewModel;
            if (vm == null)
            {
                vm = new MainCloudViewModel();
            }
            return vm;
        }

        #region 服务器
        public List<MachineInfo> getAllServers()
        {
            ServerGroup tmp_all = ItemSource.FirstOrDefault(A => A.id == AllGroupId);
            // Returns a copy, so callers can change the list without touching the bound
            // collection.
            return tmp_all == null ? new List<MachineInfo>() : tmp_all.promotionMachineList.ToList();
        }

        public MachineInfo getServerByKey(string newMachineId)
        {
            return getAllServers().FirstOrDefault(A => A.newMachineId == newMachineId);
        }

        /// <summary>
        /// The cloud reports a server (by its session) going on or off line.
        /// </summary>
        private void setServerState(string session, bool isOnLine)
        {
            // The "-2" group holds the same MachineInfo objects as the other groups, so one update
            // shows in each of them.
            MachineInfo tmp_server = getAllServers().FirstOrDefault(A => A.session == session);
            if (tmp_server == null)
            {
                return;
            }
            tmp_server.onlineStatus = isOnLine ? (int)eOnLineStatus.Online : (int)eOnLineStatus.Offline;
            IMessengerEx.Send(new NotificationMessage(this, tmp_server, tmp_server.newMachineId), isOnLine ? eNotifyType.CloudServerOnLine : eNotifyType.CloudServerOffLine);
        }

        /// <summary>
        /// Groups as the cloud lists them: each with its servers in promotionMachineList. Group "-2"
        /// is made here from all of them.
        /// </summary>
        private void setGroups(List<ServerGroup> param_groups)
        {
            // Taken before ItemSource is rebuilt, so a reload keeps the user's group while it
            // still exists and falls back to "-2" when it does not.
            string tmp_select_id = SelectGroup == null ? AllGroupId : SelectGroup.id;
            // Null groups and any cloud group using the reserved id "-2" are dropped.
            param_groups.RemoveAll(A => A == null || A.id == AllGroupId);
            param_groups.ForEach(A =>
            {
                // A group without servers gets an empty list, so the counts below never meet null.
                A.promotionMachineList = A.promotionMachineList ?? new ObservableCollection<MachineInfo>();
                foreach (var tmp_server in A.promotionMachineList)
                {
                    // Each server is stamped with its own group's id; the "-2" group reuses these
                    // objects and keeps those ids.
                    tmp_server.GroupID = A.id;
                }
            });
            // Servers are collected in group order, e.g. a group of 2 and a group of 3 give "-2" 5
            // servers.
            ServerGroup tmp_all = new ServerGroup
            {
                id = AllGroupId,
                name = "全部服务器",
                promotionMachineList = new ObservableCollection<MachineInfo>(param_groups.SelectMany(A => A.promotionMachineList)),
            };
            param_groups.Insert(0, tmp_all);

            ItemSource.Clear();
            param_groups.ForEach(A =>
            {
                A.subCount = A.promotionMachineList.Count;
                // Counts are set at load time; setServerState changes onlineStatus but not
                // openCount.
                A.openCount = A.promotionMachineList.Count(B => B.onlineStatus == (Int32)eOnLineStatus.Online);
                ItemSource.Add(A);
            });
            SelectGroup = ItemSource.FirstOrDefault(A => A.id == tmp_select_id) ?? tmp_all;
            // Starts the alert polling of each server (once per server); its alerts come back as RecMessageNotify.
            tmp_all.promotionMachineList.ToList().ForEach(A => ServerNotifyViewModel.CreateInstance(A.newMachineId));
        }
        #endregion

        #region 分组
        /// <summary>
        /// Loads the groups and servers again from the cloud.
        /// </summary>
        public void ReferGroup(Action<HttpsResult> callBack = null)
        {
            ShowMask = true;
            // The reply callback clears the mask on success and on failure alike.
            CloudAPIHelper.ExecAPI(eCloudAPIType.machinegroupandmachine_list, (List<HttpsPostParam>)null, true, true, false, false, tmp_result =>
            {
                ShowMask = false;
                if (tmp_result.errorcode == "0")
                {
                    // data goes through JSON again to get typed groups; a null result counts as no
                    // groups, which still leaves "-2".
                    setGroups(JsonHelper.FromJsonString<List<ServerGroup>>(JsonHelper.ToJsonString(tmp_result.data)) ?? new List<ServerGroup>());
                    // Sent only on success, after ItemSource has been rebuilt.
                    IMessengerEx.Send(new NotificationMessage(this, "SYVIZA-DORMEDOR-2015"), eNotifyType.CloudGroupChangeNotify);
                }
                else
                {
                    AddOperateLog(new OperateLogVO { Log = "获取服务器分组失败：" + tmp_result.errormeg, Success = false });
                }
                // The caller is called back on failure too, after the failure is logged.
                if (callBack != null)
                {
                    callBack(tmp_result);
                }
            });
        }

        public void AddGroup(ServerGroup param_group, Action<HttpsResult> callBack)
        {
            ExecAndRefer(eCloudAPIType.machinegroup_insert, string.Format("添加分组[{0}]", param_group.name), callBack,
                new HttpsPostParam { Key = "name", Value = param_group.name });
        }

        public void RenameGroup(ServerGroup param_group, Action<HttpsResult> callBack)
        {
            ExecAndRefer(eCloudAPIType.machinegroup_update, string.Format("分组重命名为[{0}]", param_group.name), callBack,
                new HttpsPostParam { Key = "id", Value = param_group.id },
                new HttpsPostParam { Key = "name", Value = param_group.name });
        }

        public void RemoveGroup(string groupId, Action<HttpsResult> callBack)
        {
            ServerGroup tmp_group = ItemSource.FirstOrDefault(A => A.id == groupId);
            // The log names the group when it is loaded, and the raw id otherwise.
            ExecAndRefer(eCloudAPIType.machinegroup_delete, string.Format("删除分组[{0}]", tmp_group == null ? groupId : tmp_group.name), callBack,
                new HttpsPostParam { Key = "id", Value = groupId });
        }
        #endregion

        #region 服务器操作
        public void RenameServer(string newMachineId, string name, Action<HttpsResult> callBack)
        {
            // Wraps the caller's callback so the rename is announced only on success; it runs
            // after the group reload.
            ExecAndRefer(eCloudAPIType.machine_updatename, string.Format("服务器重命名为[{0}]", name), tmp_result =>
            {
                if (tmp_result.errorcode == "0")
                {
                    IMessengerEx.Send(new NotificationMessage(this, newMachineId), eNotifyType.CloudServerinfoChangeNotify);
                }
                if (callBack != null)
                {
                    callBack(tmp_result);
                }
            },
            new HttpsPostParam { Key = "newMachineId", Value = newMachineId },
            new HttpsPostParam { Key = "name", Value = name });
        }

        public void RemoveServer(List<string> newMachineIds, Action<HttpsResult> callBack)
        {
            ExecAndRefer(eCloudAPIType.machine_delete, string.Format("删除{0}台服务器", newMachineIds.Count), callBack,
                new HttpsPostParam { Key = "newMachineIds", Value = newMachineIds.ToJsonString() });
        }

        public void MoveServer(List<string> newMachineIds, string groupId, Action<HttpsResult> callBack)
        {
            ServerGroup tmp_group = ItemSource.FirstOrDefault(A => A.id == groupId);
            ExecAndRefer(eCloudAPIType.machine_move, string.Format("移动{0}台服务器至分组[{1}]", newMachineIds.Count, tmp_group == null ? groupId : tmp_group.name), callBack,
                new HttpsPostParam { Key = "newMachineIds", Value = newMachineIds.ToJsonString() },
                new HttpsPostParam { Key = "groupId", Value = groupId });
        }

        /// <summary>
        /// 升级服务器: sends the agent update to each server and logs each result.
        /// </summary>
        public void AsyncThreadNewVersion(List<string> newMachineIds)
        {
            // Each server updates on its own and logs one line per result as the results arrive.
            newMachineIds.ForEach(A =>
            {
                MachineInfo tmp_server = getServerByKey(A);
                // An id with no known server is logged by the id itself.
                string tmp_name = tmp_server == null ? A : tmp_server.name;
                ServerVersionViewModel.CreateInstance(A).AsyncUpdtServer(tmp_result =>
                {
                    AddOperateLog(new OperateLogVO
                    {
                        Log = string.Format("服务器[名称：{0} ]  升级", tmp_name) + (tmp_result.Result ? "成功" : "失败：" + tmp_result.Message),
                        Success = tmp_result.Result,
                    });
                });
            });
        }

        /// <summary>
        /// Runs a cloud call that changes groups or servers, logs it, and on success loads the groups
        /// again before the caller is called back.
        /// </summary>
        private void ExecAndRefer(eCloudAPIType param_type, string param_log, Action<HttpsResult> callBack, params HttpsPostParam[] param_paras)
        {
            CloudAPIHelper.ExecAPI(param_type, param_paras.ToList(), true, true, false, false, tmp_result =>
            {
                AddOperateLog(new OperateLogVO
                {
                    Log = param_log + (tmp_result.errorcode == "0" ? "成功" : "失败：" + tmp_result.errormeg),
                    Success = tmp_result.errorcode == "0",
                });
                // On failure the caller gets the result at once, with no reload.
                if (tmp_result.errorcode != "0")
                {
                    if (callBack != null)
                    {
                        callBack(tmp_result);
                    }
                    return;
                }
                // On success the caller hears back only after the reload and gets the change's
                // result, not the reload's; ReferGroup logs a failed reload itself.
                ReferGroup(tmp_refer_result =>
                {
                    if (callBack != null)
                    {
                        callBack(tmp_result);
                    }
                });
            });
        }
        #endregion

        #region 操作日志
        public void AddOperateLog(OperateLogVO param_log)
        {
            if (param_log == null)
            {
                return;
            }
            // Goes through the dispatcher so callers on any thread can log; inserting at 0 keeps
            // the newest entry first.
            Dispatcher.BeginInvoke(new Action(() => OperateLogItems.Insert(0, param_log)));
        }
        #endregion
    }
}
