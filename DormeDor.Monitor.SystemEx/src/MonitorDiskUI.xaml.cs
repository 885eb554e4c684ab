using PC.Common;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// MonitorDiskUI.xaml 的交互逻辑：每个磁盘的使用情况与报警设置
    /// </summary>
    public partial class MonitorDiskUI : UserControl
    {
        private bool isInit;
        private MonitorDiskViewModel tmp_vm;

        public MonitorDiskUI(string machineId)
        {
            InitializeComponent();
            tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorDiskViewModel)) as MonitorDiskViewModel;
            this.DataContext = tmp_vm;
            this.Loaded += MonitorDiskUI_Loaded;
        }

        void MonitorDiskUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again whenever the control is re-added to the visual tree, so the load
            // runs only the first time.
            if (isInit)
            {
                return;
            }
            isInit = true;
            tmp_vm.LoadCommand.Execute(e);
        }
    }
}
