using System.Linq;
using System.Windows.Controls;
using PC.Common;

namespace DormeDor
{
    /// <summary>
    /// Per-server window (WindowHelper.ShowWinServer): one tab per server with its function menu
    /// and pages, as the main window shows them in direct mode. machineId follows the selected
    /// tab, so the pages that read it from their window get that server.
    /// </summary>
    public partial class WinManageServer : BaseWindow
    {
        /// <summary>
        /// Set by WindowHelper before it closes the window itself.
        /// </summary>
        public bool IsExit { get; set; }

        public WinManageServer(MachineInfo server)
        {
            InitializeComponent();
            this.AddServer(server);
        }

        /// <summary>
        /// Selects the server's tab, adding it first when the server is new to the window.
        /// </summary>
        public void AddServer(MachineInfo server)
        {
            TabItem tab = this.tabServers.Items.OfType<TabItem>().FirstOrDefault(A => (A.Tag as MachineInfo).newMachineId == server.newMachineId);
            if (tab == null)
            {
                ListBox menus = new ListBox { Width = 180, DisplayMemberPath = "FuncName" };
                // The menu is listed once the server's filter state (IsInitDrive for the driver entries) is loaded, as the direct login waits for it.
                server.LoadStatus(A => menus.Dispatcher.BeginInvoke(new System.Action(() => menus.ItemsSource = FuncMeunViewModel.CreateInstance(server.newMachineId).Menus)));
                Border content = new Border();
                menus.SelectionChanged += (s, e) =>
                {
                    FuncMeunVO menu = menus.SelectedItem as FuncMeunVO;
                    content.Child = menu == null ? null : MainWindow.GetFuncPage(menu.FType, server.newMachineId);
                };
                DockPanel panel = new DockPanel();
                DockPanel.SetDock(menus, Dock.Left);
                panel.Children.Add(menus);
                panel.Children.Add(content);
                tab = new TabItem { Header = server.name, Tag = server, Content = panel };
                this.tabServers.Items.Add(tab);
            }
            this.tabServers.SelectedItem = tab;
            this.Activate();
        }

        private void tabServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The menu lists inside the tabs raise SelectionChanged through here too.
            TabItem tab = this.tabServers.SelectedItem as TabItem;
            if (e.OriginalSource == this.tabServers && tab != null)
            {
                this.machineId = (tab.Tag as MachineInfo).newMachineId;
            }
        }
    }
}
