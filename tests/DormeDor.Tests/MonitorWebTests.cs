using DormeDor.Monitor.Web;
using JRpc.WebServerMonitor;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// Web monitoring (008) jobs that run without WPF: the part's own view models save to the stand-in
    /// agent of a loopback host (read back with the agent's own get calls) and sort their rows. What
    /// they do on the UI dispatcher (loading, the pay query, switching all sites in batches,
    /// reverting a failed save) is checked by reading.
    /// </summary>
    public class MonitorWebTests
    {
        private const string MachineId = "m-monitor-web";
        /// <summary>
        /// The connections get takes the server type as a uint.
        /// </summary>
        private const uint IisMode = (uint)eWebserverType.IIS;

        public MonitorWebTests()
        {
            MonitorTestHost.Ensure(MachineId);
        }

        [Fact]
        public void TrafficFeatureResult_ReachesTheOtherSiteViewsOfTheMachine()
        {
            // The view model starts with a nonzero code, so any copy of the message shows as a
            // change.
            var vm = new MonitorApacheViewModel(MachineId) { PayResult = new HttpsResult { errorcode = "28" } };

            // This result is for another pay code and must leave the view model's result as it
            // was.
            IMessengerEx.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, new RightsNotifyVO { PayCode = ePayCode.pc_resourcemonitoring, PayResult = new HttpsResult { errorcode = "0" } }, MachineId), eNotifyType.FuncRightsChangedNotify);
            Assert.Equal("28", vm.PayResult.errorcode);

            // Only a result for ZhanDianLiuLiang is taken over, including its message text.
            IMessengerEx.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, new RightsNotifyVO { PayCode = ePayCode.ZhanDianLiuLiang, PayResult = new HttpsResult { errorcode = "0", errormeg = "您已开通此功能，" } }, MachineId), eNotifyType.FuncRightsChangedNotify);
            Assert.Equal(("0", "您已开通此功能，"), (vm.PayResult.errorcode, vm.PayResult.errormeg));
            vm.Dispose();
        }

        [Fact]
        public void Sites_AreSortedByTheClickedColumn_TrafficSitesFirst()
        {
            var vm = new SitesVM(MachineId);
            // The rows are: a (pv 5, req 9, out 1, flow), b (pv 7, req 1, out 3, flow), c (pv 9,
            // req 5, out 2, no flow).
            vm.Cache.AddRange(new[]
            {
                new CommSiteMonitor { Name = "a", today_pv = 5, request_per = 9, net_out_total = 1, IsFlow = true },
                new CommSiteMonitor { Name = "b", today_pv = 7, request_per = 1, net_out_total = 3, IsFlow = true },
                new CommSiteMonitor { Name = "c", today_pv = 9, request_per = 5, net_out_total = 2, IsFlow = false },
            });

            // false sorts ascending: b (1) before a (9). c comes last although 5 < 9, because
            // traffic sites always come first.
            vm.SortRows(eShortColumn.Request, false);
            Assert.Equal(new[] { "b", "a", "c" }, vm.Source.Select(A => A.Name));

            // true sorts descending: b (3) before a (1), with c still last.
            vm.SortRows(eShortColumn.NetFlowOutTotal, true);
            Assert.Equal(new[] { "b", "a", "c" }, vm.Source.Select(A => A.Name));

            // Ascending PV puts a (5) before b (7); c (9) stays behind both.
            vm.SortRows(eShortColumn.PV, false);
            Assert.Equal(new[] { "a", "b", "c" }, vm.Source.Select(A => A.Name));
        }

        [Fact]
        public void SwitchAllState_FollowsTheSites()
        {
            var vm = new SitesVM(MachineId);
            // With no sites, the all-switch is undetermined (null), not off.
            vm.SetAllChecked();
            Assert.Null(vm.IsAllChecked);

            vm.Cache.Add(new CommSiteMonitor { Name = "a", Power = true });
            vm.SetAllChecked();
            Assert.True(vm.IsAllChecked);

            vm.Cache.Add(new CommSiteMonitor { Name = "b", Power = false });
            vm.SetAllChecked();
            // A mix of on and off sites gives null again.
            Assert.Null(vm.IsAllChecked);
        }

        [Fact]
        public void SiteDefaults_HaveNoTrafficThresholdsUnlessTheTrafficFeatureIsPaid()
        {
            var vm = new SitesVM(MachineId) { PayResult = new HttpsResult { errorcode = "28" } };
            var site = new CommSiteMonitor { Name = "a" };
            vm.Defaults(site);
            // Without the paid feature, both traffic thresholds are 0.
            Assert.Equal((50u, 0u, 0u, 7u), (site.Alarm_RequestsOrMem_usage, site.max_net_in_per, site.max_net_out_per, site.alarm_method));

            // The pay code is read when the defaults are set, not when the view model is built.
            vm.PayResult.errorcode = "0";
            var paid = new CommSiteMonitor { Name = "b" };
            vm.Defaults(paid);
            // 1048576 is 1024 × 1024.
            Assert.Equal(1048576u, paid.max_net_out_per);
        }

        [Fact]
        public void ConnectionAlarm_CancelRestoresTheLoadedLimit_SaveIsStored()
        {
            var vm = new MonitorIISViewModel(MachineId);
            vm.ConnectSource.Max_Connections = 5;
            vm.ConnectSource.Alarm_Power = true;
            // Cancel drops both edits and puts back the loaded limit (120) with the alarm off.
            vm.CancelConnectCommand.Execute(null);
            Assert.Equal((120u, false), (vm.ConnectSource.Max_Connections, vm.ConnectSource.Alarm_Power));

            vm.ConnectSource.Alarm_Power = true;
            vm.ConnectSource.Max_Connections = 300;
            vm.SaveConnectCommand.Execute(null);
            // The get answers the limit and the switch as a pair; the switch reads back as 1 when
            // on.
            Assert.Equal((300u, 1u), MonitorTestHost.Until(() => AlarmConnections(), c => c.Item1 == 300));
        }

        [Fact]
        public void AppPoolAlarm_IsSaved_PoolsSortByCpuAndMemory()
        {
            var vm = new PoolsVM(MachineId);
            // The pool row to save is the command parameter.
            vm.SaveCommand.Execute(new IISPoolMonitor { Name = "pool-a", IsHasConfig = true, Power = true, max_cpu_usage = 80, max_mem_used = 1024, alarm_method = 7 });
            // PoolConf returns null until the pool is listed; Until treats that as not yet.
            var saved = MonitorTestHost.Until(() => PoolConf("pool-a"), c => c.power);
            Assert.Equal((80u, 1024L), (saved.max_cpu_usage, saved.max_mem_used));

            vm.Cache.AddRange(new[]
            {
                new IISPoolMonitor { Name = "x", cpu_usage = 1, mem_used = 30 },
                new IISPoolMonitor { Name = "y", cpu_usage = 9, mem_used = 10 },
                new IISPoolMonitor { Name = "z", cpu_usage = 5, mem_used = 20 },
            });
            // As with sites, true sorts descending: y (9), z (5), x (1).
            vm.SortRows(eShortColumn.CPU_Use, true);
            Assert.Equal(new[] { "y", "z", "x" }, vm.Source.Select(A => A.Name));
            // false sorts ascending by memory: y (10), z (20), x (30).
            vm.SortRows(eShortColumn.Memory_Use, false);
            Assert.Equal(new[] { "y", "z", "x" }, vm.Source.Select(A => A.Name));
        }

        /// <summary>The IIS sites view model with its cached rows in reach.</summary>
        private class SitesVM : MonitorIISViewModel
        {
            public SitesVM(string machineId) : base(machineId) { }
            /// <summary>
            /// Rows are put straight into the cache, so SortRows and SetIsAllChecked work without a
            /// load from the agent.
            /// </summary>
            public List<CommSiteMonitor> Cache { get { return this.cacheSource; } }
            public void SetAllChecked() { this.SetIsAllChecked(); }
            public void Defaults(CommSiteMonitor site) { this.SetDefaultCommonConfig(site); }
        }

        private class PoolsVM : MonitorAppPoolViewModel
        {
            public PoolsVM(string machineId) : base(machineId) { }
            public List<IISPoolMonitor> Cache { get { return this.cacheSource; } }
        }

        private static MonitorIIsAppPoolConf PoolConf(string name)
        {
            var rpc = new WebServerMonitor();
            var all = MonitorTestHost.Get<MonitorIIsAppPoolConf[]>(set => rpc.get_iis_app_pool_alarm_config += (c, ec, u) => set(c), done => rpc.get_iis_app_pool_alarm_config_end += (ec, u) => done(), () => rpc.call_get_iis_app_pool_alarm_config_async(MonitorTestHost.Hids));
            // An end event with no item leaves all null.
            return all?.FirstOrDefault(A => A.name == name);
        }

        private static (uint, uint) AlarmConnections()
        {
            var rpc = new WebServerMonitor();
            // The two values are packed into one tuple, because Get takes one item.
            return MonitorTestHost.Get<(uint, uint)>(set => rpc.get_websites_alarm_connections += (c, p, ec, u) => set((c, p)), done => rpc.get_websites_alarm_connections_end += (ec, u) => done(), () => rpc.call_get_websites_alarm_connections_async(MonitorTestHost.Hids, IisMode));
        }
    }
}
