/*
 * A WPF control for memory monitoring on one machine. It obtains its view model by machine id,
 * makes it the DataContext and defers the remaining setup to the first Loaded event. That setup
 * requests data, wires the Settings/Save/Cancel buttons, which swap panel1 (display) and panel2
 * (editing), and adds a memory chart. The chart's warning line value and visibility are bound
 * two-way to MemoryConfig.max_used and MemoryConfig.power.
 */
using PC.Common;
using PC.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// MonitorMemoryUI.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorMemoryUI : UserControl
    {
        /// <summary>
        /// Set on the first Loaded event so that a later Loaded, which WPF raises again whenever
        /// the control rejoins the visual tree, does not reload data, attach the click handlers a
        /// second time or rebuild the chart.
        /// </summary>
        private bool isInit;
        private string machineId;
        private MonitorMemoryViewModel tmp_vm;
        public MonitorMemoryUI(string machineId)
        {
            InitializeComponent();
            this.machineId = machineId;
            // The "as" cast leaves tmp_vm null if the returned object is not a
            // MonitorMemoryViewModel.
            tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorMemoryViewModel)) as MonitorMemoryViewModel;
            //绑定ViewModel
            this.DataContext = tmp_vm;
            this.Loaded += MonitorMemoryUI_Loaded;
        }

        private void tmp_vm_UpdateToolInfo(object sender, EventArgs e)
        {
            if (!tmp_vm.MemoryConfig.power)
            {
                panel1.Visibility = Visibility.Collapsed;
            }
            else
            {
                panel1.Visibility = Visibility.Visible;
            }
        }

        void MonitorMemoryUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            // Data is requested before the handlers and the chart are set up.
            tmp_vm.LoadCommand.Execute(e);

            btnSetting.Click += (cs, ars) =>
                {
                    panel1.Visibility = Visibility.Collapsed;
                    panel2.Visibility = Visibility.Visible;
                };

            btnSave.Click += (cs, ars) =>
            {
                // The "1" argument is passed through unchanged to the view model's SaveCommand.
                // The editor closes straight away, without waiting for the save to finish.
                tmp_vm.SaveCommand.Execute("1");
                panel2.Visibility = Visibility.Collapsed;
                panel1.Visibility = Visibility.Visible;
            };

            btnCancel.Click += (cs, ars) =>
            {
                tmp_vm.CancelCommand.Execute(null);
                panel2.Visibility = Visibility.Collapsed;
                panel1.Visibility = Visibility.Visible;
            };

            //允许修改的参数图表
            var panelMonitorContent = new JMemoryChartUI(machineId, false)
            {
                Width = 700,
                Height = 300,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };

            // The binding is two-way with an UpdateSourceTrigger of PropertyChanged. Every change
            // the chart makes to its warning value is therefore written straight back to
            // MemoryConfig.max_used, and edits to max_used move the line.
            Binding binding = new Binding();
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Source = tmp_vm;
            binding.Path = new PropertyPath("MemoryConfig.max_used");
            panelMonitorContent.SetBinding(JDynamicLineChart.WarningValueProperty, binding);

            //setBinding
            binding = new Binding();
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Source = tmp_vm;
            binding.Path = new PropertyPath("MemoryConfig.power");
            panelMonitorContent.SetBinding(JDynamicLineChart.ShowWarningLineProperty, binding);

            // Clearing panelMonitor first leaves exactly one chart in it.
            panelMonitor.Children.Clear();
            panelMonitor.Children.Add(panelMonitorContent);
        }
    }
}
