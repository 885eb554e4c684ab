/*
 * Three cooperating pieces of a machine-monitoring UI. The CPU control gets its view model for one
 * machine and loads it. On its first Loaded it wires the buttons that swap between a view panel
 * and a settings panel, and adds a chart whose warning value and warning-line switch are bound
 * two-way to the view model's CPU config. The disk view model runs two asynchronous RPCs, one for
 * current disk state and one for alarm configs, and joins them by device_id once both have ended.
 * It then starts a 3-second timer that pushes edited alarm settings back to the server. The disk
 * bar control turns total and free bytes plus a warning percentage into a bar width, a colour and
 * a text.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using JRpc.SystemResourcesAnomalyDetection;
using PC.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Timers;
using PC.Controls;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// MonitorCPUUI.xaml 的交互逻辑
    /// </summary>
    public partial class MonitorCPUUI : UserControl
    {
        /// <summary>
        /// Guards the Loaded handler, because WPF raises Loaded again each time the control
        /// re-enters the visual tree; without it the button handlers would be attached again and
        /// the chart rebuilt.
        /// </summary>
        bool isInit = false;
        string machineId = null;
        MonitorCPUViewModel tmp_vm = null;

        public MonitorCPUUI(string machineId)
        {
            InitializeComponent();
            this.machineId = machineId;
            this.tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorCPUViewModel)) as MonitorCPUViewModel;
            this.DataContext = this.tmp_vm;
            // Loading starts here, in the constructor, before the control is shown and before the
            // Loaded wiring below exists.
            this.tmp_vm.LoadCommand.Execute(null);
            this.Loaded += MonitorCPUUI_Loaded;
        }

        void MonitorCPUUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            isInit = true;
            
            #region 注册事件
            // Settings mode hides panel1 and shows panel2; Save and Cancel below both reverse
            // this.
            btnSetting.Click += new RoutedEventHandler((s, args) =>
            {
                panel1.Visibility = System.Windows.Visibility.Collapsed;
                panel2.Visibility = System.Windows.Visibility.Visible;
            });
            btnSave.Click += new RoutedEventHandler((s, args) =>
            {
                // Passes the string "1" to SaveCommand. The panels switch back as soon as Execute
                // returns, whatever the save outcome.
                tmp_vm.SaveCommand.Execute("1");
                panel2.Visibility = System.Windows.Visibility.Collapsed;
                panel1.Visibility = System.Windows.Visibility.Visible;
            });
            btnCancel.Click += new RoutedEventHandler((s, args) =>
            {
                tmp_vm.CancelCommand.Execute(null);
                panel2.Visibility = System.Windows.Visibility.Collapsed;
                panel1.Visibility = System.Windows.Visibility.Visible;
            });
            #endregion

            #region 监视柱状图
            JCPUChartUI cu = new JCPUChartUI(machineId, false)
            {
                Width = 700,
                Height = 300,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            // TwoWay with the PropertyChanged trigger, so any change to the chart's WarningValue
            // is written straight back to CPUConfig.max_used on the view model, and the reverse.
            Binding binding = new Binding();
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Source = this.tmp_vm;
            binding.Path = new PropertyPath("CPUConfig.max_used");
            cu.SetBinding(JDynamicLineChart.WarningValueProperty, binding);
            binding = new Binding();
            binding.Mode = BindingMode.TwoWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            binding.Source = this.tmp_vm;
            // The chart's ShowWarningLine follows CPUConfig.power through a second binding built
            // the same way.
            binding.Path = new PropertyPath("CPUConfig.power");
            cu.SetBinding(JDynamicLineChart.ShowWarningLineProperty, binding);
            
            // Clearing first leaves the new chart as the only child of panelMonitor.
            panelMonitor.Children.Clear();
            panelMonitor.Children.Add(cu);
            #endregion
        }

    }

    /// <summary>
    /// 磁盘监视
    /// </summary>
    public class MonitorDiskViewModel : DialogViewModel
    {
        /// <summary>
        /// Holds the disk settings as last known on the server. ItemSource holds the copies the UI
        /// edits, and the save paths compare the two by device_id to decide what to send.
        /// </summary>
        private List<MonitorDiskVO> cacheItemSource = null;

        public MonitorDiskViewModel(string machineId)
            : base(machineId)
        {
            this.cacheItemSource = new List<MonitorDiskVO>();
            this.ItemSource = new ObservableCollection<MonitorDiskVO>();
        }

        /// <summary>
        /// Loads at most once per view model, because of the isLoaded flag.
        /// </summary>
        protected override void execute_ViewModel_Loaded(object param)
        {
            if (this.isLoaded) return;
            this.isLoaded = true;
            this.ShowMaskEx();
            // Counts the two outstanding RPCs. Each *_end handler decrements it, and only the one
            // that brings it to 0 calls LoadedCompleted. For example, disk state ending first
            // leaves 1 and does nothing; config ending next reaches 0 and joins both lists.
            int tmp_rpc_count = 2;
            List<DiskViewDataInfo> tmp_lst_disk = new List<DiskViewDataInfo>();
            List<DiskAlarmConfig> tmp_lst_disk_conf = new List<DiskAlarmConfig>();
            SystemResourcesAnomalyDetection imp = new SystemResourcesAnomalyDetection();
            imp.get_cur_disk_state += (DiskViewDataInfo[] disk_info, ECR ec, object user_param) =>
            {
                // Empty or null batches are skipped; each non-empty batch is appended, so several
                // callbacks accumulate into one list.
                if (disk_info == null || disk_info.Length == 0) return;
                tmp_lst_disk.AddRange(disk_info.ToList());
            };
            imp.get_cur_disk_state_end += (ECR ec, object user_param) =>
            {
                tmp_rpc_count--;
                if (tmp_rpc_count <= 0) this.LoadedCompleted(tmp_lst_disk, tmp_lst_disk_conf);
            };
            imp.call_get_cur_disk_state_async(this.hids,null);
            imp.get_disk_conf_info += (DiskAlarmConfig[] disk_conf, ECR ec, object user_param) =>
            {
                if (disk_conf == null || disk_conf.Length == 0) return;
                tmp_lst_disk_conf.AddRange(disk_conf.ToList());
            };
            imp.get_disk_conf_info_end += (ECR ec, object user_param) =>
            {
                tmp_rpc_count--;
                if (tmp_rpc_count <= 0) this.LoadedCompleted(tmp_lst_disk, tmp_lst_disk_conf);
            };
            imp.call_get_disk_conf_info_async(this.hids,null);
        }

        /// <summary>
        /// Runs on the RPC callback thread. It builds cacheItemSource there and touches the
        /// UI-bound ItemSource only through the Dispatcher. With no disks both collections are
        /// cleared, but the mask is still removed and the save timer still started.
        /// </summary>
        private void LoadedCompleted(List<DiskViewDataInfo> tmp_lst_disk, List<DiskAlarmConfig> tmp_lst_disk_conf)
        {
            if (tmp_lst_disk == null || tmp_lst_disk.Count == 0)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.cacheItemSource.Clear();
                    this.ItemSource.Clear();
                    this.RemoveMaskEx();
                    this.exec_Thread_SaveConfig();
                }));
                return;
            }
            foreach (DiskViewDataInfo item in tmp_lst_disk)
            {
                // A disk without a description is labelled by its device_id, on both the RPC
                // object and the view item.
                if (string.IsNullOrEmpty(item.desc)) item.desc = item.device_id;
                MonitorDiskVO tmp_item = new MonitorDiskVO()
                {
                    device_id = item.device_id,
                    free_bytes_size = item.free_bytes_size,
                    total_bytes_size = item.total_bytes_size,
                    fs_type = item.fs_type,
                    desc = item.desc
                };
                // Joins on device_id and uses only the first matching config. A disk with no
                // config gets defaults: off, threshold 80, other settings 0, and has_config false.
                DiskAlarmConfig tmp_conf = tmp_lst_disk_conf.FirstOrDefault(A => A.device_id == tmp_item.device_id);
                if (tmp_conf == null)
                {
                    tmp_item.has_config = false;
                    tmp_item.power = false;
                    tmp_item.alarm_interval = 0;
                    tmp_item.alarm_method = 0;
                    tmp_item.sampling_interval = 0;
                    tmp_item.threshold = 80;
                }
                else
                {
                    tmp_item.has_config = true;
                    tmp_item.power = tmp_conf.power;
                    tmp_item.alarm_interval = tmp_conf.alarm_interval;
                    tmp_item.alarm_method = tmp_conf.alarm_method;
                    tmp_item.sampling_interval = tmp_conf.sampling_interval;
                    tmp_item.threshold = tmp_conf.threshold;
                }
                this.cacheItemSource.Add(tmp_item);
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
             {
                 // Fills ItemSource with JsonHelper.JsonCopy results of the cache entries, then
                 // drops the busy mask and starts the periodic save.
                 this.cacheItemSource.ForEach(A => this.ItemSource.Add(JsonHelper.JsonCopy<MonitorDiskVO>(A)));
                 this.RemoveMaskEx();
                 this.exec_Thread_SaveConfig();
             }));
        }

        /// <summary>
        /// Expects a MonitorDiskVO from ItemSource and matches it to its cache entry by device_id.
        /// Only power, alarm_method and threshold are compared, so a change in alarm_interval or
        /// sampling_interval alone sends nothing.
        /// </summary>
        protected override void execute_Save(object param)
        {
            MonitorDiskVO tmp_item = param as MonitorDiskVO;
            if (tmp_item == null) return;
            MonitorDiskVO tmp_old_item = this.cacheItemSource.FirstOrDefault(A => A.device_id == tmp_item.device_id);
            if (tmp_item.power == tmp_old_item.power && tmp_item.alarm_method == tmp_old_item.alarm_method && tmp_item.threshold == tmp_old_item.threshold) return;
            DiskAlarmConfig conf = new DiskAlarmConfig()
            {
                device_id = tmp_item.device_id,
                power = tmp_item.power,
                alarm_method = tmp_item.alarm_method,
                alarm_interval = tmp_item.alarm_interval,
                sampling_interval = tmp_item.sampling_interval,
                threshold = tmp_item.threshold
            };
            this.ShowMaskEx();
            SystemResourcesAnomalyDetection imp = new SystemResourcesAnomalyDetection();
            // The result is applied on the UI thread. On success the cache takes the three edited
            // fields and both items are marked configured. On failure the edited item is reset
            // from the cache, so the UI shows the server's values again.
            imp.set_disk_conf_info_end += (ECR ec, object user_param) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // ECR is cast to bool to read success.
                    if ((bool)ec)
                    {
                        tmp_item.has_config = true;
                        tmp_old_item.has_config = true;
                        tmp_old_item.power = tmp_item.power;
                        tmp_old_item.alarm_method = tmp_item.alarm_method;
                        tmp_old_item.threshold = tmp_item.threshold;
                    }
                    else
                    {
                        tmp_item.has_config = tmp_old_item.has_config;
                        tmp_item.power = tmp_old_item.power;
                        tmp_item.alarm_method = tmp_old_item.alarm_method;
                        tmp_item.threshold = tmp_old_item.threshold;
                    }
                    this.RemoveMaskEx();
                }));
            };
            imp.call_set_disk_conf_info_async(this.hids, conf,null);
        }

        /// <summary>
        /// 执行线程保存配置
        /// </summary>
        System.Timers.Timer timer = null;
        /// <summary>
        /// Started once from LoadedCompleted. Every 3 seconds, on a thread-pool thread, it walks
        /// ItemSource and sends each item whose power, alarm_method or threshold differs from its
        /// cache entry. It uses the synchronous call_set_disk_conf_info. A success updates the
        /// cache, so the item is not resent on the next tick. A failure leaves the cache unchanged,
        /// so the item is retried on the next tick.
        /// </summary>
        private void exec_Thread_SaveConfig()
        {
            this.timer = new System.Timers.Timer();
            this.timer.Interval = 1000 * 3;
            this.timer.Elapsed += new System.Timers.ElapsedEventHandler((s, args) =>
            {
                // Dispose sets timer to null. This check, and the one before Start, let a tick
                // that overlaps disposal exit without restarting the timer.
                if (this.timer == null) return;
                foreach (MonitorDiskVO tmp_item in this.ItemSource)
                {
                    MonitorDiskVO tmp_old_item = this.cacheItemSource.FirstOrDefault(A => A.device_id == tmp_item.device_id);
                    if (tmp_item.power != tmp_old_item.power || tmp_item.alarm_method != tmp_old_item.alarm_method || tmp_item.threshold != tmp_old_item.threshold)
                    {
                        DiskAlarmConfig conf = new DiskAlarmConfig()
                        {
                            device_id = tmp_item.device_id,
                            power = tmp_item.power,
                            alarm_method = tmp_item.alarm_method,
                            alarm_interval = tmp_item.alarm_interval,
                            sampling_interval = tmp_item.sampling_interval,
                            threshold = tmp_item.threshold
                        };
                        SystemResourcesAnomalyDetection imp = new SystemResourcesAnomalyDetection();
                        var br = imp.call_set_disk_conf_info(this.hids, conf, true,null);
                        if ((bool)br)
                        {
                            tmp_item.has_config = true;
                            tmp_old_item.has_config = true;
                            tmp_old_item.power = tmp_item.power;
                            tmp_old_item.alarm_method = tmp_item.alarm_method;
                            tmp_old_item.threshold = tmp_item.threshold;
                        }
                    }
                }
                if (this.timer == null) return;
                this.timer.Start();
            });
            this.timer.Start();
        }

        /// <summary>
        /// Finds the MainViewModel for the same machine and turns on its sub-mask to show loading
        /// or saving is in progress. If no such view model exists, it does nothing.
        /// </summary>
        private void ShowMaskEx()
        {
            MainViewModel vm = DialogViewModel.CreateViewModel(this.MachineId, typeof(MainViewModel)) as MainViewModel;
            if (vm == null) return;
            vm.SubMask = true;
            vm.ShowMaskEx();
        }

        /// <summary>
        /// Counterpart of ShowMaskEx, called when each load or save finishes.
        /// </summary>
        private void RemoveMaskEx()
        {
            MainViewModel vm = DialogViewModel.CreateViewModel(this.MachineId, typeof(MainViewModel)) as MainViewModel;
            if (vm == null) return;
            vm.SubMask = false;
            vm.RemoveMaskEx();
        }

        /// <summary>
        /// Raises change notification only when a different collection instance is assigned. Adding
        /// to the collection does not raise it.
        /// </summary>
        private ObservableCollection<MonitorDiskVO> itemSource = null;
        public ObservableCollection<MonitorDiskVO> ItemSource
        {
            get
            {
                return this.itemSource;
            }
            set
            {
                if (this.itemSource != value)
                {
                    this.itemSource = value;
                    this.RaisePropertyChanged("ItemSource");
                }
            }
        }

        /// <summary>
        /// Stops and closes the periodic save timer and clears the field before base disposal, so
        /// late Elapsed callbacks see null and stop.
        /// </summary>
        public override void Dispose()
        {
            if (this.timer != null)
            {
                this.timer.Stop();
                this.timer.Close();
                this.timer = null;
            }
            base.Dispose();
        }
    }

    public partial class JDiskUI : UserControl
    {
        /// <summary>
        /// Changes to TotalByteSize, FreeByteSize and WarningPerc each redraw the bar through
        /// SetDes.
        /// </summary>
        public long TotalByteSize
        {
            get { return (long)GetValue(TotalByteSizeProperty); }
            set { SetValue(TotalByteSizeProperty, value); }
        }
        public static readonly DependencyProperty TotalByteSizeProperty = DependencyProperty.Register("TotalByteSize", typeof(long), typeof(JDiskUI), new PropertyMetadata(OnTotalByteSizePropertyChanged));
        public static void OnTotalByteSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            JDiskUI ui = sender as JDiskUI;
            ui.SetDes();
        }

        public long FreeByteSize
        {
            get { return (long)GetValue(FreeByteSizeProperty); }
            set { SetValue(FreeByteSizeProperty, value); }
        }
        public static readonly DependencyProperty FreeByteSizeProperty = DependencyProperty.Register("FreeByteSize", typeof(long), typeof(JDiskUI), new PropertyMetadata(OnFreeByteSizePropertyChanged));
        public static void OnFreeByteSizePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            JDiskUI ui = sender as JDiskUI;
            ui.SetDes();
        }

        /// <summary>
        /// 警告(例如 80 表示80%)
        /// </summary>
        public int WarningPerc
        {
            get { return (int)GetValue(WarningPercProperty); }
            set { SetValue(WarningPercProperty, value); }
        }
        public static readonly DependencyProperty WarningPercProperty = DependencyProperty.Register("WarningPerc", typeof(int), typeof(JDiskUI), new PropertyMetadata(OnWarningPercPropertyChanged));
        public static void OnWarningPercPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            JDiskUI ui = sender as JDiskUI;
            ui.SetDes();
        }

        public JDiskUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing until TotalByteSize is positive. The bar width is scaled from the control's
        /// own Width, so the control needs an explicit Width; an unset Width gives NaN.
        /// </summary>
        private void SetDes()
        {
            if (this.TotalByteSize <= 0) return;
            // No free space draws a full-width red bar, whatever WarningPerc is.
            if (this.FreeByteSize <= 0)
            {
                this.panelUse.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                this.panelUse.Width = double.NaN;
                this.panelUse.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                this.txtMsg.Text = string.Format("0 Byte可用，共{0}", Resource.ConvertToMemory(this.TotalByteSize));
                return;
            }
            // Free space above the total is clamped. Setting FreeByteSize re-enters SetDes through
            // its change callback before this call continues, with Free now equal to Total.
            if (this.FreeByteSize > this.TotalByteSize) this.FreeByteSize = this.TotalByteSize;
            // A completely free disk gets a zero-width bar, and its colour is left as it was.
            if (this.FreeByteSize == this.TotalByteSize)
            {
                this.panelUse.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                this.panelUse.Width = 0;
                this.txtMsg.Text = string.Format("{0}可用，共{1}", Resource.ConvertToMemory(this.TotalByteSize), Resource.ConvertToMemory(this.TotalByteSize));
                return;
            }
            this.txtMsg.Text = string.Format("{0}可用，共{1}", Resource.ConvertToMemory(this.FreeByteSize), Resource.ConvertToMemory(this.TotalByteSize));
            // The long difference is converted to double so the division below is floating-point.
            // Example: total 100 GB and free 25 GB give use_perc 0.75, so a Width of 200 gives a
            // 150-wide bar.
            double use_size = this.TotalByteSize - this.FreeByteSize;
            double use_perc = use_size / this.TotalByteSize;
            double w = this.Width * use_perc;
            this.panelUse.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.panelUse.Width = w;
            // A WarningPerc of 0 or less turns off the red warning. Otherwise, usage at or above
            // it is red: with WarningPerc 80, 75% is blue and 80% is red.
            if (this.WarningPerc > 0 && use_perc * 100 >= this.WarningPerc)
            {
                this.panelUse.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
            else
            {
                this.panelUse.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(38,160,218));
            }
        }
    }
}
