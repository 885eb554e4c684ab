using System.Collections.Generic;
using System.Windows;
using PC.Common;

namespace DormeDor
{
    /// <summary>
    /// Version and update of the chosen servers (WindowHelper.ShowWinManageUpdt), one
    /// JCloudServerVersionUI per server.
    /// </summary>
    public partial class WinMultiServerUpdt : Window
    {
        public WinMultiServerUpdt(List<MachineInfo> servers)
        {
            InitializeComponent();
            this.ResetUpdt(servers);
        }

        /// <summary>
        /// Shows the given servers in place of the previous ones.
        /// </summary>
        public void ResetUpdt(List<MachineInfo> servers)
        {
            this.lstServers.ItemsSource = servers;
            this.Activate();
        }
    }
}
