using System.Reflection;
using DormeDor.Web.AntiTamper;
using JRpc.AsveSecModelControl;
using PC.Common;
using Xunit;
using FileMonitorViewModel = DormeDor.Web.AntiTamperFileMonitor.MainViewModel;

namespace DormeDor.Tests
{
    /// <summary>
    /// File anti-tamper (012) and file monitoring and protection (013) through their view models
    /// against the stand-in agent. 013's constructor needs WPF (see AgentCalls.NewVm); steps whose
    /// callbacks need the Dispatcher are checked by what reached the agent.
    /// </summary>
    public class AntiTamperTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test and
        /// Dispose after it.
        /// </summary>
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
            // Save stays disabled until a path is typed.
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
            // In edit mode the path already on item enables Save without typing into item2 or
            // item3.
            Assert.True(edit.SaveCommand.CanExecute(null));
            edit.SaveCommand.Execute(null);
            Assert.Equal(("/var/www/a.php", false), (edit.item.WebAntiPath, edit.item.IsFolder));
        }

        [Fact]
        public void Rules_AreListedWithTheirSiteModeFlagsAndRights()
        {
            string machineId = AgentCalls.Login("linuxhost");
            // The rights in reserve3 come back as flags: "warn,read,write" gives RightRead and
            // RightWrite but not RightDel. is_open false and is_allow_create true give AllowDel
            // false and AllowCreate true.
            var rule = new WebAntiTamperNewInfo { protect_path = "/data/upload/*", is_open = false, is_allow_create = true, except_path = new[] { "/data/upload/tmp/*" }, reserve3 = "warn,read,write" };
            var ctrl = new AsveSecModelControl();
            // The end handler is attached before the call so that the end event cannot be missed.
            Assert.True(AgentCalls.Run(end => { ctrl.add_anti_tamper_new_rule_end += (ec, up) => end(ec); ctrl.call_add_anti_tamper_new_rule_async(Resource.getHids(machineId), rule); }));

            var row = Listed(machineId).ItemsSource.Single(A => A.WebAntiPath == rule.protect_path);
            Assert.Equal(("自定义路径", "[受监控路径]", true, false, true), (row.SiteHost, row.Desc, row.AllowCreate, row.AllowDel, row.IsFolder));
            Assert.True(row.RightRead && row.RightWrite && !row.RightDel);
            Assert.Equal(rule.except_path, row.SubItems);
        }

        [Fact]
        public void Switch_TurnsZone4OnAndOff()
        {
            string machineId = AgentCalls.Login("linuxhost");
            var vm = FileMonitor(machineId);

            // execute_Save is private and is reached by reflection; the save is answered
            // asynchronously, so the zone state is polled.
            vm.Power = true;
            AgentCalls.Invoke(vm, "execute_Save", "99");
            AgentCalls.WaitFor(() => ZoneEnabled(Resource.getHids(machineId), 4));

            vm.Power = false;
            AgentCalls.Invoke(vm, "execute_Save", "99");
            AgentCalls.WaitFor(() => !ZoneEnabled(Resource.getHids(machineId), 4));
        }

        [Fact]
        public void Switch_RefusedByTheAgent_TurnsTheSwitchBack()
        {
            // This machine id was never logged in, so the agent refuses and the switch must go
            // back to on.
            var vm = FileMonitor("m-not-connected");
            vm.Power = false;
            AgentCalls.Invoke(vm, "execute_Save", "99");
            AgentCalls.WaitFor(() => vm.Power);
        }

        [Fact]
        public void ExemptProcesses_AddAndDeleteTicked()
        {
            string machineId = AgentCalls.Login("linuxhost");
            string[] hids = Resource.getHids(machineId);
            var vm = new ExcepProcessViewModel(machineId, 4);
            vm.AddCommand.Execute("nginx");
            // AddCommand returns before the agent answers, so the zone's subjects are polled.
            AgentCalls.WaitFor(() => Subjects(hids, 4).Contains("nginx"));

            // The list as loaded; a name already listed (any case) is not sent again.
            vm.ItemsSource.Add(new CheckKeyValue { Key = "1", Value = "nginx" });
            vm.ItemsSource.Add(new CheckKeyValue { Key = "2", Value = "php-fpm" });
            // ShowMask staying false shows that no request was sent for a name already listed in
            // another case.
            vm.ShowMask = false;
            vm.AddCommand.Execute("NGINX");
            Assert.False(vm.ShowMask);

            vm.ItemsSource[0].IsChecked = true;
            // Ticking one of two rows leaves the select-all box in its third, null state.
            vm.CheckBoxClickCommand.Execute("1");
            Assert.Null(vm.IsCheckedAll);
            vm.DeleteCommand.Execute("-1");
            AgentCalls.WaitFor(() => !Subjects(hids, 4).Contains("nginx"));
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
            // The private website_vm field is filled by reflection before exec_Loaded runs.
            typeof(FileMonitorViewModel).GetField("website_vm", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, WebSiteViewModel.CreateInstance(machineId));
            AgentCalls.Invoke(vm, "exec_Loaded", rules);
            return vm;
        }

        /// <summary>
        /// 013's view model with the zone its constructor sets.
        /// </summary>
        private static FileMonitorViewModel FileMonitor(string machineId)
        {
            var vm = AgentCalls.NewVm<FileMonitorViewModel>(machineId);
            // The value must be boxed as uint; a boxed int on a uint property makes SetValue
            // throw.
            typeof(DialogViewModel).GetProperty("SystemProtectID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(vm, 4u);
            return vm;
        }

        /// <summary>
        /// This reads the zone state from the agent directly, not through a view model.
        /// </summary>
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
    }
}
