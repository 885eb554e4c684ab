/*
 * Specializes the line chart for one machine's memory usage. The constructor recolors the chart
 * and gets the per-machine memory view model. On each load the control registers for memory
 * notifications and starts the model's timer. The first load seeds the chart from the model's
 * stored history, and each matching notification then updates the title and message and appends
 * one sample on the UI thread. ClearUp, reached on unload, unregisters and stops the timer, so a
 * later load registers again.
 */
using PC.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PC.Controls
{
    public class JMemoryChartUI : JDynamicLineChart
    {
        /// <summary>
        /// Separate from the base's flag: it only guards the one-time seeding, while registration
        /// and the timer start run on every load.
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// When true, notifications are ignored while Resource.RealtimeMonitoring is off.
        /// </summary>
        public bool MainPanel { get; set; }

        #region JMemoryChartUI

        private string message_recipient_key;
        public JMemoryChartUI(string machineId, bool mainPanel = false)
            : base(machineId)
        {
            this.InitializeComponent();
            this.MainPanel = mainPanel;
            // A per-instance recipient key built from the type name and hash code, passed to both
            // Register and Unregister.
            this.message_recipient_key = $"{this.GetType().FullName}_{this.GetHashCode()}";
            this.txtTitle.Text = "内存使用率";

            // Replacing the base brushes here takes effect because the base applies them only in
            // DrawDefaultUI at load.
            this.SplitBrush = new SolidColorBrush(Color.FromRgb(236, 222, 240));
            this.BorderBrushEx = new SolidColorBrush(Color.FromRgb(139, 18, 174));
            this.PathBorderBrush = new SolidColorBrush(Color.FromRgb(139, 18, 174)) { Opacity = 0.7 };
            this.PathFillBrush = new SolidColorBrush(Color.FromRgb(222, 215, 224)) { Opacity = 0.5 };

            this.monitor_memory_vm = MonitorMemoryViewModel.CreateInstance(machineId);

            // This handler is subscribed after the base constructor's, so the base draws its grid
            // and scale before this one seeds data.
            this.Loaded += JMemoryChartUI_Loaded;
        }
        #endregion

        #region DynamicItems 初始化

        private MonitorMemoryViewModel monitor_memory_vm;

        private void JMemoryChartUI_Loaded(object sender, RoutedEventArgs e)
        {
            IMessengerEx.Register(this.machineId, this.message_recipient_key, eNotifyType.OnMemoryMonitored, OnMonitorMemortNotify);

            this.monitor_memory_vm.StartTimerCommand.Execute(null);

            if (this.isInit)
            {
                return;
            }
            this.isInit = true;

            // With no history there is nothing to seed, and live notifications fill the chart
            // later.
            if (this.monitor_memory_vm.ItemsSource == null || this.monitor_memory_vm.ItemsSource.Count == 0)
            {
                return;
            }

            // AddValue2 sorts by CreateTime and keeps only the newest window, so the history's
            // order does not matter.
            var tItems = this.monitor_memory_vm.ItemsSource.Select(A => new DynamicValueVO() { Value = A.UseValue, CreateTime = A.CreateTime }).ToList();
            this.AddValue2(tItems);
            this.txtMessage.Text = this.monitor_memory_vm.ItemsSource[this.monitor_memory_vm.ItemsSource.Count - 1].Desc;
        }

        private void OnMonitorMemortNotify(GalaSoft.MvvmLight.Messaging.NotificationMessage notify)
        {
            // The notification text carries the machine id, and notifications for other machines
            // are skipped.
            if (notify.Notification != this.machineId)
            {
                return;
            }

            if (!PC.Common.Resource.RealtimeMonitoring && this.MainPanel)
            {
                return;
            }

            MonitorMemoryVO tmp_memory_vo = notify.Target as MonitorMemoryVO;
            if (tmp_memory_vo == null)
            {
                return;
            }
            // BeginInvoke queues the update on the control's dispatcher and returns without
            // waiting, because the text blocks and the chart path are WPF elements.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.txtTitle.Text = $"内存使用率   总内存：{Resource.ConvertToMemory(tmp_memory_vo.total_bytes_size)}";

                this.txtMessage.Text = tmp_memory_vo.Desc;

                var tItem = new DynamicValueVO()
                {
                    Value = tmp_memory_vo.UseValue,
                    CreateTime = tmp_memory_vo.CreateTime
                };
                this.AddValue2(tItem);
            }));
        }
        #endregion

        #region AbstractMethod

        protected override string getToolTip(DynamicValueVO param)
        {
            return $"采样时间：{param.CreateTime.ToString("HH:mm:ss")}\r\n内存使用率：{param.Value}%";
        }

        protected override void ClearUp()
        {
            Common.IMessengerEx.Unregister(this.machineId, this.message_recipient_key, Common.eNotifyType.OnMemoryMonitored);
            if (this.monitor_memory_vm != null)
            {
                this.monitor_memory_vm.StopTimerCommand.Execute(null);
            }
        }
        #endregion
    }
}
