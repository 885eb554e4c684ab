using JRpc;
using JRpc.AsveSecModelControl;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// The cloud console's protection switches (MultiManage) through SafeModelViewModel and the
    /// stand-in agent.
    /// </summary>
    public class MultiManageTests : IDisposable
    {
        private const string MachineId = "m-multimanage";

        public MultiManageTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
            // The stand-in agent's own host, under its name, so other tests' state on 127.0.0.1 is apart.
            MainSingleViewModel.getAllServers().Add(new MachineInfo { newMachineId = MachineId, name = "mm", ip = "localhost", Port = 5555 });
        }

        public void Dispose()
        {
            // Removes every entry with this id, since the constructor adds one for each test.
            MainSingleViewModel.getAllServers().RemoveAll(A => A.newMachineId == MachineId);
        }

        [Fact]
        public void ProtectionSwitches_SetTheirOwnZoneOnTheServer()
        {
            // Zone 1 is turned off first, so the checks below show the reinforce switch sets zone
            // 2 and leaves zone 1 as it was.
            Assert.True(Wait(cb => SafeModelViewModel.call_set_zone_enabled(1u, false, MachineId, cb)).Item1);
            var (ec, server) = Wait(cb => SafeModelViewModel.call_set_pc_Reinforce(true, MachineId, cb));
            Assert.True(ec);
            // The callback's user parameter is the server's MachineInfo.
            Assert.Equal(MachineId, (server as MachineInfo).newMachineId);
            Assert.True(ZoneEnabled(2));
            Assert.False(ZoneEnabled(1));

            // The reverse order brings zone 1 back on and zone 2 off.
            Assert.True(Wait(cb => SafeModelViewModel.call_set_zone_enabled(1u, true, MachineId, cb)).Item1);
            Assert.True(Wait(cb => SafeModelViewModel.call_set_pc_Reinforce(false, MachineId, cb)).Item1);
            Assert.True(ZoneEnabled(1));
            Assert.False(ZoneEnabled(2));
        }

        private static (ECR, object) Wait(Action<Action<ECR, object>> call)
        {
            var done = new TaskCompletionSource<(ECR, object)>();
            // TrySetResult keeps a second callback from throwing.
            call((ec, user_param) => done.TrySetResult((ec, user_param)));
            Assert.True(done.Task.Wait(5000));
            return done.Task.Result;
        }

        private static bool ZoneEnabled(uint zone_id)
        {
            bool enabled = false;
            var proxy = new AsveSecModelControl();
            // The item handler is attached before the call, and the end handler inside the call
            // lambda, also ahead of the async call.
            proxy.query_zone_enable += (is_enabled, ec, user_param) => enabled = is_enabled;
            var (ec, _) = Wait(cb => { proxy.query_zone_enable_end += (e, p) => cb(e, p); proxy.call_query_zone_enable_async(MachineId.getHids(), zone_id); });
            Assert.True(ec);
            return enabled;
        }
    }
}
