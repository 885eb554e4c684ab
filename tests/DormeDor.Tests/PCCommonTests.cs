/*
 * Covers PC.Common's cloud request format, remembered-login file, hid rules, view model cache, IP
 * list checks, direct login to agent hosts, web server and site listing, IP blacklists, cloud
 * monitor alerts, CPU samples and alert pushes, with no WPF. PCCommonSetup prepares one working
 * folder with config.xml per process, and each test constructor resets the static login mode and
 * cloud user that tests change. Tests that log in go through Login, which runs Connect on a thread
 * of its own and waits until the server is listed online, and they call Release in finally so
 * later tests start without that login. Callbacks are turned into waits on TaskCompletionSource
 * with five-second limits.
 */
using System.Text;
using JRpc;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// PC.Common (002) jobs that run without WPF, through its own code and the JRpc stand-in.
    /// </summary>
    public class PCCommonTests
    {
        /// <summary>
        /// Resource holds the login mode and cloud user statically, and tests set both, so each
        /// test starts from single mode with no cloud user.
        /// </summary>
        public PCCommonTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
            Resource.LoginCloudUser = null;
        }

        [Fact]
        public void ConfigXml_NamesTheCloudApiUrlAndTheRequestBody()
        {
            // The host in the URL is the cloud_center value that PCCommonSetup wrote into
            // config.xml.
            Assert.Equal("https://cloudcenter.local/client/func_exist", eCloudAPIType.func_exist.GetPostUrl());

            Resource.LoginCloudUser = new CloudUser { accessToken = "tok" };
            // The body is "message=" followed by the URL-escaped Base64 of UTF-8 JSON; the cloud
            // user's token comes first, then each parameter as key and value.
            string body = new List<HttpsPostParam> { new HttpsPostParam { Key = "func", Value = "machine_restart" } }.getCloudPostParamData();
            Assert.StartsWith("message=", body);
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(body.Substring("message=".Length))));
            Assert.Equal("{\"token\":\"tok\",\"func\":\"machine_restart\"}", json);

            // A text value such as a Windows path is escaped, so the body stays valid JSON.
            body = new List<HttpsPostParam> { new HttpsPostParam { Key = "path", Value = @"D:\web" } }.getCloudPostParamData();
            json = Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(body.Substring("message=".Length))));
            Assert.Equal(@"D:\web", (string)Newtonsoft.Json.Linq.JObject.Parse(json)["path"]);
        }

        [Fact]
        public void RememberedLogin_IsStoredEncryptedAndReadBack()
        {
            // Saved with remember on, so both passwords are kept.
            SingleUserHelper.SaveUser(User("m-saved", "10.1.0.1", true));

            var saved = SingleUserHelper.GetAllUsers().Single(A => A.machineId == "m-saved");
            Assert.Equal(("admin", "pw", "pw2"), (saved.UserName, saved.PassWord, saved.PasswordAgain));
            string text = File.ReadAllText(Resource.GetFullPath("SYVIZA-DORMEDOR-2015", "SINGLE_LOGIN_USER.INI"));
            // The file holds no plain user name, as it is written encrypted.
            Assert.DoesNotContain("admin", text);
        }

        [Fact]
        public void RememberedLogin_NotRememberedKeepsNoPasswords_OtherMachinesFileIsDropped()
        {
            // With remember off, both passwords read back as empty strings.
            SingleUserHelper.SaveUser(User("m-forget", "10.1.0.2", false));
            var saved = SingleUserHelper.GetAllUsers().Single(A => A.machineId == "m-forget");
            Assert.Equal(("", ""), (saved.PassWord, saved.PasswordAgain));

            string path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", "SINGLE_LOGIN_USER.INI");
            var foreign = User("m-foreign", "10.1.0.3", true);
            // A different Cpu_Num marks the entry as saved on another machine; reading such a file
            // lists nothing and deletes the file.
            foreign.Cpu_Num = "another-machine";
            FileOperate.SaveEncryptFile(new List<SingleLoginUserVO> { foreign }, path);
            Assert.Empty(SingleUserHelper.GetAllUsers());
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void Hids_FollowTheLoginMode()
        {
            string[] address = { "tcp:10.2.0.1:5555" };
            var server = new MachineInfo { ip = Resource.ConvertToIP(address), Port = Resource.ConvertToPort(address), session = "s-1" };
            // In single mode the hids rebuild the address from ip and port.
            Assert.Equal(address, server.hids);

            Resource.LoginMode = eLoginMode.Cloud;
            // In cloud mode with no cloud user the hids are one empty string; with one, they are
            // its address followed by the server's session.
            Assert.Equal(new[] { "" }, server.hids);
            Resource.LoginCloudUser = new CloudUser { ip = "tcp:cloudcenter.local:8080" };
            Assert.Equal(new[] { "tcp:cloudcenter.local:8080", "s-1" }, server.hids);
        }

        [Fact]
        public void ViewModelCache_KeepsOnePerMachineAndType_UntilCleared()
        {
            var first = IPBlackWhiteListViewModel.CreateInstance("m-cache");
            // CreateInstance and CreateViewModel give the same cached object for the same machine
            // and type; another machine id gets another.
            Assert.Same(first, IPBlackWhiteListViewModel.CreateInstance("m-cache"));
            Assert.Same(first, DialogViewModel.CreateViewModel("m-cache", typeof(IPBlackWhiteListViewModel)));
            Assert.NotSame(first, IPBlackWhiteListViewModel.CreateInstance("m-cache-2"));

            // Clearing a machine drops its view models, so the next CreateInstance builds a new
            // one.
            DialogViewModel.ClearViewModel("m-cache");
            Assert.Null(DialogViewModel.GetViewModel("m-cache", typeof(IPBlackWhiteListViewModel)));
            Assert.NotSame(first, IPBlackWhiteListViewModel.CreateInstance("m-cache"));
        }

        [Fact]
        public void CreateViewModel_BuildsViewModelsWithPrivateConstructors()
        {
            // CreateViewModel must reach a constructor that is not public.
            Assert.IsType<MonitorMemoryViewModel>(DialogViewModel.CreateViewModel("m-private", typeof(MonitorMemoryViewModel)));
        }

        [Theory]
        [InlineData("10.3.0.1", "0", null)]
        [InlineData("10.3.0.1-10.3.0.9", "0", null)]
        [InlineData("10.3.0.9-10.3.0.1", "-1", "IP起止范围不正确.")]
        [InlineData("10.3.0", "-1", "IP地址(或范围)格式不正确.")]
        [InlineData("300.3.0.1", "-1", "IP地址(或范围)格式不正确.")]
        public void IpListEntries_AreCheckedBeforeImport(string entry, string code, string message)
        {
            // errorcode is "0" for a single address or an ascending range and "-1" otherwise; a
            // reversed range gets its own message, apart from a badly formed address or an octet
            // over 255. A null message skips the message check.
            var result = entry.IsMatchIPList();
            Assert.Equal(code, result.errorcode);
            if (message != null) Assert.Equal(message, result.errormeg);
        }

        [Fact]
        public void DirectLogin_ListsTheServerWithTheAgentsIdAndOs()
        {
            // Logs in to the local agent host with its account; Release in finally logs out, so
            // later tests can log in again.
            var vm = Login("127.0.0.1", "admin", "Admin@123", "");
            try
            {
                MachineInfo server = Resource.GetMachineInfo(vm.MachineId);
                Assert.Same(vm.LoginMachine, server);
                // The machine id comes from the agent, not from the address used to connect.
                Assert.NotEqual("127.0.0.1", server.newMachineId);
                Assert.Equal((1, OSType.ePLANTFORM_WINDOWS), (server.onlineStatus, server.ServerOS));
                Assert.Contains(server, Resource.getAllServers());
                // ExistOnLine answers through a task, and Result blocks until it is done.
                Assert.True(Resource.ExistOnLine(server.newMachineId).Result);
            }
            finally { vm.Release(); }
        }

        [Theory]
        [InlineData("tcp:127.0.0.1:5555", "admin", "bad", "", "wrong password")]
        [InlineData("tcp:linuxhost:5555", "root", "Linux@123", "bad", "wrong second password")]
        [InlineData("tcp:unknownhost:5555", "admin", "Admin@123", "", "unknown host")]
        public void DirectLogin_IsRefused(string address, string user, string password, string passwordAgain, string reason)
        {
            var failed = new TaskCompletionSource<object>();
            var vm = MainSingleViewModel.CreateInstance(address);
            // The failure arrives through OnConnectFail as an ECR, whose Desc text names the
            // reason.
            vm.OnConnectFail += (sender, error) => failed.TrySetResult(error);
            Connect(vm, new[] { address }, user, password, passwordAgain);

            Assert.True(failed.Task.Wait(5000));
            Assert.Equal(reason, ((ECR)failed.Task.Result).Desc());
            // A refused server is not listed.
            Assert.DoesNotContain(MainSingleViewModel.getAllServers(), A => A.ip == vm.LoginMachine.ip);
            vm.Release();
        }

        [Fact]
        public void SecondPasswordChange_IsKeptForTheServerAndTheRememberedLogin()
        {
            var vm = Login("linuxhost", "root", "Linux@123", "Again@123");
            try
            {
                var remembered = User(vm.MachineId, "linuxhost", true);
                SingleUserHelper.SaveUser(remembered);

                // The message's target is the machine id and its text the new second password.
                IMessengerEx.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(this, vm.MachineId, "New@456"), eNotifyType.PasswordAgainChangedNotify);

                // Both the listed server and the remembered login take the new value.
                Assert.Equal("New@456", vm.LoginMachine.passwordAgain);
                Assert.Equal("New@456", SingleUserHelper.GetAllUsers().Single(A => A.machineId == vm.MachineId).PasswordAgain);
            }
            finally { vm.Release(); }
        }

        [Fact]
        public void WebServersAndSites_ComeFromTheAgent()
        {
            var vm = Login("127.0.0.1", "admin", "Admin@123", "");
            try
            {
                var loaded = new TaskCompletionSource<JResult>();
                var filter = WebFilterViewModel.CreateInstance(vm.MachineId);
                // The callback's JResult says whether loading succeeded.
                filter.AsyncLoaded(A => loaded.TrySetResult(A));
                Assert.True(loaded.Task.Wait(5000) && loaded.Task.Result.Result);
                var web = Assert.Single(filter.WebServers);
                Assert.Equal(("IIS", eWebserverType.IIS, "80"), (web.Name, web.Type, web.Key));

                var sites = WebSiteViewModel.CreateInstance(vm.MachineId);
                var listed = new TaskCompletionSource<bool>();
                // The callback runs once the sites are cached in CacheWebSites.
                sites.getWebSitesAsync(true, () => listed.TrySetResult(true));
                Assert.True(listed.Task.Wait(5000));
                var site = Assert.Single(sites.CacheWebSites);
                Assert.Equal(("www.example.local", @"C:\inetpub\wwwroot", "80", eWebserverType.IIS), (site.SiteName, site.Path, site.Port, site.WebType));
                // A path under the site's root becomes the site name plus the rest of the path
                // with forward slashes.
                Assert.Equal("www.example.local/img/a.png", sites.getWebPathByPath(@"C:\inetpub\wwwroot\img\a.png"));
                // A folder that only begins with the root's name lies outside the site.
                Assert.Equal(@"C:\inetpub\wwwroot2\a.png", sites.getWebPathByPath(@"C:\inetpub\wwwroot2\a.png"));
            }
            finally { vm.Release(); }
        }

        [Fact]
        public void TemporaryBlacklist_IsQueriedAndCleared_OnlyOnAConnectedServer()
        {
            var offline = IPBlackWhiteListViewModel.CreateInstance("m-not-connected");
            // A machine id with no login is refused with that text and an empty list.
            var refused = Query(offline);
            Assert.Equal(("host not connected", 0), (refused.Item1, refused.Item2.Count));

            var vm = Login("127.0.0.1", "admin", "Admin@123", "");
            try
            {
                var lists = IPBlackWhiteListViewModel.CreateInstance(vm.MachineId);
                var before = Query(lists);
                Assert.Equal("0", before.Item1);
                // The agent host answers with one temporary blacklist entry.
                Assert.Equal("10.0.0.1", Assert.Single(before.Item2).IPAddress);

                var cleared = new TaskCompletionSource<string>();
                lists.call_clear_ip_temp_blacklist_async(A => cleared.TrySetResult(A));
                Assert.True(cleared.Task.Wait(5000));
                Assert.Equal("0", cleared.Task.Result);
                // After clearing, a new query lists nothing.
                Assert.Empty(Query(lists).Item2);
            }
            finally { vm.Release(); }
        }

        [Fact]
        public void BlackList_TwoAddedOneDeleted_TheServerKeepsTheOther()
        {
            string[] hids = LogTests.Host("ip-lists", 0);
            var lists = IPBlackWhiteListViewModel.CreateInstance(LogTests.LoggedIn("ip-lists"));
            // Its load and its answers post to the WPF dispatcher: the list counts as loaded, and
            // what the next query lists is read from the agent.
            lists.State.is_Loaded_IpBlackList = true;
            // The agent's own blacklist storage, read directly to see what the server keeps.
            var stored = Agent.Find(hids).List<JRpc.IpBlackListManager.IpScope2>("ip_control_0");

            lists.call_add_ip_black_list_async(new List<IpScopeEx> { new IpScopeEx { IPAddress = "10.8.0.1" }, new IpScopeEx { IPAddress = "10.8.1.0-10.8.1.255" } }, _ => { });
            // The calls answer asynchronously, so the test polls the stored count for up to 5 s.
            Assert.True(SpinWait.SpinUntil(() => stored.Count == 2, 5000));
            lists.call_delete_ip_black_list_async(new List<IpScopeEx> { new IpScopeEx { IPAddress = "10.8.0.1" } }, _ => { });
            Assert.True(SpinWait.SpinUntil(() => stored.Count == 1, 5000));
            // The kept entry is the range, compared by its first address in integer form.
            Assert.Equal("10.8.1.0".ConvertIPToInt(), stored.Single().AddrBegin);

            // An import file saved as Unicode (UTF-16 with its byte order mark) is read as such.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "10.8.2.1\r\n", Encoding.Unicode);
            // GetEncoding detects UTF-16 from the byte order mark.
            Assert.Equal(Encoding.Unicode, Resource.GetEncoding(file));
        }

        [Fact]
        public void CloudMonitorAlerts_OnePerMachineAndType_KeptWhenTheirOwnListIsSaved()
        {
            Resource.LoginCloudUser = new CloudUser { userName = "cloud-monitor-user" };
            var monitors = CloudMonitorViewModel.CreateInstance();
            // Loads this user's list first, so the additions below are made to it.
            monitors.GetItems();
            monitors.Add(new CloudMonitorVO { Key = "k1", MachineId = "m-cloud-monitor", MonitorType = eCloudMonitorType.MonitorCPU });
            monitors.Add(new CloudMonitorVO { Key = "k2", MachineId = "m-cloud-monitor", MonitorType = eCloudMonitorType.MonitorCPU });
            // A second alert for the same machine and monitor type replaces the first, so only k2
            // remains.
            Assert.Equal("k2", monitors.GetItems().Single(A => A.MachineId == "m-cloud-monitor").Key);

            // Saving the list as read keeps that single entry.
            monitors.Save(monitors.GetItems());
            Assert.Equal("k2", monitors.GetItems().Single(A => A.MachineId == "m-cloud-monitor").Key);
        }

        [Fact]
        public void CpuSampler_ReachesTheChartsThatListenUnderTheOtherName()
        {
            var vm = Login("127.0.0.1", "admin", "Admin@123", "");
            try
            {
                // Registered before the CPU view model exists, so its first sample is caught.
                IMessengerEx.Register(vm.MachineId, this, eNotifyType.NotifyCPU, OnCpuSample);
                // Creating the CPU view model starts its sampling, which sends NotifyCPU messages
                // to this machine's listeners.
                MonitorCPUViewModel.CreateInstance(vm.MachineId);
                Assert.True(cpuSample.Task.Wait(5000));
                // The usage value is a percentage.
                Assert.InRange(cpuSample.Task.Result.UseValue, 0, 100);
                IMessengerEx.Unregister(vm.MachineId, this, eNotifyType.NotifyCPU);
            }
            finally { vm.Release(); }
        }

        /// <summary>
        /// xUnit builds a new test class object for each test, so this field serves one test only.
        /// </summary>
        private readonly TaskCompletionSource<MonitorCPUVO> cpuSample = new TaskCompletionSource<MonitorCPUVO>();

        [Fact]
        public void Alerts_ArePushedOnce_OnlyOfTypesOnInThePushSettings()
        {
            var vm = Login("127.0.0.1", "admin", "Admin@123", "");
            try
            {
                // Alert pushes for this machine come to OnAlerts.
                IMessengerEx.Register(vm.MachineId, this, eNotifyType.RecMessageNotify, OnAlerts);
                var notify = ServerNotifyViewModel.CreateInstance(vm.MachineId);
                var loaded = new TaskCompletionSource<bool>();
                notify.getNotifyMeunItemsAsync(A => loaded.TrySetResult(true));
                Assert.True(loaded.Task.Wait(5000));
                // Every notify type is on before the change.
                Assert.All(notify.getNotifyMeunItems(), A => Assert.True(A.IsChecked));

                // 不再提醒 on 防SQL注入, as the alert popup saves it, before the first poll (10 s).
                var sql = notify.getNotifyType("防SQL注入");
                sql.IsChecked = false;
                var saved = new TaskCompletionSource<HttpsResult>();
                notify.SaveNotifySetting(new List<AlertNotifyVO> { sql }, A => saved.TrySetResult(A));
                // The saved setting answers errorcode "0", and the change shows in the cached
                // item.
                Assert.True(saved.Task.Wait(5000) && saved.Task.Result.errorcode == "0");
                Assert.False(notify.getNotifyType("防SQL注入").IsChecked);

                // Waits up to 15 s for the first push, then 11 s more, past one more 10 s poll, to
                // see that no second push comes.
                Assert.True(SpinWait.SpinUntil(() => alerts.Count > 0, 15000));
                Thread.Sleep(11000);
                var pushed = Assert.Single(alerts);
                // The pushed alert holds only the types still on; the SQL injection type is left
                // out.
                Assert.Equal(new[] { "CC攻击", "登录防护" }, pushed.subItems.Select(A => A.type));
                IMessengerEx.Unregister(vm.MachineId, this, eNotifyType.RecMessageNotify);
            }
            finally { vm.Release(); }
        }

        private readonly List<WarningWindowEx2> alerts = new List<WarningWindowEx2>();

        private void OnAlerts(GalaSoft.MvvmLight.Messaging.NotificationMessage notify)
        {
            // Pushes arrive on another thread, so the list is changed under a lock.
            lock (alerts) alerts.Add(notify.Target as WarningWindowEx2);
        }

        /// <summary>
        /// A method of a live object, as the charts register: the messenger holds handlers weakly.
        /// </summary>
        private void OnCpuSample(GalaSoft.MvvmLight.Messaging.NotificationMessage notify)
        {
            // Later samples are ignored once the first is set.
            cpuSample.TrySetResult(notify.Target as MonitorCPUVO);
        }

        /// <summary>
        /// Direct login as the login window starts it; done when the server is listed as online.
        /// </summary>
        private static MainSingleViewModel Login(string host, string user, string password, string passwordAgain)
        {
            string[] address = { "tcp:" + host + ":5555" };
            var vm = MainSingleViewModel.CreateInstance(host);
            Connect(vm, address, user, password, passwordAgain);
            // Done when the server is listed online within 5 s; the rest of the login is not
            // waited for.
            Assert.True(SpinWait.SpinUntil(() => MainSingleViewModel.getAllServers().Any(A => A == vm.LoginMachine && A.onlineStatus == 1), 5000));
            return vm;
        }

        /// <summary>
        /// Connect takes a named mutex per address, owned by the calling thread; on Linux such a mutex
        /// outlives its closing while the owner thread lives, so each login starts on a thread of its own.
        /// </summary>
        private static void Connect(MainSingleViewModel vm, string[] address, string user, string password, string passwordAgain)
        {
            // Join makes the test wait until Connect returns; the starting thread then ends, and
            // with it its ownership of the mutex.
            var starter = new Thread(() => vm.Connect(address, user, password, passwordAgain));
            starter.Start();
            starter.Join();
        }

        private static Tuple<string, List<IpScopeEx>> Query(IPBlackWhiteListViewModel lists)
        {
            // Gives the result code and the list the callback passed, after at most 5 s.
            var done = new TaskCompletionSource<Tuple<string, List<IpScopeEx>>>();
            lists.call_query_ip_temp_blacklist_async((code, items) => done.TrySetResult(Tuple.Create(code, items)));
            Assert.True(done.Task.Wait(5000));
            return done.Task.Result;
        }

        private static SingleLoginUserVO User(string machineId, string ip, bool remember)
        {
            // A remembered-login record for one machine; remember decides whether its passwords
            // are kept.
            return new SingleLoginUserVO
            {
                machineId = machineId, ip = ip, Port = 5555, full_ip = ip + ":5555", DisplayName = machineId,
                UserName = "admin", PassWord = "pw", PasswordAgain = "pw2", IsRember = remember, CreateTime = DateTime.Now,
            };
        }
    }

    /// <summary>
    /// What the start does before any view model exists: a working folder holding config.xml, loaded
    /// once per process (YSClient keeps it).
    /// </summary>
    internal static class PCCommonSetup
    {
        private static readonly object sync = new object();
        private static bool done;

        public static void Ensure()
        {
            // The lock and the flag make the setup run once per process, even when test classes
            // run in parallel.
            lock (sync)
            {
                if (done) return;
                // A new folder per process keeps this run's config and login files apart from any
                // other run.
                string dir = Path.Combine(Path.GetTempPath(), "dd-pccommon-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                // The process's current folder changes, so Resource's relative paths resolve
                // inside this folder.
                Directory.SetCurrentDirectory(dir);
                File.WriteAllText(Resource.GetCurrentDirectory() + "config.xml",
                    "<yunsuo><Process><Data><var name=\"cloud_center\" value=\"cloudcenter.local\"/></Data></Process></yunsuo>");
                Resource.LoginMode = eLoginMode.Single;
                // CheckConfig must read config.xml successfully, or the setup fails.
                Assert.True(YSClient.CheckConfig());
                // The cloud operation log asks an outside URL for this machine's address
                // (Resource.GetMachineIP); it is given here so that no test reaches a network host.
                typeof(Resource).GetField("_machineIP", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, "127.0.0.1");
                // Set last, so a failed setup is retried, with a new folder, by the next test.
                done = true;
            }
        }
    }
}
