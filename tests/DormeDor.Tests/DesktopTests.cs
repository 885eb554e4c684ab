using System.Reflection;
using DormeDor.Desktop;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// 远程桌面 (004): the SSH client process the Linux tab starts. The windows, the RDP ActiveX and
    /// the window re-parenting need Windows and are checked by reading.
    /// </summary>
    public class DesktopTests
    {
        [Fact]
        public void SshClientProcess_ReportsItsExitOnce()
        {
            int closed = 0;
            var process = new ProcessExpend();
            process.OnCloseing += (s, e) => Interlocked.Increment(ref closed);
            process.StartInfo.FileName = "sh";
            process.StartInfo.Arguments = "-c \"exit 0\"";
            Assert.True(process.Start());
            Assert.True(SpinWait.SpinUntil(() => closed > 0, 5000));
            Thread.Sleep(1200);
            Assert.Equal(1, closed);
        }

        [Fact]
        public void SshClientProcess_ThatFailsToStart_LeavesNoExitPollRunning()
        {
            var process = new ProcessExpend();
            process.OnCloseing += (s, e) => { };
            process.StartInfo.FileName = "ysputty-missing-" + System.Guid.NewGuid().ToString("N");
            Assert.ThrowsAny<Exception>(() => process.Start());
            Assert.Null(typeof(ProcessExpend).GetField("timer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(process));
        }
    }
}
