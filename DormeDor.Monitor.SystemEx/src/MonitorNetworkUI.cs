/*
 * A WPF control for network monitoring on one machine. It follows the same load-once pattern as
 * the memory control: it gets a MonitorNetworkViewModel by machine id, sets it as the DataContext
 * and, on the first Loaded event, loads data, wires the Settings/Save/Cancel panel switching and
 * inserts a network chart. Unlike the memory control, the chart gets no bindings to the alarm
 * settings.
 */
using Microsoft.Win32;
using PC.Common;
using PC.Controls;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// MonitorNetworkUI.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorNetworkUI : UserControl
    {
        /// <summary>
        /// Prevents repeated Loaded events from reloading data or stacking duplicate click
        /// handlers.
        /// </summary>
        private bool isInit;
        private string machineId;
        private MonitorNetworkViewModel tmp_vm;

        public MonitorNetworkUI(string machineId)
        {
            InitializeComponent();
            this.machineId = machineId;
            tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorNetworkViewModel)) as MonitorNetworkViewModel;
            //绑定ViewModel
            this.DataContext = tmp_vm;
            this.Loaded += MonitorNetworkUI_Loaded;
        }

        private void tmp_vm_UpdateToolInfo(object sender, EventArgs e)
        {
            if (!tmp_vm.NetConfig.power)
            {
                panel1.Visibility = Visibility.Collapsed;
            }
            else
            {
                panel1.Visibility = Visibility.Visible;
            }
        }

        void MonitorNetworkUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            tmp_vm.LoadCommand.Execute(e);

            btnSetting.Click += (cs, ars) =>
            {
                panel1.Visibility = Visibility.Collapsed;
                panel2.Visibility = Visibility.Visible;
            };

            btnSave.Click += (cs, ars) =>
            {
                // "1" matches the branch of MonitorNetworkViewModel.execute_Save that sends
                // NetConfig only when its alarm method, duration or either threshold differs from
                // the last confirmed values.
                tmp_vm.SaveCommand.Execute("1");
                panel2.Visibility = Visibility.Collapsed;
                panel1.Visibility = Visibility.Visible;
            };

            btnCancel.Click += (cs, ars) =>
            {
                // CancelCommand runs CancelEdit, which restores every field except power from the
                // last confirmed config.
                tmp_vm.CancelCommand.Execute(null);
                panel2.Visibility = Visibility.Collapsed;
                panel1.Visibility = Visibility.Visible;
            };

            var panelMonitorContent = new JNetworkChartUI(machineId, false)
            {
                Width = 700,
                Height = 300,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            
            panelMonitor.Children.Clear();
            panelMonitor.Children.Add(panelMonitorContent);
        }
    }
}
