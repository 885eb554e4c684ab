using System.Reflection;
using DormeDor.ToolBox.OptLeak;
using JRpc;
using JRpc.Vulfix;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// Patch scan and fix (011) through MainViewModel's steps against the stand-in agent. Its
    /// constructor and the steps that post to the Dispatcher need WPF, so it is made by
    /// AgentCalls.NewVm and the steps between those posts are run by name.
    /// </summary>
    public class OptLeakTests : IDisposable
    {
        private static readonly string[] ScanHids = { "tcp:localhost:5555" };

        public OptLeakTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        public void Dispose()
        {
            AgentCalls.Release();
        }

        [Fact]
        public void Scan_ShowsHighLevelPatchesCheckedAsHighRisk_AndTheRestAsOptional()
        {
            var vm = ScannedViewModel("m-scan", ScanHids);
            Assert.Equal(new uint[] { 5034768, 5036896 }, vm.Source.HighRiskLeak.SubItems.Select(A => A.nID).OrderBy(A => A));
            Assert.Equal(new uint[] { 5034441, 5035845, 5037771 }, vm.Source.OptionalLeak.SubItems.Select(A => A.nID).OrderBy(A => A));
            Assert.Equal((2, 2, 3, 0), (vm.Source.HighRiskLeak.Count, vm.Source.HighRiskLeak.CheckedCount, vm.Source.OptionalLeak.Count, vm.Source.OptionalLeak.CheckedCount));
        }

        [Fact]
        public void TickAll_PushesTheHeaderDown_AndRowsGiveTriStateHeaders()
        {
            var vm = NewMainViewModel("m-tick");
            foreach (uint id in new uint[] { 1, 2, 3 })
            {
                vm.Source.HighRiskLeak.SubItems.Add(new SysVulVO { nID = id, IsChecked = true });
            }

            vm.Source.HighRiskLeak.SubItems[0].IsChecked = false;
            AgentCalls.Invoke(vm, "setCheckItem", "2");
            Assert.Null(vm.Source.HighRiskLeak.IsAllChecked);
            Assert.Equal(2, vm.Source.HighRiskLeak.CheckedCount);

            AgentCalls.Invoke(vm, "setCheckItem", "0");
            Assert.Equal(2, vm.Source.HighRiskLeak.CheckedCount);

            vm.Source.HighRiskLeak.IsAllChecked = false;
            AgentCalls.Invoke(vm, "setCheckItem", "0");
            Assert.Equal(0, vm.Source.HighRiskLeak.CheckedCount);
            Assert.False(vm.Source.HighRiskLeak.IsAllChecked);
        }

        [Fact]
        public void Fix_SendsTheCheckedPatchesOldestFirst_ThenMovesThemToInstalled()
        {
            string machineId = AgentCalls.Login("127.0.0.1");
            var vm = ScannedViewModel(machineId, Resource.getHids(machineId));
            var ids = new uint[] { 5034441, 5035845 };
            vm.Source.OptionalLeak.SubItems.Where(A => ids.Contains(A.nID)).ToList().ForEach(A => A.IsChecked = true);

            AgentCalls.UpToWpf(() => AgentCalls.Invoke(vm, "FixedAllLeak", "1"));
            Assert.Equal(ids, vm.FixedSource.FixedItems.Select(A => A.nID));
            Assert.Same(vm.Source.OptionalLeak.SubItems.First(A => A.nID == ids[0]).Tag, vm.FixedSource.FixedItems[0].Tag);

            // Each call sends the head of the queue and its progress reaches the view model (the
            // end event, which sends the next one, posts to the Dispatcher).
            for (int i = 1; i <= ids.Length; i++)
            {
                AgentCalls.Invoke(vm, "repairVuls_async");
                AgentCalls.WaitFor(() => vm.FixedSource.ProgressValue == 2 * i);
            }
            Assert.Empty(vm.FixedSource.FixedItems);
            Assert.Equal(ids, vm.FixedSource.FixedIds);
            Assert.All(vm.FixedSource.OptionalLeak.SubItems, A => Assert.Equal("修复完成", A.StateDesc));

            AgentCalls.UpToWpf(() => AgentCalls.Invoke(vm, "tmp_vulfix_repairVuls_completed"));
            Assert.Equal(2, vm.FixedSource.FixedSuccessCount);
            Assert.DoesNotContain(vm.Source.OptionalLeak.SubItems, A => ids.Contains(A.nID));
            Assert.Equal(ids, vm.Source.InstalledLeak.SubItems.Select(A => A.nID).OrderBy(A => A));
        }

        [Fact]
        public void Ignore_ListsAnUncheckedCopy_WhichTickedInTheManagerEnablesCancelIgnore()
        {
            var vm = ScannedViewModel("m-ignore", ScanHids);
            var row = vm.Source.OptionalLeak.SubItems.Single(A => A.nID == 5037771);
            row.IsChecked = true;
            // What IgnItem does once the agent has ignored the patch.
            AgentCalls.Invoke(vm, "AddIgnItem", row);
            var ignored = vm.Source.IgnoreLeak.SubItems.Single();
            Assert.Same(row.Tag, ignored.Tag);
            Assert.False(ignored.IsChecked);
            Assert.Equal("已忽略(1个)", vm.Source.IgnoreLeak.Display);

            var manage = new LeakManageViewModel(vm.MachineId) { Source = vm.Source };
            bool asked = false;
            manage.CancelIgnoreCommand.CanExecuteChanged += (s, e) => asked = true;
            Assert.False(manage.CancelIgnoreCommand.CanExecute(null));
            ignored.IsChecked = true;
            manage.CheckItemCommand.Execute(ignored);
            Assert.True(manage.Source.IgnoreLeak.IsAllChecked);
            Assert.True(asked && manage.CancelIgnoreCommand.CanExecute(null));
        }

        /// <summary>
        /// A view model showing the host's pending patches, split as tmp_vulfix_getSysVuls splits
        /// them before it posts each part to the Dispatcher.
        /// </summary>
        private static MainViewModel ScannedViewModel(string machineId, string[] hids)
        {
            var rows = new List<SysVulVO>();
            var f = new Vulfix();
            f.getSysVuls += (vuls, ec, up) => rows.AddRange(vuls.Select(Helper.ConvertEx));
            Assert.True(AgentCalls.Run(end => { f.getSysVuls_end += (ec, up) => end(ec); f.call_getSysVuls_async(hids); }));
            var vm = NewMainViewModel(machineId);
            AgentCalls.Invoke(vm, "tmp_vulfix_showSysVuls", rows.Where(A => A.IsChecked).ToList());
            AgentCalls.Invoke(vm, "tmp_vulfix_showSysVuls2", rows.Where(A => !A.IsChecked).ToList());
            return vm;
        }

        /// <summary>
        /// The groups as the constructor sets them up.
        /// </summary>
        private static MainViewModel NewMainViewModel(string machineId)
        {
            var vm = AgentCalls.NewVm<MainViewModel>(machineId);
            vm.Source = new SysLeakVO();
            foreach (var name in new[] { "HighRiskLeak", "OptionalLeak", "ExpiredLeak", "IgnoreLeak", "InstalledLeak", "TimeoutLeak" })
            {
                typeof(SysLeakVO).GetProperty(name).SetValue(vm.Source, new LeakItemVO { SubItems = new() });
            }
            return vm;
        }
    }

    /// <summary>
    /// Single-mode login to a stand-in agent (as the login window does) and waits for calls.
    /// </summary>
    internal static class AgentCalls
    {
        private static readonly List<MainSingleViewModel> logins = new List<MainSingleViewModel>();

        /// <summary>
        /// Logs in to a host of stubs/JRpc/agent_hosts.json and gives its machine id once the server
        /// is listed online (the rest of the login waits for the WPF dispatcher). Connect takes a
        /// mutex per address owned by the calling thread, so it runs on a thread of its own.
        /// </summary>
        public static string Login(string host)
        {
            var (user, pwd, again) = host == "127.0.0.1" ? ("admin", "Admin@123", "") : ("root", "Linux@123", "Again@123");
            var vm = MainSingleViewModel.CreateInstance(host);
            var starter = new Thread(() => vm.Connect(new[] { "tcp:" + host + ":5555" }, user, pwd, again));
            starter.Start();
            starter.Join();
            logins.Add(vm);
            WaitFor(() => MainSingleViewModel.getAllServers().Any(A => A == vm.LoginMachine && A.onlineStatus == 1));
            return vm.MachineId;
        }

        /// <summary>
        /// Logs out of every host Login reached.
        /// </summary>
        public static void Release()
        {
            logins.ForEach(A => A.Release());
            logins.Clear();
        }

        /// <summary>
        /// A view model whose constructor is not run (constructors that read the menu catalogue
        /// need WPF: FuncMeunVO holds a Visibility), with its machine id set.
        /// </summary>
        public static T NewVm<T>(string machineId) where T : DialogViewModel
        {
            var vm = (T)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(T));
            typeof(DialogViewModel).GetProperty("MachineId").SetValue(vm, machineId);
            return vm;
        }

        /// <summary>
        /// Runs a non-public step of a view model by name; what it throws is thrown as is.
        /// </summary>
        public static void Invoke(object vm, string method, params object[] args)
        {
            try
            {
                vm.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vm, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Runs a step of a view model up to the point where it needs WPF (its UIState setter or
        /// Dispatcher, which cannot load here); what it did before that stays.
        /// </summary>
        public static void UpToWpf(Action step)
        {
            var e = Record.Exception(step);
            Assert.True(e == null || e is MissingMethodException || e is FileNotFoundException, e?.ToString());
        }

        /// <summary>
        /// Starts a call whose end event is handed to end; true when it succeeded.
        /// </summary>
        public static bool Run(Action<Action<ECR>> start)
        {
            var tcs = new TaskCompletionSource<ECR>();
            start(A => tcs.TrySetResult(A));
            Assert.True(tcs.Task.Wait(5000));
            return tcs.Task.Result;
        }

        public static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Thread.Sleep(10);
            }
        }
    }
}
