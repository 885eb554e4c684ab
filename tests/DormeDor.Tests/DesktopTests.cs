using System.Reflection;
using DormeDor.Desktop;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// 远程桌面 (004): the remembered logins of the login form and the SSH client process the Linux
    /// tab starts. The windows, the RDP ActiveX and the window re-parenting need Windows and are
    /// checked by reading.
    /// </summary>
    public class DesktopTests
    {
        [Fact]
        public void RememberedLogin_IsKeptPerServer_NewestWins_ForgottenWhenUnticked()
        {
            PCCommonSetup.Ensure();
            DesktopUserHelper.AddLoginUser(new SingleLoginUserVO { machineId = "rdp-a", ip = "10.2.0.1", Port = 3389, UserName = "old", PassWord = "p" });
            DesktopUserHelper.AddLoginUser(new SingleLoginUserVO { machineId = "rdp-b", ip = "10.2.0.2", Port = 22, UserName = "root", PassWord = "q" });
            // The second login for rdp-a replaces the first: port 3390, user admin, drives
            // allowed.
            DesktopUserHelper.AddLoginUser(new SingleLoginUserVO { machineId = "rdp-a", ip = "10.2.0.1", Port = 3390, UserName = "admin", PassWord = "p2", AllowDrives = true });

            SingleLoginUserVO a = DesktopUserHelper.GetLoginUser("rdp-a");
            Assert.Equal(("admin", "p2", 3390, true), (a.UserName, a.PassWord, a.Port, a.AllowDrives));

            DesktopUserHelper.RemoveLoginUser("rdp-a");
            Assert.Null(DesktopUserHelper.GetLoginUser("rdp-a"));
            Assert.Equal("root", DesktopUserHelper.GetLoginUser("rdp-b").UserName);
        }

        [Fact]
        public void SshClientProcess_ReportsItsExitOnce()
        {
            int closed = 0;
            var process = new ProcessExpend();
            // The handler may run off the test thread, so the count is changed atomically.
            process.OnCloseing += (s, e) => Interlocked.Increment(ref closed);
            process.StartInfo.FileName = "sh";
            process.StartInfo.Arguments = "-c \"exit 0\"";
            Assert.True(process.Start());
            Assert.True(SpinWait.SpinUntil(() => closed > 0, 5000));
            // This gives a repeating exit check time to fire again; the count must still be 1.
            Thread.Sleep(1200);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void SshClientProcess_ThatFailsToStart_LeavesNoExitPollRunning()
        {
            var process = new ProcessExpend();
            process.OnCloseing += (s, e) => { };
            // A fresh GUID in the name makes sure no such program exists, so Start throws.
            process.StartInfo.FileName = "ysputty-missing-" + System.Guid.NewGuid().ToString("N");
            Assert.ThrowsAny<Exception>(() => process.Start());
            // The private timer must still be null, so a failed start leaves no exit check
            // running.
            Assert.Null(typeof(ProcessExpend).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(process));
        }
    }
}
