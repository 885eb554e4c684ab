using DormeDor.Monitor.SystemEx;
using JRpc.SystemResourcesAnomalyDetection;
using PC.Common;
using Xunit;
using MonitorCPUViewModel = DormeDor.Monitor.SystemEx.MonitorCPUViewModel;
using MonitorMemoryViewModel = DormeDor.Monitor.SystemEx.MonitorMemoryViewModel;
using MonitorNetworkViewModel = DormeDor.Monitor.SystemEx.MonitorNetworkViewModel;

namespace DormeDor.Tests
{
    /// <summary>
    /// System monitoring (007) jobs that run without WPF: the part's own alarm view models save to the
    /// stand-in agent of a loopback host, read back with the agent's own get calls. What the view
    /// models do on the UI dispatcher (copying the answer into the bound config, reverting a failed
    /// save, the disk tab) is checked by reading.
    /// </summary>
    public class MonitorSystemTests
    {
        /// <summary>
        /// Each test class uses its own machine id, so cached view models and server entries of
        /// other classes stay apart.
        /// </summary>
        private const string MachineId = "m-monitor-system";

        public MonitorSystemTests()
        {
            // xUnit builds a new instance for every test, so this runs before each one.
            MonitorTestHost.Ensure(MachineId);
        }

        [Fact]
        public void CpuAlarm_EditedSettingsAreSavedAndReadBack()
        {
            var vm = new MonitorCPUViewModel(MachineId);
            vm.CPUConfig.max_used = 85;
            vm.CPUConfig.duration = 300;

            vm.SaveCommand.Execute("1");

            // The save is answered on another thread, so the value is polled until the edit shows
            // up, not read once.
            var saved = MonitorTestHost.Until(() => CpuConf(), c => c.max_used == 85);
            // alarm_method and power are not edited here; the tuple pins what the save sends for
            // them alongside the edits.
            Assert.Equal((85u, 300u, 7u, false), (saved.max_used, saved.duration, saved.alarm_method, saved.power));
        }

        [Fact]
        public void CpuAlarm_UnchangedEditIsNotSent_PowerSwitchIsSavedAtOnce()
        {
            // The server is seeded with known values before the view model is built, so a save
            // that should not happen would show as a change.
            Rpc().call_set_cpu_conf_info_async(MonitorTestHost.Hids, new CpuAlarmConfig { max_used = 33, duration = 30, alarm_method = 1 });
            // Waiting for the seed to be readable keeps it from landing after the checks below.
            MonitorTestHost.Until(() => CpuConf(), c => c.max_used == 33);
            var vm = new MonitorCPUViewModel(MachineId);

            vm.SaveCommand.Execute("1");
            // No call is expected, so there is no answer to wait for; the pause lets a wrongly
            // sent save arrive before the read.
            Thread.Sleep(100);
            Assert.Equal(33u, CpuConf().max_used);

            // "0" sends the power switch at once, even though nothing else was edited.
            vm.SaveCommand.Execute("0");
            var saved = MonitorTestHost.Until(() => CpuConf(), c => c.power);
            // The power save carries the view model's current thresholds along with it.
            Assert.Equal(vm.CPUConfig.max_used, saved.max_used);
            // The bound config keeps power off: copying the answer into it runs on the UI
            // dispatcher, which these tests do not drive.
            Assert.False(vm.CPUConfig.power);
        }

        [Fact]
        public void MemoryAlarm_EditedSettingsAreSavedAndReadBack()
        {
            var vm = new MonitorMemoryViewModel(MachineId);
            vm.MemoryConfig.max_used = 91;

            vm.SaveCommand.Execute("1");

            var saved = MonitorTestHost.Until(() => MemConf(), c => c.max_used == 91);
            // Only max_used was edited; the unedited duration saved with it must read back as 900.
            Assert.Equal(900u, saved.duration);
        }

        [Fact]
        public void NetworkAlarm_ThresholdsAreSaved_IntervalOnlyEditIsNot()
        {
            var vm = new MonitorNetworkViewModel(MachineId);
            // An edit to the interval alone does not count as a change, so no save is sent.
            vm.NetConfig.alarm_interval = 99;
            vm.SaveCommand.Execute("1");
            Thread.Sleep(100);
            Assert.NotEqual(99u, NetConf().alarm_interval);

            vm.NetConfig.up_threshold = 40;
            vm.NetConfig.down_threshold = 20;
            vm.SaveCommand.Execute("1");

            var saved = MonitorTestHost.Until(() => NetConf(), c => c.up_threshold == 40);
            // Once a threshold changes, the save carries the earlier interval edit (99) with it.
            Assert.Equal((20u, 99u), (saved.down_threshold, saved.alarm_interval));
        }

        [Fact]
        public void Save_RaisesTheMachinesMask()
        {
            // Dropping the cached MainViewModel first means the one read below is the one the save
            // reached, with no mask left over from another test.
            DialogViewModel.ClearViewModel(MachineId, typeof(MainViewModel));
            var vm = new MonitorMemoryViewModel(MachineId);
            vm.MemoryConfig.max_used = 12;

            vm.SaveCommand.Execute("1");

            var main = DialogViewModel.GetViewModel(MachineId, typeof(MainViewModel)) as MainViewModel;
            // The mask is checked right after Execute, with no wait, so it must be raised before
            // the agent answers.
            Assert.True(main.ShowMask);
        }

        private static SystemResourcesAnomalyDetection Rpc() { return new SystemResourcesAnomalyDetection(); }

        private static CpuAlarmConfig CpuConf()
        {
            // Each read uses a fresh proxy: its handlers close over a wait that is disposed when
            // Get returns, and an older handler firing on that disposed wait would throw.
            var rpc = Rpc();
            return MonitorTestHost.Get<CpuAlarmConfig>(set => rpc.get_cpu_conf_info += (c, ec, p) => set(c), done => rpc.get_cpu_conf_info_end += (ec, p) => done(), () => rpc.call_get_cpu_conf_info_async(MonitorTestHost.Hids));
        }

        private static MemAlarmConfig MemConf()
        {
            var rpc = Rpc();
            return MonitorTestHost.Get<MemAlarmConfig>(set => rpc.get_mem_conf_info += (c, ec, p) => set(c), done => rpc.get_mem_conf_info_end += (ec, p) => done(), () => rpc.call_get_mem_conf_info_async(MonitorTestHost.Hids));
        }

        private static NetAlarmConfig NetConf()
        {
            var rpc = Rpc();
            return MonitorTestHost.Get<NetAlarmConfig>(set => rpc.get_net_conf_info += (c, ec, p) => set(c), done => rpc.get_net_conf_info_end += (ec, p) => done(), () => rpc.call_get_net_conf_info_async(MonitorTestHost.Hids));
        }
    }

    /// <summary>
    /// A machine logged in to the loopback host (as the single login lists it) and waiting for the
    /// stand-in agent's answers.
    /// </summary>
    internal static class MonitorTestHost
    {
        /// <summary>
        /// This matches the ip and Port that Ensure lists, so the tests read from the same host the
        /// view models save to.
        /// </summary>
        public static readonly string[] Hids = { "tcp:localhost:5555" };

        public static void Ensure(string machineId)
        {
            PCCommonSetup.Ensure();
            // In single login mode, hids are built from the listed server's ip and port.
            Resource.LoginMode = eLoginMode.Single;
            // Ensure runs before every test; the check keeps one server entry for each machine id.
            if (MainSingleViewModel.getServerByKey(machineId) == null)
            {
                MainSingleViewModel.getAllServers().Add(new MachineInfo { newMachineId = machineId, name = machineId, ip = "localhost", Port = 5555 });
            }
        }

        /// <summary>Runs an async get and returns its item once the end event came.</summary>
        public static T Get<T>(Action<Action<T>> onItem, Action<Action> onEnd, Action call)
        {
            T result = default(T);
            using (var done = new ManualResetEventSlim())
            {
                // Both handlers are attached before the call, because the answer can arrive on
                // another thread as soon as the call is made.
                onItem(r => result = r);
                onEnd(() => done.Set());
                call();
                // The 5 s limit turns a missing end event into a failed test instead of a hang.
                Assert.True(done.Wait(5000));
            }
            // If the end event arrives with no item, this returns default(T), which is null for
            // the config classes; Until treats null as not yet.
            return result;
        }

        /// <summary>Reads until the value passes the check (a save is answered on another thread).</summary>
        public static T Until<T>(Func<T> read, Func<T, bool> check)
        {
            T v = read();
            // Up to 100 retries, 20 ms apart: about 2 s plus the time the reads take.
            for (int i = 0; i < 100 && (v == null || !check(v)); i++)
            {
                Thread.Sleep(20);
                v = read();
            }
            // Fails with the last value read if the check never passed.
            Assert.True(v != null && check(v));
            return v;
        }
    }
}
