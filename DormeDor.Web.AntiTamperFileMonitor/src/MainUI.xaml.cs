using System.Windows.Controls;

namespace DormeDor.Web.AntiTamperFileMonitor
{
    /// <summary>
    /// File monitoring and protection screen of one machine.
    /// </summary>
    public partial class MainUI : UserControl
    {
        private MainViewModel tmp_vm;

        public MainUI(string machineId)
        {
            this.InitializeComponent();
            tmp_vm = PC.Common.DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel)) as MainViewModel;
            this.DataContext = tmp_vm;
        }
    }
}
