using PC.Common;
using Xunit;

namespace DormeDor.Tests
{
    /// <summary>
    /// 应用防护 (009): the web-filter modules whose white list 001's JWebSettingUI edits keep it in
    /// their own configuration. MainSettingUI (tiles and tabs) needs WPF and is checked by reading.
    /// </summary>
    public class ProcessExProtectTests
    {
        public ProcessExProtectTests()
        {
            PCCommonSetup.Ensure();
            Resource.LoginMode = eLoginMode.Single;
        }

        [Fact]
        public Task ModuleWhiteList_IsSavedInTheModulesOwnConfig()
        {
            return AgentServer.Run(machineId =>
            {
                var vm = (DormeDor.ToolBox.Leech.MainViewModel)DialogViewModel.CreateViewModel(machineId, typeof(DormeDor.ToolBox.Leech.MainViewModel));
                string site = "l" + System.Guid.NewGuid().ToString("N").Substring(0, 8) + ".test";
                vm.Config.white_list.Add(new CheckKeyValue { Key = site + "/admin/", Value = site, Tag = "/admin/" });
                vm.SaveConfigEx();

                var doc = AgentServer.Config(machineId, eFuncType.Web_Flow_Leech, A => A.InnerXml.Contains(site));
                Assert.Equal("webfilter_leech", doc.DocumentElement.Name);
                Assert.Equal("/admin/", doc.SelectSingleNode("//white_list/item[local_sites='" + site + "']/child_pages/item").InnerText);
                Assert.DoesNotContain(site, XmlDocumentViewModel.CreateInstance(machineId).GetXmlDocument(eFuncType.Web_Security.getXmlPath(), true).InnerXml);
            });
        }
    }
}
