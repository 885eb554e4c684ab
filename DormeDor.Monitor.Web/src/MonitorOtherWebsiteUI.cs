/*
 * Monitor control backed by a MonitorNginxViewModel for the machine. After initialization it hides
 * the chkFlow element, and CreateViewModel hands the view model to the base wiring.
 */
using System.Windows;
using System.Windows.Controls;
using PC.Common;
using System.Windows.Controls.Primitives;

namespace DormeDor.Monitor.Web
{
    public class MonitorOtherWebsiteUI : BaseWebsiteMonitorUI
    {
        public MonitorOtherWebsiteUI(string machineId)
            : base(machineId)
        {
            InitializeComponent();
            this.chkFlow.Visibility = Visibility.Collapsed;
        }
        protected override void CreateViewModel()
        {
            tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorNginxViewModel)) as MonitorNginxViewModel;
            base.CreateViewModel();
        }
    }

}
