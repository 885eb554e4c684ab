using System.Runtime.Loader;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// The start (001) without WPF: the shipped config.xml and the remembered cloud accounts of the
    /// login window (direct login: PCCommonTests). The windows themselves are checked by reading.
    /// </summary>
    public class StartTests
    {
        private static readonly string ShippedConfig = Path.Combine(AppContext.BaseDirectory, "config.xml");

        public StartTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        [Fact]
        public void ShippedConfigXml_PassesCheckConfig_AndNamesTheCloudCentreOfTheStandIn()
        {
            // YSClient parses config.xml once per process, so a fresh PC.Common reads the shipped file.
            var context = new AssemblyLoadContext("start", true);
            // This loads a second copy of PC.Common, so its types differ from the compiled
            // YSClient and can only be reached by reflection.
            Type client = context.LoadFromAssemblyPath(typeof(YSClient).Assembly.Location).GetType("PC.Common.YSClient");
            InFolder(() =>
            {
                // In the empty folder the check fails, which shows it reads config.xml from the
                // current directory.
                Assert.False((bool)client.GetMethod("CheckConfig").Invoke(null, null));
                File.Copy(ShippedConfig, Resource.GetCurrentDirectory() + "config.xml");
                Assert.True((bool)client.GetMethod("CheckConfig").Invoke(null, null));
                // This is dynamic because the value's type belongs to the other load context and
                // cannot be cast to the compiled type.
                dynamic config = client.GetProperty("ClientConfig").GetValue(null);
                // The expected centre comes from cloud_accounts.json beside the shipped
                // config.xml, so both files must name the same centre.
                string centre = (string)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cloud_accounts.json")))["center"];
                Assert.Equal(centre, (string)config.CloudCenter);
                Assert.Equal("Common", config.ClientType.ToString());
            });
            // Unloading works only because the context was created collectible (second argument
            // true).
            context.Unload();
        }

        [Fact]
        public void ShippedConfigXml_TakesTheCloudCentreAddressOfTheIntranetDialog()
        {
            InFolder(() =>
            {
                string path = Resource.GetCurrentDirectory() + "config.xml";
                File.Copy(ShippedConfig, path);
                // Only the address is passed. The port must still come out as 555 in the rewritten
                // file.
                YSClient.SetCloudCenterAddress("centre.intranet");
                var vars = XDocument.Load(path).Descendants("var").ToDictionary(A => (string)A.Attribute("name"), A => (string)A.Attribute("value"));
                Assert.Equal(("centre.intranet", "555"), (vars["cloud_center"], vars["port"]));
            });
        }

        [Fact]
        public void RememberedCloudAccounts_NewestFirst_PasswordKeptOnlyWhenAsked()
        {
            CloudUserHelper.SaveAllUsers(new List<CloudLoginUserVO>
            {
                new CloudLoginUserVO { UserName = "kept@c", PassWord = "pw", IsRember = true, CreateTime = DateTime.Now.AddMinutes(-1) },
                new CloudLoginUserVO { UserName = "dropped@c", PassWord = "pw", IsRember = false, CreateTime = DateTime.Now },
            });
            var users = CloudUserHelper.GetAllUsers();
            // Newest first by CreateTime: "dropped@c" is created now, "kept@c" one minute earlier.
            Assert.Equal(new[] { "dropped@c", "kept@c" }, users.Select(A => A.UserName));
            // The password comes back empty where IsRember is false.
            Assert.Equal(new[] { "", "pw" }, users.Select(A => A.PassWord));
        }

        /// <summary>
        /// Runs the action with a new empty working folder and restores the shared one.
        /// </summary>
        private static void InFolder(Action action)
        {
            string cwd = Directory.GetCurrentDirectory();
            // A fresh GUID folder means each test starts without a config.xml left by another.
            string dir = Path.Combine(Path.GetTempPath(), "dd-start-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Directory.SetCurrentDirectory(dir);
                action();
            }
            finally
            {
                // The working folder is process-wide, so it is restored even when the action
                // throws.
                Directory.SetCurrentDirectory(cwd);
            }
        }
    }
}
