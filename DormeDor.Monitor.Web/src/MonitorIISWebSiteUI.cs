/*
 * Monitor control for IIS sites: CreateViewModel gets a MonitorIISViewModel keyed by machineId,
 * then calls the base version to subscribe to source changes and set the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using PC.Common;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DormeDor.Monitor.Web
{
    public class MonitorIISWebSiteUI : BaseWebsiteMonitorUI
    {
        public MonitorIISWebSiteUI(string machineId)
            : base(machineId)
        {
            InitializeComponent();
        }
        protected override void CreateViewModel()
        {
            tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorIISViewModel)) as MonitorIISViewModel;
            base.CreateViewModel();
        }
    }
}
