/*
 * Website monitor view model for one machine id whose sites mode is fixed to IIS.
 */
using PC.Common;

namespace DormeDor.Monitor.Web {
    public class MonitorIISViewModel : BaseWebsiteMonitorViewModel
    {
        public MonitorIISViewModel(string machineId)
            : base(machineId)
        {
        }

        protected override void SetSitesMode()
        {
            // Applies the IIS server type.
            this.sitesMode = eWebserverType.IIS;
        }
    }
}
