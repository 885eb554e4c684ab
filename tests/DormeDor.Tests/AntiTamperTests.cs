using System.Reflection;
using DormeDor.Web.AntiTamper;
using JRpc.AsveSecModelControl;
using PC.Common;
using Xunit;
using AntiTamperViewModel = DormeDor.Web.AntiTamper.MainViewModel;
using FileMonitorViewModel = DormeDor.Web.AntiTamperFileMonitor.MainViewModel;

namespace DormeDor.Tests
{
    /// <summary>
    /// File anti-tamper (012) and file monitoring and protection (013) through their view models
    /// against the stand-in agent. The list screens' constructors need WPF (see AgentCalls.NewVm); steps
    /// whose callbacks need the Dispatcher are checked by what reached the agent.
    /// </summary>
    public class AntiTamperTests : IDisposable
    {
        public AntiTamperTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        public void Dispose()
        {
            AgentCalls.Release();
        }

        [Fact]
        public void EditDialog_SavesThePathOfEachMode_AndEditKeepsThePath()
        {
            var plain = new WebAntiEditViewModel("m-edit");
            Assert.False(plain.SaveCommand.CanExecute(null));
            plain.item2.WebAntiPath = "/var/www/site/*";
            plain.SaveCommand.Execute(null);
            Assert.Equal(("/var/www/site/*", true, (bool?)true), (plain.item.WebAntiPath, plain.item.IsFolder, plain.DialogResult));

            // Sub-paths typed into the advanced list are kept (the view adds them as Data rows).
            var advanced = new WebAntiEditViewModel("m-edit") { isAdvancedSetting = true };
            advanced.item3.WebAntiPath = "/var/www/site/*";
            advanced.ItemSource.Add(new ListBoxItemExVO { type = eColumnType.Data, item = "/var/www/site/cache/*" });
            advanced.SaveCommand.Execute(null);
            Assert.Equal(new[] { "/var/www/site/cache/*" }, advanced.item.SubItems);

            var edit = new WebAntiEditViewModel("m-edit") { EditMode = true, item = new WebAntiTamperInfoVO { WebAntiPath = "/var/www/a.php" } };
            Assert.True(edit.SaveCommand.CanExecute(null));
            edit.SaveCommand.Execute(null);
            Assert.Equal(("/var/www/a.php", false), (edit.item.WebAntiPath, edit.item.IsFolder));
        }

        [Fact]
        public void Rule_Added_IsListedWithItsFlagsAndRights_ThenDeleted()
        {
            string machineId = AgentCalls.Login("linuxhost");
            string[] hids = Resource.getHids(machineId);
            var rule = new WebAntiTamperNewInfo { protect_path = "/data/upload/*", is_open = false, is_allow_create = true, except_path = new[] { "/data/upload/tmp/*" }, reserve3 = "warn,read,write" };
            var ctrl = new AsveSecModelControl();
            Assert.True(AgentCalls.Run(end => { ctrl.add_anti_tamper_new_rule_end += (ec, up) => end(ec); ctrl.call_add_anti_tamper_new_rule_async(hids, rule); }));

            var row = Listed(machineId).ItemsSource.Single(A => A.WebAntiPath == rule.protect_path);
            Assert.Equal(("自定义路径", "[受监控路径]", true, false, true), (row.SiteHost, row.Desc, row.AllowCreate, row.AllowDel, row.IsFolder));
            Assert.True(row.RightRead && row.RightWrite && !row.RightDel);
            Assert.Equal(rule.except_path, row.SubItems);

            var del = new AsveSecModelControl();
            Assert.True(AgentCalls.Run(end => { del.del_anti_tamper_rule_end += (ec, up) => end(ec); del.call_del_anti_tamper_rule_async(hids, row.WebAntiPath); }));
            Assert.DoesNotContain(Listed(machineId).ItemsSource, A => A.WebAntiPath == rule.protect_path);
        }

        [Theory]
        [InlineData(typeof(AntiTamperViewModel), 3u)]
        [InlineData(typeof(FileMonitorViewModel), 4u)]
        public void ZoneSwitch_TurnsTheScreensZoneOnAndOff(Type type, uint zone)
        {
            string machineId = AgentCalls.Login("linuxhost");
            var vm = ZoneViewModel(type, machineId, zone);

            vm.Power = true;
            Invoke(vm, "execute_Save", "99");
            AgentCalls.WaitFor(() => ZoneEnabled(Resource.getHids(machineId), zone));

            vm.Power = false;
            Invoke(vm, "execute_Save", "99");
            AgentCalls.WaitFor(() => !ZoneEnabled(Resource.getHids(machineId), zone));
        }

        [Fact]
        public void ZoneSwitch_RefusedByTheAgent_TurnsTheSwitchBack()
        {
            var vm = ZoneViewModel(typeof(AntiTamperViewModel), "m-not-connected", 3);
            vm.Power = true;
            Invoke(vm, "execute_Save", "99");
            AgentCalls.WaitFor(() => !vm.ShowMask);
            Assert.False(vm.Power);
        }

        [Fact]
        public void ExemptProcesses_AddAndDeleteTicked_KeptPerZone()
        {
            string machineId = AgentCalls.Login("linuxhost");
            string[] hids = Resource.getHids(machineId);
            var vm = new ExcepProcessViewModel(machineId, 4);
            vm.AddCommand.Execute("nginx");
            AgentCalls.WaitFor(() => Subjects(hids, 4).Contains("nginx"));
            Assert.DoesNotContain("nginx", Subjects(hids, 3));

            // The list as loaded; a name already listed (any case) is not sent again.
            vm.ItemsSource.Add(new CheckKeyValue { Key = "1", Value = "nginx" });
            vm.ItemsSource.Add(new CheckKeyValue { Key = "2", Value = "php-fpm" });
            vm.ShowMask = false;
            vm.AddCommand.Execute("NGINX");
            Assert.False(vm.ShowMask);

            vm.ItemsSource[0].IsChecked = true;
            vm.CheckBoxClickCommand.Execute("1");
            Assert.Null(vm.IsCheckedAll);
            vm.DeleteCommand.Execute("-1");
            AgentCalls.WaitFor(() => !Subjects(hids, 4).Contains("nginx"));
        }

        [Fact]
        public void Rights_ReadFromTheRuleText_SurviveTheJsonCopyAnEditWorksOn()
        {
            var vo = new WebAntiTamperInfoVO();
            vo.SetRight("integer|read,del;link");
            Assert.Equal("integer,read,del,link", vo.GetRight());

            var copy = JsonHelper.JsonCopy<WebAntiTamperInfoVO>(vo);
            Assert.Equal(vo.GetRight(), copy.GetRight());
            Assert.True(copy.RightDel && !copy.RightWrite);

            vo.SetRight("test");
            Assert.Equal("", vo.GetRight());
        }

        [Theory]
        [InlineData(@"C:\site\*", true)]
        [InlineData("/var/www/*", true)]
        [InlineData(@"C:\site\index.php", false)]
        [InlineData(@"\*", false)]
        public void IsFolder_MeansAPathEndingInSlashStar(string path, bool folder)
        {
            Assert.Equal(folder, path.IsFolder());
        }

        /// <summary>
        /// 013's rule list built from the agent's rules, as its Loaded step does.
        /// </summary>
        private static FileMonitorViewModel Listed(string machineId)
        {
            var rules = new List<WebAntiTamperNewInfo>();
            var ctrl = new AsveSecModelControl();
            ctrl.get_anti_tamper_new_rules += (r, ec, up) => rules.AddRange(r);
            Assert.True(AgentCalls.Run(end => { ctrl.get_anti_tamper_new_rules_end += (ec, up) => end(ec); ctrl.call_get_anti_tamper_new_rules_async(Resource.getHids(machineId)); }));

            var vm = AgentCalls.NewVm<FileMonitorViewModel>(machineId);
            typeof(FileMonitorViewModel).GetField("website_vm", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, WebSiteViewModel.CreateInstance(machineId));
            Invoke(vm, "exec_Loaded", rules);
            return vm;
        }

        private static DialogViewModel ZoneViewModel(Type type, string machineId, uint zone)
        {
            var vm = (DialogViewModel)typeof(AgentCalls).GetMethod("NewVm").MakeGenericMethod(type).Invoke(null, new object[] { machineId });
            typeof(DialogViewModel).GetProperty("SystemProtectID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, zone);
            return vm;
        }

        private static bool ZoneEnabled(string[] hids, uint zone)
        {
            bool enabled = false;
            var ctrl = new AsveSecModelControl();
            ctrl.query_zone_enable += (e, ec, up) => enabled = e;
            Assert.True(AgentCalls.Run(end => { ctrl.query_zone_enable_end += (ec, up) => end(ec); ctrl.call_query_zone_enable_async(hids, zone); }));
            return enabled;
        }

        private static List<string> Subjects(string[] hids, uint zone)
        {
            var subjects = new List<string>();
            var ctrl = new AsveSecModelControl();
            ctrl.query_subjects_in_zone += (s, ec, up) => subjects.AddRange(s);
            Assert.True(AgentCalls.Run(end => { ctrl.query_subjects_in_zone_end += (ec, up) => end(ec); ctrl.call_query_subjects_in_zone_async(hids, zone); }));
            return subjects;
        }

        private static void Invoke(object vm, string method, params object[] args)
        {
            vm.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vm, args);
        }
    }
}
