/*
 * Monitor control for Apache sites: its CreateViewModel override gets a MonitorApacheViewModel for
 * the machine and then lets the base control wire it.
 */
using PC.Common;

namespace DormeDor.Monitor.Web
{
    public class MonitorApacheWebSiteUI : BaseWebsiteMonitorUI
    {
        public MonitorApacheWebSiteUI(string machineId)
            : base(machineId)
        {
            InitializeComponent();
        }
        protected override void CreateViewModel()
        {
            tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorApacheViewModel)) as MonitorApacheViewModel;
            base.CreateViewModel();
        }
    }
}
