/*
 * Website monitor view model for one machine id whose sites mode is fixed to Nginx.
 */
using PC.Common;

namespace DormeDor.Monitor.Web
{
    public class MonitorNginxViewModel : BaseWebsiteMonitorViewModel
    {
        public MonitorNginxViewModel(string machineId):base(machineId)
        {
        }

        protected override void SetSitesMode()
        {
            // Applies the Nginx server type.
            this.sitesMode = eWebserverType.Nginx;
        }
    }
}
