using System.Collections.ObjectModel;
using DormeDor.LoginProtect;
using JRpc;
using JRpc.LoginRestrict;
using JRpc.ServiceManager;
using JRpc.WinSysInfoUser;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// Login protection (006) jobs through its rule conversions, its dialog view models and the JRpc
    /// stand-in agent. MainViewModel itself holds WPF types and is checked by reading.
    /// </summary>
    public class LoginProtectTests
    {
        public LoginProtectTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        [Fact]
        public void Switch_IsReadFromTheLoginService_AndTurnedOffAndOn()
        {
            string[] hids = LogTests.Host("lp-switch", 0);
            // Bit 2 of protect_status is the switch: Stop clears it and Start sets it again, and
            // the other bit is left alone.
            Agent.Find(hids).List<ServiceInfoRpc>("services").Add(new ServiceInfoRpc { name = "sshd", port = 22, service_type = 2, protect_status = 2 | 128 });
            var service_vm = ServiceViewModel.CreateInstance(LogTests.LoggedIn("lp-switch"));

            Assert.Equal(2u | 128u, LogTests.Wait<ServiceInfoVO>(done => service_vm.call_get_login_service_async(done)).protect_status);
            var login_service = LogTests.Wait<List<ServiceInfoVO>>(done => service_vm.call_collect_service_info_async(false, done)).Single(A => A.service_type == 2);
            Assert.True(LogTests.Wait<JResult>(done => service_vm.call_set_login_plugin_service(login_service, eServiceOpCode.Stop, done)).Result);
            Assert.Equal(0u, LogTests.Wait<ServiceInfoVO>(done => service_vm.call_get_login_service_async(done)).protect_status & 2);
            Assert.True(LogTests.Wait<JResult>(done => service_vm.call_set_login_plugin_service(login_service, eServiceOpCode.Start, done)).Result);
            Assert.Equal(2u, LogTests.Wait<ServiceInfoVO>(done => service_vm.call_get_login_service_async(done)).protect_status & 2);
        }

        [Fact]
        public void Switch_AgentWithoutLoginService_ReadsAsNone()
        {
            LogTests.Host("lp-noservice", 0);
            // An agent that lists no login service answers with null.
            Assert.Null(LogTests.Wait<ServiceInfoVO>(done => ServiceViewModel.CreateInstance(LogTests.LoggedIn("lp-noservice")).call_get_login_service_async(done)));
        }

        [Fact]
        public void Rule_SavedAsV3_IsListedBackTheSame()
        {
            string[] hids = LogTests.Host("lp-v3", 0);
            var rule = Rule("500", "alice");
            rule.Domains.Add("corp.example");
            rule.DomainEnable = true;

            Assert.True(LogTests.Wait<ECR>(done => Restrict(done).call_set_user_restrict_v3_async(hids, "500", rule.ConvertExV3())));
            var listed = LogTests.Wait<UserRestrictInfo_V3[]>(done => new LoginRestrict().With(r => r.get_all_restrict_infos_v3 += (infos, e, p) => done(infos)).call_get_all_restrict_infos_v3_async(hids)).Single().ConvertEx();
            Assert.Equal(("500", "alice", eColumnType.Data), (listed.uid, listed.uname, listed.type));
            Assert.Equal(new[] { "10.0.0.1 - 10.0.0.9" }, listed.IPAddress);
            Assert.Equal(new[] { "08:00 - 17:30" }, listed.Times);
            Assert.Equal(new[] { "pc1" }, listed.PCNames);
            Assert.Equal(new[] { "corp.example" }, listed.Domains);
            // With a single entry, each description shows that entry itself.
            Assert.Equal(("10.0.0.1 - 10.0.0.9", "corp.example", "08:00 - 17:30"), (listed.IPAddressDesc, listed.DomainDesc, listed.TimesDesc));
        }

        [Fact]
        public void Rule_SavedAsV2_OnAgentWithoutV3_IsListedBack()
        {
            // This host does not accept v3 rules, so the rule is saved and read back as v2.
            lock (Agent.Known) Agent.Known.Add(new HostInfo { address = "lp-old", restrict_v3 = false });
            string[] hids = { "tcp:lp-old:5555" };

            Assert.True(LogTests.Wait<ECR>(done => Restrict(done).call_set_user_restrict_v2_async(hids, "501", Rule("501", "bob").ConvertExV2())));
            var listed = LogTests.Wait<UserRestrictInfo_V2[]>(done => new LoginRestrict().With(r => r.get_all_restrict_infos_v2 += (infos, e, p) => done(infos)).call_get_all_restrict_infos_v2_async(hids)).Single().ConvertEx();
            // Two time ranges are summed up by their count instead of being listed.
            Assert.Equal(("bob", true, "已配置 2 条时间规则"), (listed.uname, listed.IPEnable, listed.TimesDesc));
        }

        [Fact]
        public void Rule_EditedOnACopy_IsCopiedBackIntoTheShownRow()
        {
            var shown = Rule("502", "carol");
            var shown_ips = shown.IPAddress;
            var copy = shown.CloneEx();
            copy.IPAddress.Clear();
            copy.Domains.Add("corp.example");
            copy.DomainEnable = true;
            // CloneEx gives the copy its own lists; clearing the copy's IPs leaves the shown row's
            // IPs alone.
            Assert.Equal("10.0.0.1 - 10.0.0.9", shown.IPAddress.Single());

            shown.Copy(copy);
            // Copy keeps the shown row's list instances and replaces their contents, so anything
            // holding the list sees the change.
            Assert.Same(shown_ips, shown.IPAddress);
            Assert.Empty(shown.IPAddress);
            Assert.Equal((false, true, "corp.example"), (shown.IPEnable, shown.DomainEnable, shown.DomainDesc));
        }

        [Fact]
        public void RuleEditor_SaveNeedsAUserAndAnEntry_UnlessItAlarms()
        {
            var vm = new LoginRuleEditViewModel("m-editor") { rule = new login_protect_item_vo { IPEnable = true } };
            // With no user chosen, Save stays disabled.
            Assert.False(vm.SaveCommand.CanExecute(null));
            vm.SelectUser = new WinSysUserInfo { uid = "-1", uname = "所有用户" };
            Assert.False(vm.SaveCommand.CanExecute(null));
            // An alarming rule may be saved with no entry.
            vm.rule.alarm_method = 1;
            Assert.True(vm.SaveCommand.CanExecute(null));
            vm.rule.alarm_method = 0;
            vm.rule.PCNames.Add("pc1");
            // A PC name alone is enough of an entry.
            Assert.True(vm.SaveCommand.CanExecute(null));
            vm.rule.PCNames.Clear();
            vm.rule.IPAddress.Add("10.0.0.1 - 10.0.0.9");
            vm.rule.IPEnable = false;
            vm.rule.DomainEnable = true;
            // An IP entry does not count while only the domain source is enabled and has no
            // domains.
            Assert.False(vm.SaveCommand.CanExecute(null));
        }

        [Fact]
        public void RuleEditor_SaveTakesTheUser_AndKeepsOnlyTheChosenSource()
        {
            var vm = new LoginRuleEditViewModel("m-editor") { rule = Rule(null, null), SelectUser = new WinSysUserInfo { uid = "504", uname = "erin" } };
            vm.rule.Domains.Add("corp.example");
            vm.rule.IPEnable = false;
            vm.rule.DomainEnable = true;

            vm.SaveCommand.Execute(null);
            Assert.Equal((true, "504", "erin"), (vm.DialogResult, vm.rule.uid, vm.rule.uname));
            // The IP entries are dropped because the domain source was chosen.
            Assert.Empty(vm.rule.IPAddress);
            Assert.Equal("corp.example", vm.rule.Domains.Single());
        }

        [Fact]
        public void RangeDialogs_RejectTheirBadInput()
        {
            Assert.True(new JIPRangeViewModel { IPAddressBegin = "10.0.0.1", IPAddressEnd = "10.0.0.1" }.SaveCommand.CanExecute(null));
            Assert.False(new JIPRangeViewModel { IPAddressBegin = "10.0.0.9", IPAddressEnd = "10.0.0.1" }.SaveCommand.CanExecute(null));
            Assert.False(new JIPRangeViewModel { IPAddressBegin = "0.0.0.0", IPAddressEnd = "0.0.0.0" }.SaveCommand.CanExecute(null));
            Assert.False(new JIPRangeViewModel { IPAddressBegin = "10.0.0.1" }.SaveCommand.CanExecute(null));

            Assert.True(new JTimeRangeViewModel { TimeBegin = "08:00", TimeEnd = "17:30" }.SaveCommand.CanExecute(null));
            // A time range may not cross midnight or be empty; the default range is the whole day.
            Assert.False(new JTimeRangeViewModel { TimeBegin = "22:00", TimeEnd = "02:00" }.SaveCommand.CanExecute(null));
            Assert.False(new JTimeRangeViewModel { TimeBegin = "08:00", TimeEnd = "08:00" }.SaveCommand.CanExecute(null));
            Assert.Equal("00:00 - 23:59", new JTimeRangeViewModel().TimeRangeValue);

            Assert.False(new JPCNameRangeViewModel { PCName = "  " }.SaveCommand.CanExecute(null));
            Assert.True(new JPCNameRangeViewModel { PCName = "pc1" }.SaveCommand.CanExecute(null));
            Assert.False(new JDomainNameViewModel { ADName = "" }.SaveCommand.CanExecute(null));
            Assert.True(new JDomainNameViewModel { ADName = "corp.example" }.SaveCommand.CanExecute(null));
        }

        /// <summary>A rule with one IP range, two time ranges (v2) or one (otherwise) and one PC name.</summary>
        private static login_protect_item_vo Rule(string uid, string uname)
        {
            var rule = new login_protect_item_vo { uid = uid, uname = uname, IPEnable = true };
            rule.IPAddress.Add("10.0.0.1 - 10.0.0.9");
            rule.Times.Add("08:00 - 17:30");
            // Only uid "501" gets a second time range, which the v2 test expects.
            if (uid == "501") rule.Times.Add("19:00 - 20:00");
            rule.PCNames.Add("pc1");
            return rule;
        }

        private static LoginRestrict Restrict(Action<ECR> done)
        {
            var r = new LoginRestrict();
            // Both end events feed the same callback, so one helper serves the v2 and the v3
            // saves.
            r.set_user_restrict_v3_end += (e, p) => done(e);
            r.set_user_restrict_v2_end += (e, p) => done(e);
            return r;
        }
    }

    internal static class LoginRestrictExtensions
    {
        /// <summary>
        /// This lets a handler be attached inside an expression before the call is made.
        /// </summary>
        public static LoginRestrict With(this LoginRestrict r, Action<LoginRestrict> attach)
        {
            attach(r);
            return r;
        }
    }
}
