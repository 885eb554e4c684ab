/*
 * Drives the single-server log viewer's query, paging, filtering and CSV export, plus the
 * temporary blacklist of the IP list view model, against in-process agent hosts seeded by Host.
 * Each test makes its own host address, so the rows one test adds to the agent's "logs" list do
 * not reach another. Wait turns each callback-style call into a blocking one with a five-second
 * limit, and Page uses it to fetch one page and to require a successful answer.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using DormeDor.Log;
using JRpc;
using PC.Common;
using Xunit;
using LogRow = JRpc.QueryLog.QueryLog.LogRow;

namespace DormeDor.Tests
{
    /// <summary>
    /// Log viewer (005) jobs through its view models and the JRpc stand-in agent.
    /// </summary>
    public class LogTests
    {
        /// <summary>
        /// Runs before each test: the working folder is made once per process, but the login mode
        /// is static and other tests switch it, so it is reset here.
        /// </summary>
        public LogTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        [Fact]
        public void SingleLog_PagesNewestFirst_BelowTheIdOfTheQuery()
        {
            string[] hids = Host("log-pages", 250);
            var vm = new SingleVM(hids) { SelectLogType = LogType.eLOG_TYPE_OPERATE };

            // Host seeds one login row and 250 operation rows, so the query answers success, 251
            // (one per seeded row) and 250 matching operation rows; at 100 rows a page that is
            // ceil(250 / 100) = 3 pages.
            Assert.Equal((true, 251u, 250u), Wait<(bool, uint, uint)>(done => vm.call_query_preview_log_async((ec, id, count) => done((ec, id, count)))));
            Assert.Equal(3u, vm.CurrentPgInfo.AllPageCount);
            // Added after the query, yet the first page below still starts at "op 250", so pages
            // are cut off at the id the query returned.
            Agent.Find(hids).List<LogRow>("logs").Add(new LogRow { type = 10, time = "2024-06-01 00:00:00", desc = "newer" });

            var first = Page(vm, 1);
            Assert.Equal(100, first.Count);
            // Stored type 10 is shown as "operate", and the machine id is the one SingleVM built
            // from the address.
            Assert.Equal(("op 250", "operate", "m-log-pages"), (first[0].desc, first[0].type, first[0].machineId));
            Assert.Equal(new DateTime(2024, 5, 1).AddMinutes(250), first[0].LogTime);
            var last = Page(vm, 3);
            // Page 3 holds the 250 - 200 = 50 oldest rows, newest first.
            Assert.Equal(("op 50", "op 1"), (last[0].desc, last[49].desc));
        }

        [Fact]
        public void SingleLog_DaysAndKeywordNarrowTheQuery_QuotesAreDoubled()
        {
            var vm = new SingleVM(Host("log-filter", 250)) { SelectLogType = LogType.eLOG_TYPE_OPERATE };
            vm.BeginTime = new DateTime(2024, 5, 1, 15, 0, 0);
            // The end lies before the start on the same day; the condition covers that whole day
            // from 00:00:00 to 23:59:59, and the keyword is trimmed with its single quote doubled.
            vm.EndTime = new DateTime(2024, 5, 1, 1, 0, 0);
            vm.KeyWord = " op 1'2 ";
            Assert.Equal("time >= '2024-05-01 00:00:00' and time <= '2024-05-01 23:59:59' and desc like '%op 1''2%'", vm.Condition);

            vm.KeyWord = "op 24";
            // "op 24" matches op 24 and op 240 to op 249: 11 rows.
            Assert.Equal(11u, Wait<uint>(done => vm.call_query_preview_log_async((ec, id, count) => done(count))));
            var logs = Page(vm, 1);
            // Newest first: the ten rows op 249 down to op 240 come before op 24.
            Assert.Equal(("op 249", "op 240", "op 24"), (logs[0].desc, logs[9].desc, logs[10].desc));

            Agent.Find(new[] { "tcp:log-filter:5555" }).List<LogRow>("logs").Add(new LogRow { type = 10, time = "2024-05-01 12:00:00", desc = "user 'o''k' and 1=1" });
            // The keyword's quotes are doubled again, so it matches only the row holding that
            // literal text instead of widening the condition: one row.
            vm.KeyWord = "'o''k' and";
            Assert.Equal(1u, Wait<uint>(done => vm.call_query_preview_log_async((ec, id, count) => done(count))));
            Assert.Equal("user 'o''k' and 1=1", Page(vm, 1).Single().desc);
        }

        [Fact]
        public void SingleLog_ExportWritesEveryMatchingRowToCsv()
        {
            string[] hids = Host("log-export", 150);
            var vm = new SingleVM(hids) { SelectLogType = LogType.eLOG_TYPE_OPERATE };
            Agent.Find(hids).List<LogRow>("logs").Add(new LogRow { type = 10, name = "operate", time = "2024-06-01 00:00:00", desc = "a, b" });
            string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".csv");

            // 150 operation rows plus the one added above give 151; the login row, of another
            // type, is left out.
            Assert.Equal((true, 151), Wait<(bool, int)>(done => vm.call_export_log_async(hids, file, (ec, count) => done((ec, count)))));
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(151, lines.Length);
            // The newest row comes first, and the comma inside its description is written as a
            // full-width comma, so the line keeps three fields.
            Assert.Equal("2024-06-01 00:00:00,operate,a， b", lines[0]);

            // A file that cannot be written is a failed export, not a completed one.
            string unwritable = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString(), "log.csv");
            // The call itself still reports success; the count -1 marks that nothing was written.
            Assert.Equal((true, -1), Wait<(bool, int)>(done => vm.call_export_log_async(hids, unwritable, (ec, count) => done((ec, count)))));
        }

        [Fact]
        public void SingleLog_UnreachableServer_QueryFailsWithNoRows()
        {
            var vm = new SingleVM(new[] { "tcp:no-such-host:5555" }) { SelectLogType = LogType.eLOG_TYPE_WEB };
            // No agent answers at this address, so the query reports failure and no pages are
            // counted.
            Assert.False(Wait<bool>(done => vm.call_query_preview_log_async((ec, id, count) => done(ec))));
            Assert.Equal(0u, vm.CurrentPgInfo.AllPageCount);
        }

        [Fact]
        public void TemporaryBlacklist_IsListedThenCleared()
        {
            string[] hids = Host("log-tempblack", 0);
            // Seeds one temporary blacklist entry whose range starts and ends at the same address,
            // in its integer form.
            Agent.Find(hids).List<JRpc.IpBlackListManager.IpScope>("ip_temp_blacklist").Add(new JRpc.IpBlackListManager.IpScope { AddrBegin = (uint)"10.9.0.7".ConvertIPToInt(), AddrEnd = (uint)"10.9.0.7".ConvertIPToInt() });
            // LoggedIn lists the host as a reached server, so the view model can find it by
            // machine id.
            var ip_vm = IPBlackWhiteListViewModel.CreateInstance(LoggedIn("log-tempblack"));

            var (code, list) = Wait<(string, List<IpScopeEx>)>(done => ip_vm.call_query_ip_temp_blacklist_async((c, l) => done((c, l))));
            Assert.Equal(("0", "10.9.0.7"), (code, list.Single().IPAddress));
            // Clearing answers "0", and the next query lists nothing.
            Assert.Equal("0", Wait<string>(done => ip_vm.call_clear_ip_temp_blacklist_async(done)));
            Assert.Empty(Wait<List<IpScopeEx>>(done => ip_vm.call_query_ip_temp_blacklist_async((c, l) => done(l))));
        }

        private class SingleVM : SingleLogViewModel
        {
            /// <summary>
            /// The machine id is "m-" plus the host part of the first hid, e.g.
            /// "tcp:log-pages:5555" gives "m-log-pages".
            /// </summary>
            public SingleVM(string[] hids) : base("m-" + hids[0].Split(':')[1]) { this.hids = hids; }
        }

        /// <summary>A new agent host with count operation logs "op 1".."op n", a minute apart from 2024-05-01, and a login log.</summary>
        internal static string[] Host(string address, int count)
        {
            // Known is shared by all tests, so additions are made under its lock.
            lock (Agent.Known) Agent.Known.Add(new HostInfo { address = address, user = "u", password = "p" });
            string[] hids = { "tcp:" + address + ":5555" };
            var logs = Agent.Find(hids).List<LogRow>("logs");
            // The login row is added first and is of type 20, so operation queries and exports
            // skip it.
            logs.Add(new LogRow { type = 20, name = "login", time = "2024-04-30 00:00:00", desc = "login" });
            // Row i is stamped i minutes after midnight of the first day, so the last row added is
            // the newest; times are written in the agent's text format.
            for (int i = 1; i <= count; i++) logs.Add(new LogRow { type = 10, name = "operate", time = new DateTime(2024, 5, 1).AddMinutes(i).ToString("yyyy-MM-dd HH:mm:ss"), desc = "op " + i });
            return hids;
        }

        /// <summary>The machine id of a host, listed as the single-mode login lists a server it reached.</summary>
        internal static string LoggedIn(string address)
        {
            // SingleItems is a non-public static property; it is created on first use, and each
            // call appends one machine, so several hosts can be listed at once.
            PropertyInfo items = typeof(MainSingleViewModel).GetProperty("SingleItems", BindingFlags.NonPublic | BindingFlags.Static);
            lock (items)
            {
                if (items.GetValue(null) == null) items.SetValue(null, new List<MachineInfo>());
                ((List<MachineInfo>)items.GetValue(null)).Add(new MachineInfo { name = address, newMachineId = "m-" + address, ip = address, Port = 5555, onlineStatus = 1 });
            }
            // The same id as the newMachineId just listed.
            return "m-" + address;
        }

        private static List<QueryLogInfoEx> Page(LogBaseViewModel vm, uint page)
        {
            return Wait<List<QueryLogInfoEx>>(done => vm.call_query_log_async(page, (ec, logs) => { Assert.True(ec); done(logs); }));
        }

        internal static T Wait<T>(Action<Action<T>> call)
        {
            var result = new TaskCompletionSource<T>();
            // TrySetResult keeps the first answer and ignores any later callback.
            call(value => result.TrySetResult(value));
            // Fails the test if no answer arrives within 5000 ms.
            Assert.True(result.Task.Wait(5000), "no answer");
            return result.Task.Result;
        }
    }
}
