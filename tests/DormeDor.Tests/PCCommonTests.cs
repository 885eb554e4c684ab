using System.Text;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// PC.Common (002) jobs that run without WPF, through its own code and the JRpc stand-in.
    /// </summary>
    public class PCCommonTests
    {
        public PCCommonTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
            Resource.LoginCloudUser = null;
        }

        [Fact]
        public void ConfigXml_NamesTheCloudApiUrlAndTheRequestBody()
        {
            Assert.Equal("https://cloud.test/client/func_exist", eCloudAPIType.func_exist.GetPostUrl());

            Resource.LoginCloudUser = new CloudUser { accessToken = "tok" };
            string body = new List<HttpsPostParam> { new HttpsPostParam { Key = "func", Value = "machine_restart" } }.getCloudPostParamData();
            Assert.StartsWith("message=", body);
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(body.Substring("message=".Length))));
            Assert.Equal("{\"token\":\"tok\",\"func\":\"machine_restart\"}", json);
        }

        [Fact]
        public void RememberedLogin_IsStoredEncryptedAndReadBack()
        {
            SingleUserHelper.SaveUser(User("m-saved", "10.1.0.1", true));

            var saved = SingleUserHelper.GetAllUsers().Single(A => A.machineId == "m-saved");
            Assert.Equal(("admin", "pw", "pw2"), (saved.UserName, saved.PassWord, saved.PasswordAgain));
            string text = File.ReadAllText(Resource.GetFullPath("SYVIZA-DORMEDOR-2015", "SINGLE_LOGIN_USER.INI"));
            Assert.DoesNotContain("admin", text);
        }

        [Fact]
        public void RememberedLogin_NotRememberedKeepsNoPasswords_OtherMachinesFileIsDropped()
        {
            SingleUserHelper.SaveUser(User("m-forget", "10.1.0.2", false));
            var saved = SingleUserHelper.GetAllUsers().Single(A => A.machineId == "m-forget");
            Assert.Equal(("", ""), (saved.PassWord, saved.PasswordAgain));

            string path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", "SINGLE_LOGIN_USER.INI");
            var foreign = User("m-foreign", "10.1.0.3", true);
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
            Assert.Equal(address, server.hids);

            Resource.LoginMode = eLoginMode.Cloud;
            Assert.Equal(new[] { "" }, server.hids);
            Resource.LoginCloudUser = new CloudUser { ip = "tcp:cloud.test:8080" };
            Assert.Equal(new[] { "tcp:cloud.test:8080", "s-1" }, server.hids);
        }

        [Fact]
        public void ViewModelCache_KeepsOnePerMachineAndType_UntilCleared()
        {
            var first = ServiceViewModel.CreateInstance("m-cache");
            Assert.Same(first, ServiceViewModel.CreateInstance("m-cache"));
            Assert.Same(first, DialogViewModel.CreateViewModel("m-cache", typeof(ServiceViewModel)));
            Assert.NotSame(first, ServiceViewModel.CreateInstance("m-cache-2"));

            DialogViewModel.ClearViewModel("m-cache");
            Assert.Null(DialogViewModel.GetViewModel("m-cache", typeof(ServiceViewModel)));
            Assert.NotSame(first, ServiceViewModel.CreateInstance("m-cache"));
        }

        [Fact]
        public void CreateViewModel_BuildsViewModelsWithPrivateConstructors()
        {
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
            var result = entry.IsMatchIPList();
            Assert.Equal(code, result.errorcode);
            if (message != null) Assert.Equal(message, result.errormeg);
        }

        private static SingleLoginUserVO User(string machineId, string ip, bool remember)
        {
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
            lock (sync)
            {
                if (done) return;
                string dir = Path.Combine(Path.GetTempPath(), "dd-pccommon-" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                Directory.SetCurrentDirectory(dir);
                File.WriteAllText(Resource.GetCurrentDirectory() + "config.xml",
                    "<yunsuo><Process><Data><var name=\"cloud_center\" value=\"cloud.test\"/></Data></Process></yunsuo>");
                Resource.LoginMode = eLoginMode.Single;
                Assert.True(YSClient.CheckConfig());
                done = true;
            }
        }
    }
}
