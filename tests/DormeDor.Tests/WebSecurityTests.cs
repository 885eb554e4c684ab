using System.Collections.ObjectModel;
using System.Xml;
using DormeDor.Web.Security;
using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// 网站漏洞防护 (014) through its view models against the stand-in agent: what a view model sends
    /// is read back from the configuration the client downloads. The dialogs, grids and message boxes
    /// need WPF and are checked by reading.
    /// </summary>
    public class WebSecurityTests
    {
        public WebSecurityTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        [Fact]
        public Task CustomRule_Added_IsListedUnderItsTypeFromTheDownloadedConfig()
        {
            return AgentServer.Run(machineId =>
            {
                var vm = (MainViewModel)DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel));
                string desc = "added-" + System.Guid.NewGuid().ToString("N");
                vm.addRule(new SecurityItemVO { RType = SecurityRuleType.rule_user_custom, rule = "union.+select", description = desc, _attributes = new SecurityAttributeVO { check_url = true, check_ua = true } });

                // The download is repeated until the description appears, so the add has reached
                // the agent before the list is read.
                vm.setXmlDocument(AgentServer.Config(machineId, eFuncType.Web_Security, doc => doc.InnerXml.Contains(desc)));
                // ItemSource shows only the selected type, so the type is chosen after the
                // configuration is loaded.
                vm.SelectedRuleType = SecurityRuleType.rule_user_custom;
                SecurityItemVO row = vm.ItemSource.Single(A => A.description == desc);
                // check_post was never set and comes back false; check_url and check_ua come back
                // as sent.
                Assert.Equal(("union.+select", true, false, true), (row.rule, row._attributes.check_url, row._attributes.check_post, row._attributes.check_ua));
                // The rule was sent without an id; the stored one must carry an id for later
                // edits.
                Assert.False(string.IsNullOrEmpty(row._attributes.id));

                vm.SelectedRuleType = SecurityRuleType.rule_sql_inject;
                Assert.DoesNotContain(vm.ItemSource, A => A.description == desc);
            });
        }

        [Fact]
        public Task EditedRule_ReplacesTheStoredRuleWithItsId()
        {
            return AgentServer.Run(machineId =>
            {
                var vm = (MainViewModel)DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel));
                string desc = "edit-" + System.Guid.NewGuid().ToString("N");
                // rule_all lists every type, so the new row is found without switching types.
                vm.SelectedRuleType = SecurityRuleType.rule_all;
                vm.addRule(new SecurityItemVO { RType = SecurityRuleType.rule_user_custom, rule = "a+", description = desc, _attributes = new SecurityAttributeVO() });
                vm.setXmlDocument(AgentServer.Config(machineId, eFuncType.Web_Security, doc => doc.InnerXml.Contains(desc)));
                SecurityItemVO row = vm.ItemSource.Single(A => A.description == desc);
                int count = vm.ItemSource.Count;

                // The copy is edited so that row keeps the old id and values to compare against.
                SecurityItemVO copy = row.JsonCopy<SecurityItemVO>();
                copy.rule = "b+";
                copy._attributes.check_post = true;
                vm.editRule(row, copy);

                vm.setXmlDocument(AgentServer.Config(machineId, eFuncType.Web_Security, doc => doc.InnerXml.Contains("b+")));
                SecurityItemVO edited = vm.ItemSource.Single(A => A.description == desc);
                // The id must survive the edit. check_ua was never set, so it stays null.
                Assert.Equal(("b+", row._attributes.id, true, (bool?)null), (edited.rule, edited._attributes.id, edited._attributes.check_post, edited._attributes.check_ua));
                // The edit replaces the rule in place, so the count does not grow.
                Assert.Equal(count, vm.ItemSource.Count);
            });
        }

        [Fact]
        public void RuleSetting_SavesOnlyWithRuleAndDescription()
        {
            // The pattern check in execute_Save touches the Dispatcher (WPF) and is checked by reading.
            var vm = new RuleSettingViewModel("m-rule") { Content = new SecurityItemVO { rule = "(", description = "", _attributes = new SecurityAttributeVO() } };
            // "(" is not a valid pattern, but CanExecute looks only at rule and description, so
            // the empty description alone blocks saving.
            Assert.False(vm.SaveCommand.CanExecute(null));
            vm.Content.description = "d";
            Assert.True(vm.SaveCommand.CanExecute(null));
        }

        [Fact]
        public Task Switch_IsWrittenAndReadBack_OnlyListSwitchesHaveSettings()
        {
            return AgentServer.Run(machineId =>
            {
                var vm = (MainViewModel)DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel));
                vm.setXmlDocument(AgentServer.Config(machineId, eFuncType.Web_Security, doc => true));
                SecurityConfigVO scanner = vm.ConfigItems.Single(A => A.id == SecurityRuleType.deny_scanner);
                // The current state is flipped, so the write is a change whichever way the agent
                // starts.
                bool power = !scanner.power;
                scanner.power = power;
                vm.PowerCommand.Execute(scanner);

                // The switch is stored as bool="1" or bool="0" on the deny_scanner node.
                string expected = power ? "bool=\"1\"" : "bool=\"0\"";
                vm.setXmlDocument(AgentServer.Config(machineId, eFuncType.Web_Security, doc => doc.DocumentElement.SelectSingleNode("deny_scanner")?.OuterXml.Contains(expected) == true));
                Assert.Equal(power, vm.ConfigItems.Single(A => A.id == SecurityRuleType.deny_scanner).power);
                // banner_on is a list switch and has settings; deny_scanner has none.
                Assert.True(vm.ConfigItems.Single(A => A.id == SecurityRuleType.banner_on).adv_setting);
                Assert.False(vm.ConfigItems.Single(A => A.id == SecurityRuleType.deny_scanner).adv_setting);
            });
        }

        [Fact]
        public Task WhiteListAndMessage_AreSavedAndLoadedBack_ResetDropsUnsavedEdits()
        {
            return AgentServer.Run(machineId =>
            {
                var vm = (MainViewModel)DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel));
                string msg = "blocked-" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
                // The agent's configuration outlives each test, so the list is cleared before it
                // is filled.
                vm.Config.white_list.Clear();
                vm.Config.white_list.Add(new CheckKeyValue { Key = "a.test", Value = "a.test", Tag = "" });
                // Key is Value plus Tag: "b.test" + "/img/" = "b.test/img/". A whole host has an
                // empty Tag.
                vm.Config.white_list.Add(new CheckKeyValue { Key = "b.test/img/", Value = "b.test", Tag = "/img/" });
                vm.Config.white_list.Add(new CheckKeyValue { Key = "b.test/x.php", Value = "b.test", Tag = "/x.php" });
                vm.Config.tip_info = msg;
                vm.SaveConfigEx();

                // A separate view model reads what the agent stored, not what the first one holds
                // in memory.
                var loaded = new MainViewModel(machineId + "-reader");
                loaded.setXmlDocument(AgentServer.Config(machineId, eFuncType.Web_Security, doc => doc.InnerXml.Contains(msg) && doc.InnerXml.Contains("x.php")));
                Assert.Equal(new[] { "a.test", "b.test/img/", "b.test/x.php" }, loaded.Config.white_list.Select(A => A.Key));
                Assert.Equal(new[] { "", "/img/", "/x.php" }, loaded.Config.white_list.Select(A => A.Tag));
                Assert.Equal(msg, loaded.Config.tip_info);

                loaded.Config.white_list.RemoveAt(0);
                loaded.Config.tip_info = "unsaved";
                // Reset returns to the last loaded state: three entries and the saved message.
                loaded.ResetConfigEx();
                Assert.Equal(3, loaded.Config.white_list.Count);
                Assert.Equal(msg, loaded.Config.tip_info);
            });
        }

        [Fact]
        public Task HeaderRule_AddedEditedAndDeleted_ByIdInTheWebSecureConfig()
        {
            return AgentServer.Run(machineId =>
            {
                var edit = new HttpHeadEditVM(machineId) { Content = new HttpHeaderProtectRuleVO() };
                // Choosing User-Agent fills http_key. Saving is still blocked until a rule is set.
                edit.ComboxItemChangedCommand.Execute(edit.SysItems.First(A => A.Key == "User-Agent"));
                Assert.False(edit.SaveCommand.CanExecute(null));
                edit.Content.rule = "sqlmap";
                // A max_len that is not a number is saved as "0".
                edit.Content._attributes.max_len = "abc";
                Assert.True(edit.SaveCommand.CanExecute(null));
                edit.SaveCommand.Execute(null);
                Assert.Equal(("0", true), (edit.Content._attributes.max_len, edit.DialogResult));

                // The payloads HttpHeadVM sends: the add carries no id, edit and delete address it.
                var xml = XmlDocumentViewModel.CreateInstance(machineId);
                HttpHeaderProtectRuleVO rule = edit.Content;
                string add = new XmlJsonItemVO { item = new Json_HttpHeaderProtectRuleVO { rule = rule.rule, description = "ua", _attributes = new Json_HttpHeaderProtectRuleAttributeVO { http_key = rule._attributes.http_key, max_len = rule._attributes.max_len } } }.ToJsonString();
                Assert.DoesNotContain("\"id\"", add);
                // The agent reads @attributes as the XML attributes of the item, which is why
                // http_key and max_len are read back as attributes.
                xml.add_webfilter_config_async(eFuncType.ToolBox_rule_http_key_check, "/rule_http_key_check", add.Replace("_attributes", "@attributes"), null);
                XmlNode item = AgentServer.Config(machineId, eFuncType.ToolBox_rule_http_key_check, doc => doc.SelectSingleNode("//rule_http_key_check/item[rule='sqlmap']") != null)
                    .SelectSingleNode("//rule_http_key_check/item[rule='sqlmap']");
                string id = item.getAttributeValue("id");
                Assert.Equal(("User-Agent", "0", "1"), (item.getAttributeValue("http_key"), item.getAttributeValue("max_len"), item.getAttributeValue("is_official")));

                rule.rule = "nikto";
                // The edit is addressed by the id the agent assigned on the add.
                rule._attributes.id = id;
                xml.modify_webfilter_config_async(eFuncType.ToolBox_rule_http_key_check, "/rule_http_key_check", new XmlJsonItemVO { item = rule }.ToJsonString().Replace("_attributes", "@attributes"), null);
                // The wait itself is the check: Config fails the test if the new rule text never
                // appears.
                AgentServer.Config(machineId, eFuncType.ToolBox_rule_http_key_check, doc => doc.SelectSingleNode("//rule_http_key_check/item[@id='" + id + "']/rule")?.InnerText == "nikto");

                xml.del_webfilter_config_by_xpath_async(eFuncType.ToolBox_rule_http_key_check, "/rule_http_key_check/item[@id='" + id + "']", null);
                AgentServer.Config(machineId, eFuncType.ToolBox_rule_http_key_check, doc => doc.SelectSingleNode("//rule_http_key_check/item[@id='" + id + "']") == null);
            });
        }

        [Fact]
        public void ConfigValueList_IsPaddedToWholeRowsAfterTheInputCell()
        {
            var vm = new ConfigSettingViewModel("m-config") { item = new SecurityConfigVO { id = SecurityRuleType.anti_download_filter_on, item = new ObservableCollection<string>() } };
            vm.setItems();
            // An empty list still shows the input cell.
            Assert.Equal(new[] { eColumnType.Add }, vm.items.Select(A => A.type));

            vm.item.item = new ObservableCollection<string>(Enumerable.Range(0, 42).Select(A => "ext" + A));
            vm.setItems();
            // 42 values plus the input cell make 43 cells, padded to 45.
            Assert.Equal(45, vm.items.Count);
            Assert.Equal(eColumnType.Add, vm.items[42].type);
            Assert.All(vm.items.Skip(43), A => Assert.Equal(eColumnType.Nomal, A.type));

            vm.item.item = new ObservableCollection<string> { "exe", "dll" };
            vm.setItems();
            // Two values plus the input cell make 3 cells, padded to 40.
            Assert.Equal((40, eColumnType.Add), (vm.items.Count, vm.items[2].type));
        }
    }

    /// <summary>
    /// A server logged in on the stand-in agent the way the login window does (127.0.0.1), released
    /// on the same thread afterwards; and the configuration the client downloads from it.
    /// </summary>
    internal static class AgentServer
    {
        private static readonly SemaphoreSlim one = new SemaphoreSlim(1, 1);

        public static Task Run(Action<string> action)
        {
            // Login, action and release all run on one pool thread, so the release happens on the
            // thread that connected.
            return Task.Run(() =>
            {
                one.Wait();
                var vm = MainSingleViewModel.CreateInstance("127.0.0.1");
                try
                {
                    vm.Connect("127.0.0.1".ConvertToHids(), "admin", "Admin@123", "");
                    // This waits up to 20 s for the server to be listed online (onlineStatus 1)
                    // before the action uses its machine id.
                    Assert.True(SpinWait.SpinUntil(() => MainSingleViewModel.getAllServers().Any(A => A.ip == "127.0.0.1" && A.onlineStatus == 1), 20000));
                    action(vm.MachineId);
                }
                finally
                {
                    // The server is released before the next test may log in.
                    vm.Release();
                    one.Release();
                }
            });
        }

        /// <summary>
        /// Downloads the configuration of the function until it shows what the test waits for.
        /// </summary>
        public static XmlDocument Config(string machineId, eFuncType type, Func<XmlDocument, bool> until)
        {
            XmlDocument doc = null;
            // This polls for up to 10 s and returns the first download that satisfies the
            // condition; a timeout fails the test.
            Assert.True(SpinWait.SpinUntil(() =>
            {
                doc = XmlDocumentViewModel.CreateInstance(machineId).GetXmlDocument(type.getXmlPath(), true);
                return doc != null && until(doc);
            }, 10000));
            return doc;
        }
    }
}
