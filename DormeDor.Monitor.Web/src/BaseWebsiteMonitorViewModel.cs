/*
 * Monitors the sites of one machine for a single server type (sitesMode) and lets the user edit
 * their alarm settings and a connection-count alarm. On load it first asks the cloud service
 * whether the paid traffic feature is enabled. It then runs four WebServerMonitor calls for alarm
 * configs, site status, live connections and the connection alarm. The results are merged into
 * cacheSource, the working list, which is sorted and then mirrored into the bound Source
 * collection. After that a 2-second timer re-polls status and connections. Every save, sort and
 * bulk edit sets IsSuppend so the timer skips its polls while the working list is being changed.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using JRpc.DataTransfer;
using JRpc.WebServerMonitor;
using PC.Common;
using static PC.Common.YSClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.Monitor.Web
{
    /// <summary>
    /// WEB监控界面基类
    /// </summary>
    public class BaseWebsiteMonitorViewModel : DialogViewModel
    {
        #region val&event

        /// <summary>
        ///  更新站点列表事件
        /// </summary>
        public event EventHandlerEx OnSourceChange;

        /// <summary>
        /// 参数写死的闷骚定时器时间间隔
        /// </summary>
        protected const int tmp_timer_interval = 2000;
        /// <summary>
        /// 单个设置参数超过该数值，进行分包设置
        /// </summary>
        protected const int max_save_config_count = 50;

        /// <summary>
        /// 缓存监控配置用于其他信息填充
        /// </summary>
        private List<MonitorWebBaseConf> cacheMonitorConf = null;

        /// <summary>
        /// 监控定时器
        /// </summary>
        protected System.Timers.Timer timer = null;

        /// <summary>
        /// 缓存站点监控数据
        /// </summary>
        protected List<CommSiteMonitor> cacheSource = null;
        /// <summary>
        /// 连接数
        /// </summary>
        protected CommSiteConnect cacheConnect = null;

        /// <summary>
        /// 当前站点类型
        /// </summary>
        private eWebserverType _sitesMode = eWebserverType.IIS;

        /// <summary>
        /// 挂起监控调度
        /// </summary>
        protected bool IsSuppend
        {
            // While true, each timer tick returns without polling, and
            // exec_TimerThread_State_Async will not create the timer. Every operation that sets it
            // back to false also removes the mask or rebinds on the same path.
            get;
            set;
        }

        /// <summary>
        /// 当前站点类型
        /// </summary>
        protected eWebserverType sitesMode
        {
            get
            {
                // The value is cast to uint and passed as the server-type argument of every
                // WebServerMonitor call. It also selects which site type SetOnlyFlowSites lists.
                return _sitesMode;
            }
            set
            {
                if (_sitesMode != value)
                {
                    _sitesMode = value;
                }
            }
        }

        /// <summary>
        /// Set from outside this class. The refresh timer is only created, and each tick only
        /// polls, while this is true.
        /// </summary>
        public bool IsActive
        {
            get;
            set;
        }

        /// <summary>
        /// 排序列
        /// </summary>
        private eShortColumn sortColumnID = eShortColumn.PV;

        /// <summary>
        /// 排序列
        /// </summary>
        protected eShortColumn SortColumnID
        {
            get
            {
                // Chooses the primary key in SortRows. It starts at PV and switches to
                // NetFlowOutTotal when the load finds the paid feature enabled.
                return this.sortColumnID;
            }
            private set
            {
                if (this.sortColumnID != value)
                {
                    this.sortColumnID = value;
                }
            }
        }

        /// <summary>
        /// 是否倒序
        /// </summary>
        private bool sortDesc = true;

        /// <summary>
        /// 是否倒序
        /// </summary>
        protected bool SortDesc
        {
            get
            {
                // Starts as true. Only SortRows(colID, isDesc) changes it, and the direction
                // applies to the primary key only, not to the IsFlow grouping that SortRows
                // applies last.
                return this.sortDesc;
            }
            private set
            {
                if (this.sortDesc != value)
                {
                    this.sortDesc = value;
                }
            }
        }
        
        /// <summary>
        /// 绑定站点集合
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<CommSiteMonitor> source = null;

        /// <summary>
        /// 绑定站点集合
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CommSiteMonitor> Source
        {
            get
            {
                return this.source;
            }
            set
            {
                // Replacing the whole collection raises a change so the grid rebinds.
                // ResetBindSource normally edits the existing instance in place instead.
                this.source = value;
                this.RaisePropertyChanged("Source");
            }
        }

        /// <summary>
        /// 绑定本机配置
        /// </summary>
        private CommSiteConnect connectSource = null;

        /// <summary>
        /// 绑定本机配置
        /// </summary>
        public CommSiteConnect ConnectSource
        {
            get
            {
                return this.connectSource;
            }
            set
            {
                // The editable copy bound to the connection dialog. cacheConnect holds the last
                // values read from or accepted by the server, and the cancel and failure paths
                // roll back from it.
                this.connectSource = value;
                this.RaisePropertyChanged("ConnectSource");
            }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        private bool? isAllCheced = false;

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool? IsAllChecked
        {
            get
            {
                return this.isAllCheced;
            }
            set
            {
                // Tri-state: null means the list is empty or mixed, and SetIsAllChecked recomputes
                // it from the Power flags of cacheSource. ChkAll does nothing while the value is
                // null.
                if (this.isAllCheced != value)
                {
                    this.isAllCheced = value;
                    this.RaisePropertyChanged("IsAllChecked");
                }
            }
        }

        /// <summary>
        /// 仅阅读流量信息
        /// </summary>
        private bool isOnlyFlow = true;

        /// <summary>
        /// 仅阅读流量信息
        /// </summary>
        public bool IsOnlyFlow
        {
            get
            {
                return this.isOnlyFlow;
            }
            set
            {
                if (this.isOnlyFlow != value)
                {
                    // OnlyFlowCommand reads this after the binding has flipped it. True drops rows
                    // not reported by the monitor, and false adds the machine's other sites of the
                    // same type.
                    this.isOnlyFlow = value;
                    this.RaisePropertyChanged("IsOnlyFlow");
                }
            }
        }

        /// <summary>
        /// Set once per load from the login mode. Single-login users get a message that the traffic
        /// columns need a cloud account, and the others get the paid-feature prefix.
        /// </summary>
        private string _flowMessage = string.Empty;
        /// <summary>
        /// 流量收费提示信息
        /// </summary>
        public string FlowMessage
        {
            get
            {
                return this._flowMessage;
            }
            set
            {
                if (this._flowMessage != value)
                {
                    this._flowMessage = value;
                    this.RaisePropertyChanged("FlowMessage");
                }
            }
        }

        /// <summary>
        /// 缴费结果
        /// </summary>
        private HttpsResult payResult = null;
        /// <summary>
        /// 缴费结果
        /// </summary>
        public HttpsResult PayResult
        {
            get
            {
                return this.payResult;
            }
            set
            {
                // Throughout the class, errorcode "0" means the traffic feature is enabled.
                // CloudPay treats "28" as switched off but openable, and "-1" marks an unknown or
                // failed query.
                if (this.payResult != value)
                {
                    this.payResult = value;
                    this.RaisePropertyChanged("PayResult");
                }
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public RelayCommand ChkAllCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 付费
        /// </summary>
        public RelayCommand PayCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 保存连接配置
        /// </summary>
        public RelayCommand SaveConnectCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// 还原连接配置
        /// </summary>
        public RelayCommand CancelConnectCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否仅仅监控流量收费站点
        /// </summary>
        public RelayCommand<object> OnlyFlowCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 双击事件
        /// </summary>
        public RelayCommand<object> MouseDoubleClickCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 最大连接数
        /// </summary>
        public RelayCommand SetMaxConnectionCountCommand
        {
            get;
            private set;
        }

        public RelayCommand SaveOnCommand
        {
            get;
            private set;
        }

        #endregion

        #region viewMode

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseWebsiteMonitorViewModel(string machineId)
            : base(machineId)
        {
            // Called first so a derived class can choose the server type before any RPC runs.
            // Being a virtual call from a base constructor, the override runs before the derived
            // constructor body.
            this.SetSitesMode();
            // Rights changes are received per machine id. Dispose unregisters with the same key,
            // and OnFuncRightsChanged filters the messages by pay code.
            IMessengerEx.Register(machineId, this, eNotifyType.FuncRightsChangedNotify, this.OnFuncRightsChanged);

            // The lists and commands exist from construction, so handlers that run before the view
            // loads find non-null collections.
            this.cacheSource = new List<CommSiteMonitor>();
            this.cacheConnect = new CommSiteConnect();
            this.Source = new System.Collections.ObjectModel.ObservableCollection<CommSiteMonitor>();
            this.ConnectSource = new CommSiteConnect();
            this.ChkAllCommand = new RelayCommand(ChkAll);
            MouseDoubleClickCommand = new RelayCommand<object>(this.MouseDoubleClick);
            this.PayCommand = new RelayCommand(CloudPay);
            this.OnlyFlowCommand = new RelayCommand<object>(this.SetOnlyFlowSites);
            this.SaveConnectCommand = new RelayCommand(exec_Save_ConnectCommand);
            this.CancelConnectCommand = new RelayCommand(exec_Cancel_ConnectCommand);
            this.SetMaxConnectionCountCommand = new RelayCommand(SetMaxConnectionCount);            
            SaveOnCommand = new RelayCommand(() =>
            {
                // Toggles the connection limit between off and a preset, without contacting the
                // server: 0 becomes 120, and any other value, for example 300, becomes 0. Both
                // copies are written so a later cancel does not revert the toggle.
                if(ConnectSource.Max_Connections == 0)
                {
                    cacheConnect.Max_Connections = ConnectSource.Max_Connections = 120;
                }
                else
                {
                    cacheConnect.Max_Connections = ConnectSource.Max_Connections = 0;
                }
            });
        }

        /// <summary>
        /// 界面加加载
        /// </summary>
        protected override void execute_ViewModel_Loaded(object param)
        {
            // Loading runs only once per instance. isLoaded is inherited, and later Loaded events
            // return here without refetching.
            if (isLoaded)
            {
                return;
            }
            this.isLoaded = true;
            if (Resource.LoginMode == eLoginMode.Single)
            {
                this.FlowMessage = "入网流量、出网流量仅支持云中心账号登录查看.";
            }
            else
            {
                this.FlowMessage = "入网流量、出网流量为收费功能，";
            }
            // The mask and the suspension set here are released only in LoadedCompleted, after all
            // four site RPCs have reported their end.
            this.ShowMaskEx();

            this.IsSuppend = true;

            // The load is posted to the dispatcher, so the lists are reset and the pay query
            // starts after the current Loaded handling returns.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (this.cacheSource == null)
                {
                    this.cacheSource = new List<CommSiteMonitor>();
                }
                this.cacheSource.Clear();
                if (this.Source == null)
                {
                    this.Source = new System.Collections.ObjectModel.ObservableCollection<CommSiteMonitor>();
                }
                this.Source.Clear();

                // PayResult starts as not enabled ("-1"). If the cloud query is skipped or fails,
                // LoadedCompleted marks every row IsPay false.
                this.PayResult = new HttpsResult()
                {
                    errorcode = "-1"
                };

                // Single-login mode never queries the cloud service. It goes straight to the site
                // RPCs with the feature left disabled and sends no rights notification.
                if (Resource.LoginMode == eLoginMode.Single)
                {
                    this.PayResult.errorcode = "-1";
                    this.UseNewRpc();
                    return;
                }

                HttpsResult tmp_pay_result = null;
                DataTransfer rpc = new DataTransfer();
                // The data callback only parses and stores the reply in the captured local, and
                // the end callback decides what to use. A reply that does not parse becomes a "-1"
                // result carrying the raw text.
                rpc.query_user_pay_function += (string result, ECR ec, object user_param) =>
                {
                    tmp_pay_result = JsonHelper.FromJsonString<HttpsResult>(result);
                    if (tmp_pay_result == null)
                    {
                        tmp_pay_result = new HttpsResult()
                        {
                            errorcode = "-1",
                            errormeg = "无法正常显示(" + result + ")"
                        };
                    }
                };
                rpc.query_user_pay_function_end += (ECR ec, object user_param) =>
                {
                    // A failed call replaces PayResult with a "-1" result that carries the error
                    // description. A successful call copies the server's code and texts.
                    if (!ec)
                    {
                        this.PayResult = new HttpsResult()
                        {
                            errorcode = "-1",
                            errormeg = "无法正常显示(" + ec.Desc() + ")"
                        };
                    }
                    else
                    {
                        if (tmp_pay_result.errorcode == "0")
                        {
                            // Only the sort column changes here, and SortDesc stays true. With the
                            // feature enabled, rows are ordered by total outbound traffic, largest
                            // first.
                            this.SortColumnID = eShortColumn.NetFlowOutTotal;
                            this.PayResult = new HttpsResult()
                            {
                                errorcode = tmp_pay_result.errorcode,
                                errormeg = "您已开通此功能，",
                                extramsg = tmp_pay_result.extramsg
                            };
                        }
                        else
                        {
                            this.PayResult = new HttpsResult()
                            {
                                errorcode = tmp_pay_result.errorcode,
                                errormeg = tmp_pay_result.errormeg,
                                extramsg = tmp_pay_result.extramsg
                            };
                        }
                        // extramsg is appended to the confirmation prompt in OpenCloudRights. For
                        // this client type the suffix is emptied.
                        if (ClientConfig.ClientType == eClientType.LocalLockStand)
                        {
                            this.PayResult.extramsg = "";
                        }
                    }
                    // Runs on both the success and the failure path: other view models of the same
                    // machine are told the pay state, then the site RPCs start.
                    this.ExecRightsChange();
                    this.UseNewRpc();
                };
                // Asks for the state of the site-traffic pay code for this machine's hids, using
                // the cloud login's access token.
                rpc.call_query_user_pay_function_async(this.hids, "", Resource.LoginCloudUser.accessToken, ePayCode.ZhanDianLiuLiang.ToString(), null);
            }));
        }

        /// <summary>
        /// 设置站点类型，延迟设置
        /// </summary>
        protected virtual void SetSitesMode()
        {

        }

        /// <summary>
        /// 采用新一代协议进行通信
        /// </summary>
        protected void UseNewRpc()
        {
            if (cacheMonitorConf == null)
            {
                // The alarm configs are re-read on every load. Clearing the list drops configs
                // from an earlier load before the new batches are appended.
                cacheMonitorConf = new List<MonitorWebBaseConf>();
            }
            this.cacheMonitorConf.Clear();

            // Counts the four asynchronous calls below. Each end callback decrements it whether or
            // not its call succeeded, and the end that brings it to 0 runs LoadedCompleted. For
            // example, after three ends the count is 1, and the fourth end makes it 0.
            int tmp_rpc_count = 4;
            List<MonitorWebBase> tmp_lst_websites = new List<MonitorWebBase>();
            WebServerMonitor rpc = new WebServerMonitor();
            rpc.get_websites_alarm_config2 += (MonitorWebBaseConf[] conf, ECR ec, object user_param) =>
            {
                // Null or empty batches are skipped, and any others are appended. The end callback
                // still counts even when no data arrived.
                if (conf == null || conf.Length == 0)
                {
                    return;
                }
                this.cacheMonitorConf.AddRange(conf.ToList());
            };
            rpc.get_websites_alarm_config2_end += (ECR ec, object user_param) =>
            {
                tmp_rpc_count--;
                if (tmp_rpc_count <= 0)
                {
                    this.LoadedCompleted(tmp_lst_websites);
                }
            };
            // Every call passes the same hids and server type, so all four results describe the
            // same site set.
            rpc.call_get_websites_alarm_config2_async(this.hids, (uint)this.sitesMode);

            rpc.get_websites_status2 += (MonitorWebBase[] websites, ECR ec, object user_param) =>
            {
                if (websites == null || websites.Length == 0)
                {
                    return;
                }
                tmp_lst_websites.AddRange(websites.ToList());
            };

            rpc.get_websites_status2_end += (ECR ec, object user_param) =>
            {
                tmp_rpc_count--;
                if (tmp_rpc_count <= 0)
                {
                    this.LoadedCompleted(tmp_lst_websites);
                }
            };
            rpc.call_get_websites_status2_async(this.hids, (uint)this.sitesMode);

            // Live connections go only to cacheConnect. LoadedCompleted copies them into
            // ConnectSource on the UI thread.
            rpc.get_websites_connections += (uint connections, ECR ec, object user_param) =>
            {
                this.cacheConnect.Connections = connections;
            };
            rpc.get_websites_connections_end += (ECR ec, object user_param) =>
            {
                tmp_rpc_count--;
                if (tmp_rpc_count <= 0)
                {
                    this.LoadedCompleted(tmp_lst_websites);
                }
            };
            rpc.call_get_websites_connections_async(this.hids, (uint)this.sitesMode);

            rpc.get_websites_alarm_connections += (uint connections, uint power, ECR ec, object user_param) =>
            {
                this.cacheConnect.Max_Connections = connections;
                // The server sends the alarm switch as a number: 1 means on, and every other value
                // means off.
                this.cacheConnect.Alarm_Power = power == 1 ? true : false;
            };
            rpc.get_websites_alarm_connections_end += (ECR ec, object user_param) =>
            {
                tmp_rpc_count--;
                if (tmp_rpc_count <= 0)
                {
                    this.LoadedCompleted(tmp_lst_websites);
                }
            };
            rpc.call_get_websites_alarm_connections_async(this.hids, (uint)this.sitesMode);
        }

        /// <summary>
        /// 数据提取完毕
        /// </summary>
        private void LoadedCompleted(List<MonitorWebBase> tmp_lst_websites)
        {
            // A null list is treated as empty, so the mask and the suspension are still released.
            if (tmp_lst_websites == null)
            {
                tmp_lst_websites = new List<MonitorWebBase>();
            }

            //暂时不用考虑内存情况
            CommSiteMonitor tmp_site = null;
            foreach (var site in tmp_lst_websites)
            {
                // Each reported site becomes a row with IsFlow true, which marks rows that the
                // monitor reports. IsPay copies the current pay state, and the alarm fields are
                // then filled from the cached configs.
                tmp_site = new CommSiteMonitor()
                {
                    Name = site.name,
                    IsPay = this.PayResult.errorcode == "0",
                    request_per = site.request_per,
                    today_pv = site.today_pv,
                    net_in_per = site.net_in_per,
                    net_in_total = site.net_in_total,
                    net_out_per = site.net_out_per,
                    net_out_total = site.net_out_total,
                    IsFlow = true
                };

                //设置绑定属性
                this.SetMonitorConfig(tmp_site);

                // Rows are appended to cacheSource, which the load emptied beforehand, so a second
                // round would not duplicate them.
                this.cacheSource.Add(tmp_site);
            }
            // Sorting runs on the callback thread, and only the UI updates below are posted to the
            // dispatcher.
            this.SortRows();

            // The order matters here. IsSuppend must be false before exec_TimerThread_State_Async
            // runs, or that method returns without creating the timer.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.ResetConnectSource();
                this.ResetBindSource();
                this.RemoveMaskEx();

                this.IsSuppend = false;
                this.exec_TimerThread_State_Async();
            }));
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void ChkAll()
        {
            // The command acts only on a definite true or false value. With no rows there is
            // nothing to send.
            if (this.IsAllChecked == null)
            {
                return;
            }
            if (this.cacheSource == null || this.cacheSource.Count == 0)
            {
                return;
            }

            #region 单选状态转换

            // Released by workCompleted after the background work. The suspension keeps the timer
            // from replacing cacheSource while doWork walks it.
            this.ShowMaskEx();
            this.IsSuppend = true;

            System.Action doWork = delegate
            {
                List<MonitorWebBaseConf> tmp_lst_src = new List<MonitorWebBaseConf>();
                MonitorWebBaseConf tmp_monitor = null;
                foreach (var item in this.cacheSource)
                {
                    // Unconfigured rows get the default thresholds before Power is forced to the
                    // checkbox value. Every row is then marked configured, so later toggles save
                    // directly without opening the dialog.
                    this.SetDefaultCommonConfig(item);
                    item.Power = this.IsAllChecked.Value;
                    item.IsHasConfig = true;
                    tmp_monitor = new MonitorWebBaseConf();
                    tmp_monitor.name = item.Name;
                    tmp_monitor.max_request_per = item.Alarm_RequestsOrMem_usage;
                    tmp_monitor.max_net_in_per = item.max_net_in_per;
                    tmp_monitor.max_net_out_per = item.max_net_out_per;
                    tmp_monitor.power = item.Power;
                    tmp_monitor.alarm_method = item.alarm_method;

                    tmp_lst_src.Add(tmp_monitor);
                    // The local config cache is updated before anything is sent. Rows rebuilt
                    // later by SetMonitorConfig or SetOnlyFlowSites therefore show the new switch
                    // state.
                    this.UpdtCacheMonitorConfig(item);
                }

                // Splits the configs into chunks of max_save_config_count. For 120 configs: i=0
                // takes 0–49, i=1 takes 50–99, and i=2 takes 100–119. At i=3, 150 ≥ 120, so the
                // loop stops with three chunks.
                List<List<MonitorWebBaseConf>> tmp_lst_divs = new List<List<MonitorWebBaseConf>>();
                int i = 0;
                while (true)
                {
                    if (i * max_save_config_count >= tmp_lst_src.Count)
                    {
                        tmp_lst_src.Clear();
                        tmp_lst_src = null;
                        break;
                    }
                    var tmp_div = tmp_lst_src.Skip(i * max_save_config_count).Take(max_save_config_count).ToList();
                    tmp_lst_divs.Add(tmp_div);
                    i++;
                }

                WebServerMonitor rpc = new WebServerMonitor();
                // The chunks are sent synchronously on the worker thread, from the last chunk to
                // the first. The result of each call is not checked.
                for (int j = tmp_lst_divs.Count - 1; j >= 0; j--)
                {
                    rpc.call_set_websites_alarm_configs2(this.hids, (uint)this.sitesMode, tmp_lst_divs[j].ToArray(), false);
                }
                // Rebinding touches the ObservableCollection, so it is posted to the UI thread.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.ResetBindSource();
                }));
            };
            System.Action workCompleted = delegate
            {
                this.RemoveMaskEx();
                this.IsSuppend = false;
            };
            // Resource.RunWorkerAsync receives both delegates. The mask and the suspension are
            // released only by workCompleted.
            Resource.RunWorkerAsync(doWork, workCompleted);

            #endregion
        }

        #endregion

        #region 列表操作

        /// <summary>
        /// 鼠标双击
        /// </summary>
        private void MouseDoubleClick(object para)
        {
            // A double-click passes isModify true, so the settings dialog opens even for rows that
            // already have a config, and Power is never flipped on cancel.
            this.SaveConfigEx(para, true);
        }

        /// <summary>
        /// 设置监控配置
        /// </summary>
        /// <param name="param"></param>
        protected override void execute_Save(object param)
        {
            // Called without isModify, so the dialog appears only when an unconfigured row is
            // switched on.
            this.SaveConfigEx(param);
        }

        /// <summary>
        /// 设置监控参数
        /// </summary>
        private void SaveConfigEx(object para, bool isModify = false)
        {
            // Parameters that are not a CommSiteMonitor are ignored.
            if (para == null || !(para is CommSiteMonitor))
            {
                return;
            }
            var tmp_site = para as CommSiteMonitor;

            // A checkbox change on a configured row sends only the new switch state, using the
            // thresholds the row already holds.
            if (tmp_site.IsHasConfig && !isModify)
            {
                this.SaveConfig2(tmp_site);
                return;
            }

            // Switching a row off never asks for thresholds. The row is saved with Power false as
            // it stands.
            if (!tmp_site.Power && !isModify)
            {
                this.SaveConfig2(tmp_site);
                return;
            }

            //临时绑定，用于回滚
            CommSiteMonitor tmp_config = JsonHelper.JsonCopy<CommSiteMonitor>(tmp_site);
            // The dialog edits a JSON copy, so a cancel leaves the row unchanged. An unconfigured
            // copy is first filled with the default thresholds.
            this.SetDefaultCommonConfig(tmp_config);

            this.IsSuppend = true;

            // The second argument is true only when the paid feature is enabled.
            var monitorUI = new MonitorWebsiteSettingUI(tmp_config, this.PayResult.errorcode == "0");

            bool? dialog = DialogHelper.ShowSubDialog(monitorUI, null, this.ViewBaseWin);
            // On cancel of a checkbox-triggered edit, the toggle that started it is reversed. For
            // example, a row switched on goes back to Power false.
            if (dialog != true)
            {
                if (isModify == false)
                {
                    tmp_site.Power = !tmp_site.Power;
                }
                this.IsSuppend = false;
                return;
            }

            //值引用问题
            tmp_site.IsHasConfig = true;
            // Only the marker and the threshold fields are taken from the dialog. Power stays as
            // the checkbox left it on the row.
            tmp_site.Alarm_RequestsOrMem_usage = tmp_config.Alarm_RequestsOrMem_usage;
            tmp_site.max_net_in_per = tmp_config.max_net_in_per;
            tmp_site.max_net_out_per = tmp_config.max_net_out_per;
            tmp_site.alarm_method = tmp_config.alarm_method;

            //保存监控参数
            this.SaveConfig2(tmp_site);
        }

        /// <summary>
        /// 重新排序
        /// </summary>
        public void SortRows(eShortColumn colID, bool isDesc)
        {
            // A request for the order already in effect returns without re-sorting or rebinding.
            if (this.SortColumnID == colID && this.SortDesc == isDesc)
            {
                return;
            }

            // Runs synchronously on the caller's thread. The suspension makes a timer tick in
            // between skip its poll.
            this.IsSuppend = true;
            this.SortColumnID = colID;
            this.SortDesc = isDesc;
            this.SortRows();
            this.ResetBindSource();
            this.IsSuppend = false;
        }

        #endregion

        #region 连接数

        /// <summary>
        /// 保存配置信息
        /// </summary>
        private void exec_Save_ConnectCommand()
        {
            // The mask is removed in the end callback on both outcomes.
            ShowMaskEx();

            WebServerMonitor rpc = new WebServerMonitor();
            // Success makes the edited values the new baseline in cacheConnect. Failure rolls
            // ConnectSource back to that baseline. Both run on the UI thread because ConnectSource
            // is bound.
            rpc.set_websites_alarm_connections_end += (ECR ec, object user_param) =>
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (ec)
                    {
                        this.cacheConnect.Max_Connections = this.ConnectSource.Max_Connections;
                        this.cacheConnect.Alarm_Power = this.ConnectSource.Alarm_Power;
                    }
                    else
                    {
                        this.ConnectSource.Max_Connections = this.cacheConnect.Max_Connections;
                        this.ConnectSource.Alarm_Power = this.cacheConnect.Alarm_Power;
                    }
                    this.RemoveMaskEx();
                }));
            };
            // The alarm switch goes out as 1 or 0, the same encoding that UseNewRpc reads back.
            rpc.call_set_websites_alarm_connections_async(this.hids, (uint)this.sitesMode, this.ConnectSource.Max_Connections, (uint)(this.ConnectSource.Alarm_Power ? 1 : 0));
        }

        /// <summary>
        /// 还原配置信息
        /// </summary>
        private void exec_Cancel_ConnectCommand()
        {
            // Only the editable fields are restored. Connections is a live reading that is
            // refreshed by the timer.
            this.ConnectSource.Max_Connections = this.cacheConnect.Max_Connections;
            this.ConnectSource.Alarm_Power = this.cacheConnect.Alarm_Power;
        }

        /// <summary>
        /// 设置最大连接数
        /// </summary>
        private void SetMaxConnectionCount()
        {
            // The dialog's DataContext is this view model, so edits go straight into
            // ConnectSource. Cancel rolls them back, and Save runs SaveConnectCommand.
            MonitorMaxConnectionCountSettingUI monitorUI = new MonitorMaxConnectionCountSettingUI();
            monitorUI.btnCancel.Click += (object e, RoutedEventArgs ef) =>
            {
                JElementHelper.Close(monitorUI, false);
            };
            monitorUI.btnSave.Click += (object e, RoutedEventArgs ef) =>
            {
                JElementHelper.Close(monitorUI, true);
            };

            monitorUI.DataContext = this;
            bool? dialog = DialogHelper.ShowSubDialog(monitorUI, null, this.ViewBaseWin);

            if (dialog != true)
            {
                this.exec_Cancel_ConnectCommand();
                return;
            }
            this.SaveConnectCommand.Execute(null);
        }

        #endregion

        #region 权限

        /// <summary>
        /// 开通权限
        /// </summary>
        private void CloudPay()
        {
            // Acts as a toggle: "0" (enabled) closes the feature, "28" opens it, and any other
            // code, for example "-1" after a failed query, does nothing.
            if (this.PayResult == null)
            {
                return;
            }

            if (this.PayResult.errorcode != "0" && this.PayResult.errorcode != "28")
            {
                return;
            }
            if (this.PayResult.errorcode == "0")
            {
                this.CloseCloudRights();
                return;
            }
            this.OpenCloudRights();
        }

        /// <summary>
        /// 开通权限
        /// </summary>
        private void OpenCloudRights()
        {
            // extramsg from the pay query is appended to the prompt. It is empty for the
            // LocalLockStand client type.
            if (PC.Common.MessageBox.Show(this.ViewBaseWin, "是否确认开通该功能？" + this.PayResult.extramsg, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            this.ShowMaskEx();

            HttpsResult tmp_pay_result = null;
            DataTransfer transfer = new DataTransfer();
            transfer.set_user_pay_function += (string result, ECR ec, object user_param) =>
            {
                // The reply is parsed here, and the end callback decides what to use. A reply that
                // does not parse leaves the local null.
                tmp_pay_result = JsonHelper.FromJsonString<HttpsResult>(result);
            };
            transfer.set_user_pay_function_end += (ECR ec, object user_param) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.RemoveMaskEx();
                    // When nothing was parsed, the message shows the call's error description.
                    // Otherwise it shows the server's own text.
                    if (!ec || tmp_pay_result == null)
                    {
                        string tmp_msg = tmp_pay_result == null ? ec.Desc() : tmp_pay_result.errormeg;
                        PC.Common.MessageBox.Show(this.ViewBaseWin, "权限开通失败(" + tmp_msg + ")");
                        return;
                    }
                    if (tmp_pay_result.errorcode != "0")
                    {
                        PC.Common.MessageBox.Show(this.ViewBaseWin, "权限开通失败(" + tmp_pay_result.errormeg + ")");
                        return;
                    }
                    // PayResult is changed in place. SetPayValue then refreshes every row's IsPay,
                    // and ExecRightsChange passes the new state to other view models.
                    this.PayResult.errormeg = "您已开通此功能。";
                    this.PayResult.errorcode = "0";
                    this.SetPayValue();
                    this.ExecRightsChange();
                }));
            };
            // The final argument 1 turns the feature on, and CloseCloudRights sends 0 to turn it
            // off.
            transfer.call_set_user_pay_function_async(this.hids, "", Resource.LoginCloudUser.accessToken, ePayCode.ZhanDianLiuLiang.ToString(), 1);
        }

        /// <summary>
        /// 关闭权限
        /// </summary>
        private void CloseCloudRights()
        {
            if (PC.Common.MessageBox.Show(this.ViewBaseWin, "是否确认关闭该功能？", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }
            this.ShowMaskEx();

            HttpsResult tmp_pay_result = null;
            DataTransfer transfer = new DataTransfer();
            transfer.set_user_pay_function += (string result, ECR ec, object user_param) =>
            {
                tmp_pay_result = JsonHelper.FromJsonString<HttpsResult>(result);
            };
            transfer.set_user_pay_function_end += (ECR ec, object user_param) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.RemoveMaskEx();
                    if (!ec || tmp_pay_result == null)
                    {
                        string tmp_msg = tmp_pay_result == null ? ec.Desc() : tmp_pay_result.errormeg;
                        PC.Common.MessageBox.Show(this.ViewBaseWin, "权限关闭失败(" + tmp_msg + ")");
                        return;
                    }
                    if (tmp_pay_result.errorcode != "0")
                    {
                        PC.Common.MessageBox.Show(this.ViewBaseWin, "权限关闭失败(" + tmp_pay_result.errormeg + ")");
                        return;
                    }

                    // Setting "28" puts CloudPay back on the open path for the next click.
                    this.PayResult.errormeg = "您暂未开通此功能。";
                    this.PayResult.errorcode = "28";
                    this.SetPayValue();
                    this.ExecRightsChange();
                }));
            };
            transfer.call_set_user_pay_function_async(this.hids, "", Resource.LoginCloudUser.accessToken, ePayCode.ZhanDianLiuLiang.ToString(), 0);
        }

        /// <summary>
        /// 设置支付信息
        /// </summary>
        private void SetPayValue()
        {
            // Every cached row gets the same flag. ResetBindSource then copies it into the bound
            // rows.
            var tmp_ispay = this.PayResult.errorcode == "0";

            for (int i = this.cacheSource.Count - 1; i >= 0; i--)
            {
                this.cacheSource[i].IsPay = tmp_ispay;
            }
            this.ResetBindSource();
        }

        /// <summary>
        /// 权限发生变化
        /// </summary>
        private void ExecRightsChange()
        {
            // The message carries this PayResult instance and the machine id. If it is delivered
            // back to this instance, every comparison in OnFuncRightsChanged finds equal values.
            IMessengerEx.Send(new NotificationMessage(this, new RightsNotifyVO()
            {
                PayCode = ePayCode.ZhanDianLiuLiang,
                PayResult = this.PayResult
            }, this.MachineId), eNotifyType.FuncRightsChangedNotify);
        }

        /// <summary>
        /// 通知到即修改
        /// </summary>
        /// <param name="notify"></param>
        private void OnFuncRightsChanged(NotificationMessage notify)
        {
            // ExecRightsChange passes the RightsNotifyVO as the message target. Messages for other
            // pay codes are ignored.
            RightsNotifyVO tmp_rights = notify.Target as RightsNotifyVO;
            if (tmp_rights == null || tmp_rights.PayCode != ePayCode.ZhanDianLiuLiang)
            {
                return;
            }

            if (this.PayResult == null)
            {
                this.PayResult = new HttpsResult();
            }

            // The fields are copied into the existing object rather than replacing it, so the
            // PayResult setter and its change notification are not triggered.
            if (this.PayResult.errorcode != tmp_rights.PayResult.errorcode)
            {
                this.PayResult.errorcode = tmp_rights.PayResult.errorcode;
            }
            if (this.PayResult.errormeg != tmp_rights.PayResult.errormeg)
            {
                this.PayResult.errormeg = tmp_rights.PayResult.errormeg;
            }
            if (this.PayResult.extramsg != tmp_rights.PayResult.extramsg)
            {
                this.PayResult.extramsg = tmp_rights.PayResult.extramsg;
            }
            if (this.PayResult.data != tmp_rights.PayResult.data)
            {
                this.PayResult.data = tmp_rights.PayResult.data;
            }
        }

        #endregion

        #region 刷新定时器

        /// <summary>
        /// 闷骚刷新定时器
        /// </summary>
        private void exec_TimerThread_State_Async()
        {
            // At most one timer exists per instance. Dispose nulls it, and while suspended or
            // inactive no timer is created.
            if (this.IsSuppend || this.IsActive == false || this.timer != null)
            {
                return;
            }

            // The checkbox state is set from the freshly loaded rows before the first tick.
            this.SetIsAllChecked();

            // System.Timers.Timer raises Elapsed on a thread-pool thread. That is why the
            // completion step posts its UI work to the dispatcher.
            timer = new System.Timers.Timer();
            timer.Interval = tmp_timer_interval;
            timer.Elapsed += (object sender, System.Timers.ElapsedEventArgs e) =>
            {
                if (this.IsSuppend || this.IsActive == false || timer == null)
                {
                    return;
                }
                // The timer is stopped for each round and restarted only after the round
                // completes. The 2000 ms interval therefore counts from the end of one refresh to
                // the next poll.
                timer.Stop();

                var tmp_lst_websites = new List<MonitorWebBase>();
                WebServerMonitor rpc = new WebServerMonitor();

                // A tick re-reads only status and live connections, so two end callbacks bring the
                // counter to 0. Alarm configs and the connection alarm are not refetched.
                int tmp_rpc_count = 2;
                rpc.get_websites_status2 += (MonitorWebBase[] websites, ECR ec, object user_param) =>
                {
                    if (websites == null || websites.Length == 0)
                    {
                        return;
                    }
                    tmp_lst_websites.AddRange(websites.ToList());
                };
                rpc.get_websites_status2_end += (ECR ec, object user_param) =>
                {
                    tmp_rpc_count--;
                    if (tmp_rpc_count <= 0)
                    {
                        this.TimerThread_State_Async_Completed(tmp_lst_websites);
                    }
                };
                rpc.call_get_websites_status2_async(this.hids, (uint)this.sitesMode);

                rpc.get_websites_connections += (uint connections, ECR ec, object user_param) =>
                {
                    this.cacheConnect.Connections = connections;
                };
                rpc.get_websites_connections_end += (ECR ec, object user_param) =>
                {
                    tmp_rpc_count--;
                    if (tmp_rpc_count <= 0)
                    {
                        this.TimerThread_State_Async_Completed(tmp_lst_websites);
                    }
                };
                rpc.call_get_websites_connections_async(this.hids, (uint)this.sitesMode);
            };
            timer.Start();
        }

        /// <summary>
        /// 定时刷新数据提取完毕
        /// </summary>
        private void TimerThread_State_Async_Completed(List<MonitorWebBase> tmp_lst_websites)
        {
            if (tmp_lst_websites == null)
            {
                tmp_lst_websites = new List<MonitorWebBase>();
            }

            // Names are compared in lower case. Rows the monitor no longer reports are removed,
            // but rows with IsFlow false are kept. Example: cache A, B (flow) and C (non-flow)
            // with report "a" leaves A and C.
            var tmp_lst_names = tmp_lst_websites.Select(A => A.name.ToLower()).ToList();
            this.cacheSource.RemoveAll(A => !tmp_lst_names.Contains(A.Name.ToLower()) && A.IsFlow);

            CommSiteMonitor tmp_site = null;
            foreach (var item in tmp_lst_websites)
            {
                // A newly reported site becomes an unconfigured, switched-off row, which
                // SetMonitorConfig then fills from the cached configs.
                tmp_site = this.cacheSource.Where(A => A.Name == item.name).FirstOrDefault();
                if (tmp_site == null)
                {
                    tmp_site = new CommSiteMonitor()
                    {
                        Name = item.name,
                        IsHasConfig = false,
                        Power = false,
                        alarm_method = 0
                    };
                    this.SetMonitorConfig(tmp_site);
                    this.cacheSource.Add(tmp_site);
                }
                // Every reported row is marked as a flow row, including one that SetOnlyFlowSites
                // added, and its traffic counters are overwritten.
                tmp_site.IsFlow = true;
                tmp_site.IsPay = this.PayResult.errorcode == "0";

                tmp_site.net_in_per = item.net_in_per;
                tmp_site.net_in_total = item.net_in_total;

                tmp_site.net_out_per = item.net_out_per;
                tmp_site.net_out_total = item.net_out_total;

                tmp_site.request_per = item.request_per;
                tmp_site.today_pv = item.today_pv;
            }
            this.SortRows();

            // The timer is restarted only if Dispose has not nulled it in the meantime. If the
            // polls never both end, the timer stays stopped.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.ConnectSource.Connections = this.cacheConnect.Connections;
                this.ResetBindSource();
                this.SetIsAllChecked();
                if (timer != null)
                {
                    this.timer.Start();
                }
            }));

        }
        #endregion

        #region 配置


        /// <summary>
        /// 保存单个站点监控信息
        /// </summary>
        /// <param name="sender"></param>
        private void SaveConfig2(CommSiteMonitor sender)
        {
            // A null row is ignored.
            if (sender == null)
            {
                return;
            }

            MonitorWebBaseConf tmp_monitor = new MonitorWebBaseConf();
            tmp_monitor.name = sender.Name;
            tmp_monitor.power = sender.Power;
            tmp_monitor.alarm_method = sender.alarm_method;
            // The per-site config always sends 0 here. The connection limit is saved separately
            // through set_websites_alarm_connections.
            tmp_monitor.max_connections = 0;
            tmp_monitor.max_request_per = sender.Alarm_RequestsOrMem_usage;
            tmp_monitor.max_net_in_per = sender.max_net_in_per;
            tmp_monitor.max_net_out_per = sender.max_net_out_per;

            // The mask and the suspension are released on every path of the end callback.
            this.ShowMaskEx();
            this.IsSuppend = true;

            WebServerMonitor rpc = new WebServerMonitor();
            rpc.set_websites_alarm_config2_end += (ECR ec, object user_param) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The row is looked up in cacheSource by name. If the site has disappeared
                    // from the cache in the meantime, the result is ignored, and the mask and
                    // suspend flag are released.
                    var tmp_site = this.cacheSource.Where(A => A.Name == sender.Name).FirstOrDefault();
                    if (tmp_site == null)
                    {
                        this.RemoveMaskEx();
                        this.IsSuppend = false;
                        return;
                    }
                    // sender is usually a bound Source row, and tmp_site is the matching
                    // cacheSource row, a separate object because the lists hold JSON copies. On
                    // failure the visible row is reverted from the cache. On success the cache and
                    // the config cache take the saved values.
                    if (!ec)
                    {
                        sender.Power = tmp_site.Power;
                        sender.Alarm_RequestsOrMem_usage = tmp_site.Alarm_RequestsOrMem_usage;
                        sender.max_net_in_per = tmp_site.max_net_in_per;
                        sender.max_net_out_per = tmp_site.max_net_out_per;
                        sender.alarm_method = tmp_site.alarm_method;
                    }
                    else
                    {
                        //重置
                        tmp_site.Power = sender.Power;
                        tmp_site.IsHasConfig = true;
                        tmp_site.Alarm_RequestsOrMem_usage = sender.Alarm_RequestsOrMem_usage;
                        tmp_site.max_net_in_per = sender.max_net_in_per;
                        tmp_site.max_net_out_per = sender.max_net_out_per;
                        tmp_site.alarm_method = sender.alarm_method;

                        this.UpdtCacheMonitorConfig(tmp_site);                        
                    }

                    this.RemoveMaskEx();
                    this.IsSuppend = false;
                    // The tri-state checkbox is recomputed after any single-row change.
                    this.SetIsAllChecked();
                }));
            };
            rpc.call_set_websites_alarm_config2_async(this.hids, (uint)this.sitesMode, tmp_monitor);
        }

        #endregion

        #region 其他

        /// <summary>
        /// 仅监控流量站点切换事件
        /// </summary>
        private void SetOnlyFlowSites(object param)
        {

            // Rows not reported by the monitor are dropped from both lists. The loop over Source
            // runs backwards so RemoveAt never shifts an index it has not reached.
            if (this.IsOnlyFlow)
            {
                //将非流量站点去除掉
                this.cacheSource.RemoveAll(A => !A.IsFlow);
                for (int i = this.Source.Count - 1; i >= 0; i--)
                {
                    if (!this.Source[i].IsFlow)
                    {
                        this.Source.RemoveAt(i);
                    }
                }
            }
            else
            {
                this.IsSuppend = true;
                this.ShowMaskEx();

                // The names already listed are gathered before the asynchronous site fetch, and
                // the callback excludes them.
                List<string> tmp_lst_names;
                if (this.cacheSource == null || this.cacheSource.Count == 0)
                {
                    tmp_lst_names = new List<string>();
                }
                else
                {
                    tmp_lst_names = this.cacheSource.Select(A => A.Name).ToList();
                }
                List<WebSiteInfo> tmp_lst_sites = null;

                WebSiteViewModel tmp_websites_vm = WebSiteViewModel.CreateInstance(this.MachineId);
                tmp_websites_vm.getWebSitesAsync(false, () =>
                {
                    // Only MsSql, MySql and IIS are handled. For any other mode the list stays
                    // null and is treated as empty.
                    switch (this.sitesMode)
                    {
                        case eWebserverType.MsSql:
                            // Sites already listed under their full name, names containing "*",
                            // and sites of other server types are left out.
                            tmp_lst_sites = tmp_websites_vm.CacheWebSites.Where(A => !tmp_lst_names.Contains(this.GetFullSiteName(A)) && !A.SiteName.Contains("*") && A.WebType == eWebserverType.MsSql).ToList();
                            break;
                        case eWebserverType.MySql:
                            tmp_lst_sites = tmp_websites_vm.CacheWebSites.Where(A => !tmp_lst_names.Contains(this.GetFullSiteName(A)) && !A.SiteName.Contains("*") && A.WebType == eWebserverType.MySql).ToList();
                            break;
                        case eWebserverType.IIS:
                            tmp_lst_sites = tmp_websites_vm.CacheWebSites.Where(A => !tmp_lst_names.Contains(this.GetFullSiteName(A)) && !A.SiteName.Contains("*") && A.WebType == eWebserverType.IIS).ToList();
                            break;
                    }
                    if (tmp_lst_sites == null)
                    {
                        tmp_lst_sites = new List<WebSiteInfo>();
                    }
                    CommSiteMonitor tmp_site = null;
                    MonitorWebBaseConf tmp_monitor = null;
                    foreach (var item in tmp_lst_sites)
                    {
                        // A second, case-insensitive check on the plain site name keeps a site
                        // already listed under that name from being added again.
                        if (this.cacheSource.Where(A => A.Name.ToLower() == item.SiteName.ToLower()).FirstOrDefault() == null)
                        {
                            tmp_site = new CommSiteMonitor();
                            tmp_site.Name = item.SiteName;
                            tmp_site.IsFlow = false;

                            // The config is matched by exact name. With no match the row is
                            // unconfigured and switched off.
                            tmp_monitor = this.cacheMonitorConf.Where(A => A.name == item.SiteName).FirstOrDefault();
                            if (tmp_monitor != null)
                            {
                                tmp_site.IsHasConfig = true;
                                tmp_site.Power = tmp_monitor.power;
                                tmp_site.Alarm_RequestsOrMem_usage = tmp_monitor.max_request_per;
                                tmp_site.max_net_in_per = tmp_monitor.max_net_in_per;
                                tmp_site.max_net_out_per = tmp_monitor.max_net_out_per;
                                tmp_site.alarm_method = tmp_monitor.alarm_method;
                            }
                            else
                            {
                                tmp_site.IsHasConfig = false;
                                tmp_site.Power = false;
                                tmp_site.alarm_method = 0;
                            }
                            // New rows are appended without re-sorting. The next SortRows, run on
                            // the timer refresh, moves the flow rows ahead of them.
                            this.cacheSource.Add(tmp_site);
                        }
                    }

                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.ResetBindSource();
                        this.RemoveMaskEx();
                        this.IsSuppend = false;
                    }));
                });
            }
        }

        /// <summary>
        /// 设置是否全选
        /// </summary>
        protected void SetIsAllChecked()
        {
            // Empty gives null. All on gives true, all off gives false, and anything else gives
            // null. For example, three rows with two switched on give null.
            if (this.cacheSource == null || this.cacheSource.Count == 0)
            {
                this.IsAllChecked = null;
                return;

            }
            if (this.cacheSource.Where(A => A.Power).Count() == this.cacheSource.Count)
            {
                this.IsAllChecked = true;
                return;
            }
            if (this.cacheSource.Where(A => !A.Power).Count() == this.cacheSource.Count)
            {
                this.IsAllChecked = false;
                return;
            }

            this.IsAllChecked = null;
        }

        /// <summary>
        /// 设置默认的监控参数
        /// </summary>
        protected void SetDefaultCommonConfig(CommSiteMonitor tmp_config)
        {
            // Only unconfigured rows get defaults. The request threshold becomes 50. The traffic
            // thresholds become 0 without the paid feature and 1 * 1024 * 1024 = 1048576 with it.
            // alarm_method becomes 7.
            if (tmp_config.IsHasConfig)
            {
                return;
            }
            tmp_config.Alarm_RequestsOrMem_usage = 50;
            if (this.PayResult.errorcode != "0")
            {
                //没有权限调整流量和请求数阈值
                tmp_config.max_net_in_per = 0;
                tmp_config.max_net_out_per = 0;
            }
            else
            {
                tmp_config.max_net_in_per = 1 * 1024 * 1024;
                tmp_config.max_net_out_per = 1 * 1024 * 1024;
            }
            tmp_config.alarm_method = 7;
        }

        /// <summary>
        /// 从缓存配置填充站点监控参数
        /// </summary>
        private void SetMonitorConfig(CommSiteMonitor para)
        {
            // Rows without a name are skipped. Without a cached config the row is off and
            // unconfigured, and its threshold fields are left as they were.
            if (para == null || string.IsNullOrEmpty(para.Name))
            {
                return;
            }
            var tmp_config = this.cacheMonitorConf.Where(A => A.name == para.Name).FirstOrDefault();
            if (tmp_config == null)
            {
                para.IsHasConfig = false;
                para.Power = false;
                para.alarm_method = 0;
                return;
            }
            para.IsHasConfig = true;
            para.Power = tmp_config.power;
            para.max_net_in_per = tmp_config.max_net_in_per;
            para.max_net_out_per = tmp_config.max_net_out_per;
            para.Alarm_RequestsOrMem_usage = tmp_config.max_request_per;
            para.alarm_method = tmp_config.alarm_method;
        }

        /// <summary>
        /// 更新缓存配置
        /// </summary>
        /// <param name="tmp_monitor"></param>
        private void UpdtCacheMonitorConfig(CommSiteMonitor tmp_monitor)
        {
            // Inserts or updates by exact name, so later rebuilds of the same site read the values
            // just saved.
            var tmp_config = this.cacheMonitorConf.Where(A => A.name == tmp_monitor.Name).FirstOrDefault();
            if (tmp_config == null)
            {
                tmp_config = new MonitorWebBaseConf() { name = tmp_monitor.Name };
                this.cacheMonitorConf.Add(tmp_config);
            }

            tmp_config.power = tmp_monitor.Power;
            tmp_config.max_request_per = tmp_monitor.Alarm_RequestsOrMem_usage;
            tmp_config.max_net_in_per = tmp_monitor.max_net_in_per;
            tmp_config.max_net_out_per = tmp_monitor.max_net_out_per;
            tmp_config.alarm_method = tmp_monitor.alarm_method;
        }

        /// <summary>
        /// 重新排序
        /// </summary>
        private void SortRows()
        {
            // With fewer than two rows nothing is sorted or copied.
            if (this.cacheSource == null || this.cacheSource.Count <= 1)
            {
                return;
            }
            // The column picks the primary key, and any unlisted column sorts by Name.
            switch (this.SortColumnID)
            {
                case eShortColumn.PV:
                    if (this.SortDesc)
                    {
                        this.cacheSource = this.cacheSource.OrderByDescending(A => A.today_pv).ToList();
                    }
                    else
                    {
                        this.cacheSource = this.cacheSource.OrderBy(A => A.today_pv).ToList();
                    }
                    break;
                case eShortColumn.Request:
                    if (this.SortDesc)
                    {
                        this.cacheSource = this.cacheSource.OrderByDescending(A => A.request_per).ToList();
                    }
                    else
                    {
                        this.cacheSource = this.cacheSource.OrderBy(A => A.request_per).ToList();
                    }
                    break;
                case eShortColumn.NetFlowIn:
                    if (this.SortDesc)
                    {
                        this.cacheSource = this.cacheSource.OrderByDescending(A => A.net_in_per).ToList();
                    }
                    else
                    {
                        this.cacheSource = this.cacheSource.OrderBy(A => A.net_in_per).ToList();
                    }
                    break;
                case eShortColumn.NetFlowInTotal:
                    if (this.SortDesc)
                    {
                        this.cacheSource = this.cacheSource.OrderByDescending(A => A.net_in_total).ToList();
                    }
                    else
                    {
                        this.cacheSource = this.cacheSource.OrderBy(A => A.net_in_total).ToList();
                    }
                    break;
                case eShortColumn.NetFlowOut:
                    if (this.SortDesc)
                    {
                        this.cacheSource = this.cacheSource.OrderByDescending(A => A.net_out_per).ToList();
                    }
                    else
                    {
                        this.cacheSource = this.cacheSource.OrderBy(A => A.net_out_per).ToList();
                    }
                    break;
                case eShortColumn.NetFlowOutTotal:
                    if (this.SortDesc)
                    {
                        this.cacheSource = this.cacheSource.OrderByDescending(A => A.net_out_total).ToList();
                    }
                    else
                    {
                        this.cacheSource = this.cacheSource.OrderBy(A => A.net_out_total).ToList();
                    }
                    break;
                default:
                    if (this.SortDesc)
                    {
                        this.cacheSource = this.cacheSource.OrderByDescending(A => A.Name).ToList();
                    }
                    else
                    {
                        this.cacheSource = this.cacheSource.OrderBy(A => A.Name).ToList();
                    }
                    break;
            }
            // LINQ's OrderByDescending is stable, so flow rows come first and each group keeps the
            // column order. For example, PV order B(300, non-flow), A(200, flow) becomes A, B.
            cacheSource = cacheSource.OrderByDescending(A => A.IsFlow).ToList();

            // The JSON round-trip gives cacheSource new row objects. Any row held elsewhere, such
            // as a sender in SaveConfig2, no longer refers to the cached one.
            cacheSource = JsonHelper.JsonCopy<List<CommSiteMonitor>>(cacheSource);
        }

        /// <summary>
        /// 重置站点列表
        /// </summary>
        private void ResetBindSource()
        {
            if (this.Source == null || this.cacheSource == null)
            {
                return;
            }
            // Extra bound rows are dropped from the end first, so Source is never longer than
            // cacheSource.
            if (this.Source.Count > this.cacheSource.Count)
            {
                for (int i = this.Source.Count - 1; i >= this.cacheSource.Count; i--)
                {
                    this.Source.RemoveAt(i);
                }
            }
            // Joining a one-element array returns that element, so this compares the two JSON
            // texts. When they are equal, no fields are copied and OnSourceChange is not raised.
            if (string.Join(",", new string[] { JsonHelper.ToJsonString(this.Source) }) == string.Join(",", new string[] { JsonHelper.ToJsonString(this.cacheSource) }))
            {
                return;
            }

            // Existing bound rows are updated field by field instead of being replaced, and
            // missing rows are appended as JSON copies. Source therefore never holds the cached
            // objects themselves.
            for (int i = 0; i < this.cacheSource.Count; i++)
            {
                if (this.Source.Count <= i)
                {
                    this.Source.Add(JsonHelper.JsonCopy<CommSiteMonitor>(this.cacheSource[i]));
                }
                else
                {
                    this.Source[i].Name = this.cacheSource[i].Name;
                    this.Source[i].IsHasConfig = this.cacheSource[i].IsHasConfig;
                    this.Source[i].IsFlow = this.cacheSource[i].IsFlow;
                    this.Source[i].IsPay = this.cacheSource[i].IsPay;
                    this.Source[i].Power = this.cacheSource[i].Power;
                    this.Source[i].request_per = this.cacheSource[i].request_per;
                    this.Source[i].Alarm_RequestsOrMem_usage = this.cacheSource[i].Alarm_RequestsOrMem_usage;

                    this.Source[i].net_in_per = this.cacheSource[i].net_in_per;
                    this.Source[i].net_in_total = this.cacheSource[i].net_in_total;
                    this.Source[i].max_net_in_per = this.cacheSource[i].max_net_in_per;

                    this.Source[i].net_out_per = this.cacheSource[i].net_out_per;
                    this.Source[i].net_out_total = this.cacheSource[i].net_out_total;
                    this.Source[i].max_net_out_per = this.cacheSource[i].max_net_out_per;

                    this.Source[i].today_pv = this.cacheSource[i].today_pv;
                    this.Source[i].alarm_method = this.cacheSource[i].alarm_method;

                    this.Source[i].Tag = this.cacheSource[i].Tag;
                }
            }

            // The event is raised only after an actual change, with the bound collection as its
            // argument.
            if (this.OnSourceChange != null)
            {
                this.OnSourceChange(this.Source);
            }
        }

        /// <summary>
        /// 重置连接配置
        /// </summary>
        private void ResetConnectSource()
        {
            // Copies all three connection fields. Loading uses this, and the timer completion
            // copies only Connections.
            this.ConnectSource.Alarm_Power = this.cacheConnect.Alarm_Power;
            this.ConnectSource.Connections = this.cacheConnect.Connections;
            this.ConnectSource.Max_Connections = this.cacheConnect.Max_Connections;
        }

        /// <summary>
        /// 获取完整的站点名
        /// </summary>
        private string GetFullSiteName(WebSiteInfo param)
        {
            if (param == null)
            {
                return String.Empty;
            }
            // Port "80" gives the bare name. Other ports are appended unless the name already
            // contains ":". For example, "shop" on "8080" becomes "shop:8080", and "shop:81" is
            // returned unchanged.
            if (param.Port == "80")
            {
                return param.SiteName;
            }
            else
            {
                if (param.SiteName.IndexOf(":") != -1)
                {
                    return param.SiteName;
                }
                return String.Format("{0}:{1}", param.SiteName, param.Port);
            }
        }

        /// <summary>
        /// 全局加载样式
        /// </summary>
        private void ShowMaskEx()
        {
            // The mask is shown on the main view model of the same machine, with SubMask marking
            // that this view requested it.
            MainViewModel mainView = DialogViewModel.CreateViewModel(this.MachineId, typeof(MainViewModel)) as MainViewModel;
            if (mainView == null)
            {
                return;
            }
            mainView.SubMask = true;
            mainView.ShowMaskEx();
        }

        /// <summary>
        /// 移除状态加载
        /// </summary>
        private void RemoveMaskEx()
        {
            // Clears SubMask and removes the mask that ShowMaskEx put on the same machine's main
            // view model.
            MainViewModel mainView = DialogViewModel.CreateViewModel(this.MachineId, typeof(MainViewModel)) as MainViewModel;
            if (mainView == null)
            {
                return;
            }
            mainView.SubMask = false;
            mainView.RemoveMaskEx();
        }

        /// <summary>
        /// 销毁视图模型
        /// </summary>
        public override void Dispose()
        {
            // Unregistering first stops rights messages for this instance. The suspension makes a
            // tick that is already running return, and nulling the timer stops a pending
            // completion from restarting it.
            IMessengerEx.Unregister(this.MachineId, this, eNotifyType.FuncRightsChangedNotify);

            this.IsSuppend = true;
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Dispose();
                this.timer = null;
            }
            if (this.cacheSource != null)
            {
                this.cacheSource.Clear();
            }
            if (this.Source != null)
            {
                this.Source.Clear();
            }
            base.Dispose();
        }
        #endregion
    }
}
