/*
 * Lists the IIS application pools of one machine with their CPU and memory usage and alarm
 * settings, and lets the user edit those settings. Rows are built and sorted in the working list
 * cacheSource, then copied into the bound Source collection by ResetBindSource. The first load
 * waits for two async requests (alarm configs into poolConList, and pool status) and then starts a
 * 2000 ms polling timer. That timer rebuilds cacheSource on each tick. While IsSuppend is true, as
 * during loading, bulk toggles, dialogs, saves and sorting, ticks do no work. Saves update
 * cacheSource and poolConList only after the server reports success, so later polls keep the new
 * values.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JRpc.WebServerMonitor;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;

namespace DormeDor.Monitor.Web
{
    public class MonitorAppPoolViewModel : DialogViewModel
    {
        #region 调试代码
        protected const int tmp_timer_interval = 2000;
        /// <summary>
        /// Batch size for ChkAll: 120 configs are sent as batches of 50, 50 and 20.
        /// </summary>
        protected const int max_save_config_count = 50;
        #endregion
        #region event 数据改变，通知绑定列表
        /// <summary>
        /// Raised by ResetBindSource with Source as the argument, but only when the rows actually
        /// changed; if the JSON snapshots match, it is not raised.
        /// </summary>
        public event EventHandlerEx OnSourceChange;
        #endregion

        /// <summary>
        /// When true, a timer tick returns without work, and exec_TimerThread_State_Async will not
        /// create the timer.
        /// </summary>
        protected bool IsSuppend { get; set; } = false;
        /// <summary>
        /// Must be true for polling to start and for a tick to act; nothing in this class sets it,
        /// so a caller must.
        /// </summary>
        public bool IsActive { get; set; } = false;
        /// <summary>
        /// Only SortRows(colID, isDesc) changes this, because the setter is private.
        /// </summary>
        protected eShortColumn SortColumnID
        {
            get { return sortColumnID; }
            private set { if (sortColumnID != value) { sortColumnID = value; } }
        }
        protected bool SortDesc
        {
            get { return sortDesc; }
            private set { if (sortDesc != value) { sortDesc = value; } }
        }

        public ObservableCollection<IISPoolMonitor> Source
        {
            get { return source; }
            set { source = value; RaisePropertyChanged("Source"); }
        }
        /// <summary>
        /// Three states kept by SetIsAllChecked: true when every row has Power on, false when none
        /// does, null when mixed. ChkAll reads the value the binding has just written.
        /// </summary>
        public bool? IsAllChecked
        {
            get { return isAllCheced; }
            set { if (isAllCheced != value) { isAllCheced = value; RaisePropertyChanged("IsAllChecked"); } }
        }

        /// <summary>
        /// Working rows; they are distinct objects from the Source rows, since ResetBindSource
        /// appends JSON copies and SortRows replaces the list with a JSON copy.
        /// </summary>
        protected List<IISPoolMonitor> cacheSource = new List<IISPoolMonitor>();
        private eShortColumn sortColumnID = eShortColumn.Name;
        private bool sortDesc = false;
        private ObservableCollection<IISPoolMonitor> source;
        private bool? isAllCheced = false;

        public RelayCommand ChkAllCommand { get; private set; }
        public RelayCommand<object> MouseDoubleClickCommand { get; private set; }

        public MonitorAppPoolViewModel(string machineId) : base(machineId)
        {
            Source = new ObservableCollection<IISPoolMonitor>();

            ChkAllCommand = new RelayCommand(ChkAll);
            MouseDoubleClickCommand = new RelayCommand<object>(MouseDoubleClick);
        }

        /// <summary>
        /// On a repeat load only the paused polling is resumed; the data requests run once, guarded
        /// by isLoaded.
        /// </summary>
        protected override void execute_ViewModel_Loaded(object param)
        {
            if (isLoaded)
            {
                IsSuppend = false;
                exec_TimerThread_State_Async();
                return;
            }
            isLoaded = true;
            ShowMaskEx();
            IsSuppend = true;
            WebServerMonitor rpc = new WebServerMonitor();
            // Counts the two outstanding requests. Each _end handler decrements it, and whichever
            // ends second calls LoadedCompleted. For example, status ends first (1 left), config
            // ends next (0), and the rows are built then, with both lists filled.
            int rpc_count = 2;
            // Reset before the requests, because SetMonitorConfig matches pools against this list
            // by name.
            poolConList = new List<MonitorIIsAppPoolConf>();
            List<MonitorIIsAppPool> poolList = new List<MonitorIIsAppPool>();
            rpc.get_iis_app_pool_alarm_config += (MonitorIIsAppPoolConf[] conf, ECR ec, object user_param) =>
            {
                // An empty or null batch is skipped; the matching _end handler still decrements
                // the counter.
                if (conf == null || conf.Length == 0) { return; }
                poolConList.AddRange(conf.ToList());
            };
            rpc.get_iis_app_pool_alarm_config_end += (ECR ec, object user_param) =>
            {
                rpc_count--;
                if (rpc_count <= 0)
                {
                    LoadedCompleted(poolList);
                }
            };
            rpc.call_get_iis_app_pool_alarm_config_async(hids);
            rpc.get_iis_app_pool_status += (MonitorIIsAppPool[] app_pools, ECR ec, object user_param) =>
            {
                if (app_pools == null || app_pools.Length == 0) { return; }
                poolList.AddRange(app_pools.ToList());
            };
            rpc.get_iis_app_pool_status_end += (ECR ec, object user_param) =>
            {
                rpc_count--;
                if (rpc_count <= 0)
                {
                    LoadedCompleted(poolList);
                }

            };
            rpc.call_get_iis_app_pool_status_async(hids);
        }
        List<MonitorIIsAppPoolConf> poolConList;
        /// <summary>
        /// May run on an RPC callback thread, so all UI work goes through Dispatcher.BeginInvoke.
        /// With no pools it only removes the mask and starts polling, leaving Source empty.
        /// </summary>
        private void LoadedCompleted(List<MonitorIIsAppPool> poolList)
        {
            if (poolList == null) { poolList = new List<MonitorIIsAppPool>(); }
            if (poolList.Count == 0)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    RemoveMaskEx();
                    IsSuppend = false;
                    exec_TimerThread_State_Async();
                }));
                return;
            }
            foreach (MonitorIIsAppPool tmp_pool in poolList)
            {
                IISPoolMonitor tmp_monitor = new IISPoolMonitor()
                {
                    Name = tmp_pool.name,
                    cpu_usage = tmp_pool.cpu_usage,
                    mem_used = tmp_pool.mem_used
                };
                // Copies the stored alarm settings for this pool name, or marks the row as
                // unconfigured.
                SetMonitorConfig(tmp_monitor);

                cacheSource.Add(tmp_monitor);
            }
            // Sorting happens on cacheSource before the UI thread copies it into Source.
            SortRows();
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ResetBindSource();
                RemoveMaskEx();
                IsSuppend = false;
                exec_TimerThread_State_Async();
            }));
        }


        /// <summary>
        /// Sets every row's Power to the header checkbox value on a worker. Rows that have no
        /// config get default thresholds first, and the configs are sent in batches.
        /// </summary>
        private void ChkAll()
        {
            // Null is the mixed state, which has no single value to apply.
            if (IsAllChecked == null) { return; }
            if (cacheSource == null || cacheSource.Count == 0) { return; }
            ShowMaskEx();
            IsSuppend = true;
            Resource.RunWorkerAsync(new Action(() =>
            {
                List<MonitorIIsAppPoolConf> all_Confs = new List<MonitorIIsAppPoolConf>();
                foreach (IISPoolMonitor tmp_pool in cacheSource)
                {
                    // Fills in defaults only for rows without a config; such rows are then marked
                    // as configured.
                    SetDefaultAppPoolConfig(tmp_pool);
                    tmp_pool.IsHasConfig = true;
                    tmp_pool.Power = IsAllChecked.Value;
                    var tmp_conf = new MonitorIIsAppPoolConf()
                    {
                        name = tmp_pool.Name,
                        max_cpu_usage = tmp_pool.max_cpu_usage,
                        max_mem_used = tmp_pool.max_mem_used,
                        alarm_method = tmp_pool.alarm_method,
                        power = tmp_pool.Power,
                    };
                    all_Confs.Add(tmp_conf);
                    // Keeps poolConList in step, because each timer tick reapplies it through
                    // SetMonitorConfig and would otherwise revert Power.
                    UpdtCacheMonitorConfig(tmp_pool);
                }

                List<List<MonitorIIsAppPoolConf>> all_Conf_list = new List<List<MonitorIIsAppPoolConf>>();
                // The loop runs while the batch start is inside the list: for 120 configs i = 0,
                // 1, 2, and i = 3 stops because 150 is not below 120.
                for (int i = 0; i * max_save_config_count < all_Confs.Count; i++)
                {
                    var sub_conf_list = all_Confs.Skip(i * max_save_config_count).Take(max_save_config_count).ToList();
                    all_Conf_list.Add(sub_conf_list);
                }
                all_Confs.Clear();
                all_Confs = null;
                WebServerMonitor tmp_rpc = new WebServerMonitor();
                // Batches go out last first, each through the blocking call, so the bound list is
                // refreshed only after all are sent.
                for (int i = all_Conf_list.Count - 1; i >= 0; i--)
                {
                    var tmp_sub_conf = all_Conf_list[i];
                    tmp_rpc.call_set_iis_app_pool_alarm_configs(hids, tmp_sub_conf.ToArray(), false);
                }
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ResetBindSource();
                }));
            }), new Action(() =>
            {
                // Clears the mask and IsSuppend, so the ticks of the already running timer take
                // effect again.
                RemoveMaskEx();
                IsSuppend = false;
            }));
        }
        /// <summary>
        /// A double click always opens the dialog, even for a configured row, because isModify is
        /// true.
        /// </summary>
        private void MouseDoubleClick(object para) { SaveConfigEx(para, true); }
        protected override void execute_Save(object param) { SaveConfigEx(param); }
        /// <summary>
        /// Saves a configured row directly, unless isModify is set. Otherwise it edits a JSON copy
        /// in the settings dialog, with defaults filled for unconfigured rows, so a cancel leaves
        /// the row unchanged.
        /// </summary>
        private void SaveConfigEx(object para, bool isModify = false)
        {
            if (para == null || !(para is IISPoolMonitor)) { return; }
            IISPoolMonitor sender = para as IISPoolMonitor;
            if (sender == null) { return; }
            if (sender.IsHasConfig && !isModify)
            {
                SaveConfig2(sender);
            }
            else
            {
                var tmp_copy_vo = JsonHelper.JsonCopy<IISPoolMonitor>(sender);
                SetDefaultAppPoolConfig(tmp_copy_vo);

                IsSuppend = true;
                // ShowSettingUI is modal, so the callback runs before this method returns. Only
                // the three thresholds are copied back from the dialog; Power keeps the row's
                // current value.
                ShowSettingUI(tmp_copy_vo, (tmp_result) =>
                {
                    if (!tmp_result)
                    {
                        // On cancel no mask has been shown, so only the polling pause is lifted.
                        IsSuppend = false;
                        return;
                    }
                    sender.IsHasConfig = true;
                    sender.max_cpu_usage = tmp_copy_vo.max_cpu_usage;
                    sender.max_mem_used = tmp_copy_vo.max_mem_used;
                    sender.alarm_method = tmp_copy_vo.alarm_method;
                    SaveConfig2(sender);
                });
            }
        }
        /// <summary>
        /// Sends one pool's settings asynchronously; the end handler reconciles the row with the
        /// cache on the UI thread.
        /// </summary>
        private void SaveConfig2(IISPoolMonitor sender)
        {
            if (sender == null) { return; }
            MonitorIIsAppPoolConf conf = new MonitorIIsAppPoolConf()
            {
                name = sender.Name,
                max_cpu_usage = sender.max_cpu_usage,
                max_mem_used = sender.max_mem_used,
                alarm_method = sender.alarm_method,
                power = sender.Power
            };

            ShowMaskEx();
            IsSuppend = true;
            WebServerMonitor tmp_rpc = new WebServerMonitor();
            tmp_rpc.set_iis_app_pool_alarm_config_end += (ec, userpara) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The cached row is found by name, because sender may be a Source row, which
                    // is a different object from the matching cacheSource row.
                    IISPoolMonitor tmp_pool = cacheSource.FirstOrDefault(A => A.Name == sender.Name);
                    // On failure the edited row takes back the cached values, so the grid shows
                    // the last saved state. On success the cached row and poolConList take the new
                    // values, so the next poll keeps them.
                    if (!ec)
                    {
                        //恢复
                        sender.Power = tmp_pool.Power;
                        sender.cpu_usage = tmp_pool.cpu_usage;
                        sender.max_cpu_usage = tmp_pool.max_cpu_usage;
                        sender.mem_used = tmp_pool.mem_used;
                        sender.max_mem_used = tmp_pool.max_mem_used;
                        sender.alarm_method = tmp_pool.alarm_method;
                    }
                    else
                    {
                        tmp_pool.Power = sender.Power;
                        tmp_pool.cpu_usage = sender.cpu_usage;
                        tmp_pool.max_cpu_usage = sender.max_cpu_usage;
                        tmp_pool.mem_used = sender.mem_used;
                        tmp_pool.max_mem_used = sender.max_mem_used;
                        tmp_pool.alarm_method = sender.alarm_method;
                        UpdtCacheMonitorConfig(tmp_pool);
                    }
                    SetIsAllChecked();
                    RemoveMaskEx();
                    IsSuppend = false;
                }));
            };
            tmp_rpc.call_set_iis_app_pool_alarm_config_async(hids, conf);
        }
        /// <summary>
        /// An empty list counts as all on: both counts are 0, which equals Count. With three rows
        /// of which two are on, neither count matches, so the result is null.
        /// </summary>
        private void SetIsAllChecked()
        {
            if (cacheSource == null) { IsAllChecked = null; return; }
            if (cacheSource.Where(A => A.Power).Count() == cacheSource.Count) { IsAllChecked = true; return; }
            if (cacheSource.Where(A => !A.Power).Count() == cacheSource.Count) { IsAllChecked = false; return; }
            IsAllChecked = null;
        }
        /// <summary>
        /// Shows the settings window as a modal sub-dialog; a null or false result is reported to
        /// callBack as false.
        /// </summary>
        protected void ShowSettingUI(IISPoolMonitor tmp_AppPool, Action<Boolean> callBack)
        {
            var settingWin = new MonitorAppPoolSettingUI(tmp_AppPool);
            bool? tmp_result = settingWin.ShowSubDialog("监控设置", ViewBaseWin);
            if (callBack == null) { return; }
            if (tmp_result == null || tmp_result == false) { callBack(false); return; }
            callBack(true);
        }
        #region 设置辅助
        /// <summary>
        /// Applies only to rows without a config: CPU 80, memory 500*1024*1024 = 524288000, and
        /// alarm_method 7.
        /// </summary>
        private void SetDefaultAppPoolConfig(IISPoolMonitor tmp_pool)
        {
            if (tmp_pool.IsHasConfig) { return; }
            tmp_pool.max_cpu_usage = 80;
            tmp_pool.max_mem_used = 500 * 1024 * 1024;
            tmp_pool.alarm_method = 7;
        }
        /// <summary>
        /// Runs on every load row and every timer tick, so poolConList is what decides Power and
        /// thresholds. With no matching entry, Power and alarm_method are reset, but the old
        /// threshold values stay.
        /// </summary>
        private void SetMonitorConfig(IISPoolMonitor para)
        {
            if (para == null || string.IsNullOrEmpty(para.Name)) { return; }
            MonitorIIsAppPoolConf tmp_conf = poolConList.Where(A => A.name == para.Name).FirstOrDefault();
            if (tmp_conf == null)
            {
                para.IsHasConfig = false;
                para.Power = false;
                para.alarm_method = 0;
            }
            else
            {
                para.IsHasConfig = true;
                para.Power = tmp_conf.power;
                para.max_cpu_usage = tmp_conf.max_cpu_usage;
                para.max_mem_used = tmp_conf.max_mem_used;
                para.alarm_method = tmp_conf.alarm_method;
            }
        }
        /// <summary>
        /// Inserts or updates the poolConList entry for this name, so later SetMonitorConfig calls
        /// see the saved settings.
        /// </summary>
        private void UpdtCacheMonitorConfig(IISPoolMonitor tmp_monitor)
        {
            MonitorIIsAppPoolConf tmp_conf = poolConList.FirstOrDefault(A => A.name == tmp_monitor.Name);
            if (tmp_conf == null)
            {
                tmp_conf = new MonitorIIsAppPoolConf() { name = tmp_monitor.Name };
                poolConList.Add(tmp_conf);
            }
            tmp_conf.power = tmp_monitor.Power;
            tmp_conf.max_cpu_usage = tmp_monitor.max_cpu_usage;
            tmp_conf.max_mem_used = tmp_monitor.max_mem_used;
            tmp_conf.alarm_method = tmp_monitor.alarm_method;
        }
        #endregion

        /// <summary>
        /// Returns at once when the column and direction are unchanged. Otherwise it re-sorts and
        /// rebinds on the calling thread while ticks are paused.
        /// </summary>
        public void SortRows(eShortColumn colID, bool isDesc)
        {
            if (SortColumnID == colID && sortDesc == isDesc) { return; }
            IsSuppend = true;
            SortColumnID = colID;
            SortDesc = isDesc;
            SortRows();
            ResetBindSource();
            IsSuppend = false;
        }
        private void SortRows()
        {
            // With zero or one row there is nothing to order.
            if (cacheSource == null || cacheSource.Count <= 1) { return; }

            switch (SortColumnID)
            {
                case eShortColumn.CPU_Use:
                    if (SortDesc) { cacheSource = cacheSource.OrderByDescending(A => A.cpu_usage).ToList(); }
                    else { cacheSource = cacheSource.OrderBy(A => A.cpu_usage).ToList(); }
                    break;
                case eShortColumn.Memory_Use:
                    if (SortDesc) { cacheSource = cacheSource.OrderByDescending(A => A.mem_used).ToList(); }
                    else { cacheSource = cacheSource.OrderBy(A => A.mem_used).ToList(); }
                    break;
                // Any other column, Name included, sorts by name.
                default:
                    if (SortDesc) { cacheSource = cacheSource.OrderByDescending(A => A.Name).ToList(); }
                    else { cacheSource = cacheSource.OrderBy(A => A.Name).ToList(); }
                    break;
            }

            // Replaces the rows with fresh JSON copies, so references held elsewhere no longer
            // point into cacheSource; this is why saves look rows up by name.
            cacheSource = JsonHelper.JsonCopy<List<IISPoolMonitor>>(cacheSource);
        }
        /// <summary>
        /// Updates Source in place by index, so bound row objects are kept. Extra trailing rows are
        /// removed, and rows are appended for new indices. For example, with Source at 5 and
        /// cacheSource at 3, indices 4 and 3 are removed, then rows 0 to 2 are overwritten.
        /// </summary>
        protected void ResetBindSource()
        {
            if (Source == null || cacheSource == null) { return; }
            if (Source.Count > cacheSource.Count)
            {
                for (int i = Source.Count - 1; i >= cacheSource.Count; i--) { Source.RemoveAt(i); }
            }
            string tmp_str1 = string.Join(",", JsonHelper.ToJsonString(Source));
            string tmp_str2 = string.Join(",", JsonHelper.ToJsonString(cacheSource));
            // Identical JSON means no row changed, so the per-field copy and OnSourceChange are
            // skipped.
            if (tmp_str1 == tmp_str2) { return; }


            for (int i = 0; i < cacheSource.Count; i++)
            {
                if (Source.Count <= i)
                {
                    Source.Add(JsonHelper.JsonCopy<IISPoolMonitor>(cacheSource[i]));
                }
                else
                {
                    Source[i].Name = cacheSource[i].Name;
                    Source[i].IsHasConfig = cacheSource[i].IsHasConfig;
                    Source[i].Power = cacheSource[i].Power;
                    Source[i].cpu_usage = cacheSource[i].cpu_usage;
                    Source[i].max_cpu_usage = cacheSource[i].max_cpu_usage;
                    Source[i].mem_used = cacheSource[i].mem_used;
                    Source[i].max_mem_used = cacheSource[i].max_mem_used;
                    Source[i].alarm_method = cacheSource[i].alarm_method;
                    Source[i].Tag = cacheSource[i].Tag;
                }
            }

            if (OnSourceChange != null) { OnSourceChange(Source); }
        }
        #region 定时器 - 刷新状态 CPU占用率 内存使用率
        private Timer timer;
        /// <summary>
        /// Creates the timer only once; later calls do nothing while it exists, and while suspended
        /// or inactive no timer is created.
        /// </summary>
        private void exec_TimerThread_State_Async()
        {
            if (IsSuppend || !IsActive || timer != null) { return; }
            SetIsAllChecked();
            timer = new Timer();
            timer.Interval = tmp_timer_interval;
            timer.Elapsed += (object sender, ElapsedEventArgs e) =>
            {
                if (IsSuppend || !IsActive || timer == null) { return; }
                // The timer is stopped for the whole tick, including the blocking status call, so
                // ticks never overlap; every path below restarts it.
                timer.Stop();
                List<MonitorIIsAppPool> pools = new List<MonitorIIsAppPool>();
                WebServerMonitor conf = new WebServerMonitor();
                ECR ec = conf.call_get_iis_app_pool_status(hids, pools);
                // On a failed call or an empty pool list, both lists are cleared on the UI thread
                // unless suspended, and the timer restarts, so the grid empties until the next good poll.
                if (!ec || pools == null || pools.Count == 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!IsSuppend && IsActive)
                        {
                            cacheSource.Clear();
                            Source.Clear();
                        }
                        if (timer != null) { timer.Start(); }
                    }));
                    return;
                }
                // While suspended, the polled data is dropped but polling continues.
                if (IsSuppend || !IsActive) { if (timer != null) { timer.Start(); } return; }
                List<String> arrName = pools.Select(A => A.name).ToList();
                // Rows for pools that no longer exist are removed, pools new to the list are added
                // as unconfigured, and then usage and the stored config are applied to each pool.
                cacheSource.RemoveAll(A => !arrName.Contains(A.Name));
                foreach (var item in pools)
                {
                    List<IISPoolMonitor> nowSource = cacheSource;
                    var tmp_pool = nowSource.Where(A => A.Name == item.name).FirstOrDefault();
                    if (tmp_pool == null)
                    {
                        tmp_pool = new IISPoolMonitor() { Name = item.name, IsHasConfig = false, Power = false, alarm_method = 0 };
                        cacheSource.Add(tmp_pool);
                    }
                    tmp_pool.cpu_usage = item.cpu_usage;
                    tmp_pool.mem_used = item.mem_used;
                    SetMonitorConfig(tmp_pool);
                }
                // The timer restarts only after the UI thread has applied the new rows, so the
                // next status call never runs while the previous update is pending.
                SortRows();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ResetBindSource();
                    SetIsAllChecked();
                    if (timer != null) { timer.Start(); }
                }));
            };
            timer.Start();
        }
        #endregion
        /// <summary>
        /// Gets the MainViewModel for the same MachineId and sets SubMask before showing its mask;
        /// RemoveMaskEx below clears both.
        /// </summary>
        private void ShowMaskEx()
        {
            MainViewModel tmp_vm = CreateViewModel(MachineId, typeof(MainViewModel)) as MainViewModel;
            if (tmp_vm == null) { return; }

            tmp_vm.SubMask = true;
            tmp_vm.ShowMaskEx();
        }
        private void RemoveMaskEx()
        {
            MainViewModel tmp_vm = CreateViewModel(MachineId, typeof(MainViewModel)) as MainViewModel;
            if (tmp_vm == null) { return; }
            tmp_vm.SubMask = false;
            tmp_vm.RemoveMaskEx();
        }

        public override void Dispose()
        {
            // Suspending first makes any pending tick or dispatcher callback skip its work.
            // Setting timer to null stops their timer.Start calls from restarting polling.
            IsSuppend = true;
            if (cacheSource != null) { cacheSource.Clear(); }
            if (Source != null) { Source.Clear(); }
            if (timer != null)
            {
                timer.Stop();
                timer.Close();
                timer = null;
            }
            base.Dispose();
        }
    }
}
