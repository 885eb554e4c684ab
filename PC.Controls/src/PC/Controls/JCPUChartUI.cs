/*
 * Shows a live CPU-usage line chart for one machine, on top of the JDynamicLineChart base. The
 * constructor sets the chart colours and gets a MonitorCPUViewModel for the machine id. Each
 * Loaded registers for CPU notifications under a key unique to this instance and starts the view
 * model's timer. Only the first Loaded seeds the chart with the samples the view model already
 * holds. After that, each notification for this machine adds one point on the UI thread, and
 * ClearUp undoes the registration and stops the timer.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PC.Controls
{
	/// <summary>
	/// CPU监控界面
	/// 20160309
	/// </summary>
	public class JCPUChartUI : JDynamicLineChart
	{
		/// <summary>
		/// 用于区分是否为主界面
		/// </summary>
		public bool MainPanel { get; set; }

		/// <summary>
		/// CPU监控界面
		/// 20160309
		/// </summary>
		/// <param name="machineId">终端唯一ID</param>
		/// <param name="mainPanel">是否为主界面</param>
		public JCPUChartUI(string machineId, bool mainPanel = false)
			: base(machineId)
		{
			this.InitializeComponent();
			this.MainPanel = mainPanel;

			// Combining the type name with this instance's hash code gives a recipient key for
			// this control alone, so Register in Loaded and Unregister in ClearUp both address
			// only this chart's handler.
			message_recipient_key = string.Format("{0}_{1}", this.GetType().FullName, this.GetHashCode());
			this.txtTitle.Text = "CPU使用率";

			this.SplitBrush = new SolidColorBrush(Color.FromRgb(0xd9, 0xea, 0xf4));
			this.BorderBrushEx = new SolidColorBrush(Color.FromRgb(0x11, 0x7d, 0xbb));
			this.PathBorderBrush = new SolidColorBrush(Color.FromRgb(0x11, 0x7d, 0xbb)) { Opacity = 0.7 };
			this.PathFillBrush = new SolidColorBrush(Color.FromRgb(0xf1, 0xf6, 0xfa)) { Opacity = 0.7 };

			this.monitor_cpu_vm = MonitorCPUViewModel.CreateInstance(machineId);
			this.Loaded += JCPUChartUI_Loaded;
		}

		#region ========变量========

		/// <summary>
		/// CPU监控数据
		/// </summary>
		MonitorCPUViewModel monitor_cpu_vm;
		string message_recipient_key;
		/// <summary>
		/// 界面是否已初始化
		/// </summary>
		bool isInit = false;

		#endregion

		#region ========界面========

		/// <summary>
		/// 界面加载
		/// </summary>
		private void JCPUChartUI_Loaded(object sender, RoutedEventArgs e)
		{
			//--允许CPU实时性能监控
			IMessengerEx.Register(this.machineId, this.message_recipient_key, eNotifyType.NotifyCPU, OnMonitorCPUNotify);
			//--启动监控
			this.monitor_cpu_vm.StartTimerCommand.Execute(null);

			// Loaded can fire more than once, for example when the control is put back into the
			// visual tree. Registration and the timer start run every time, but the stored history
			// is plotted only once so its points are not added twice.
			if (this.isInit)
				return;
			isInit = true;

			//--加载实时数据显示
			if (this.monitor_cpu_vm.ItemsSource == null || this.monitor_cpu_vm.ItemsSource.Count == 0)
				return;
			// Each stored sample becomes a chart point with its UseValue and CreateTime. After
			// plotting, the message text shows the Desc of the last item in ItemsSource.
			List<DynamicValueVO> dys = this.monitor_cpu_vm.ItemsSource.Select(A =>
			{
				return new DynamicValueVO { Value = A.UseValue, CreateTime = A.CreateTime };
			}).ToList();
			this.AddValue2(dys);
			//--描述
			this.txtMessage.Text = this.monitor_cpu_vm.ItemsSource[monitor_cpu_vm.ItemsSource.Count-1].Desc;
		}

		/// <summary>
		/// 接收CPU数据通知
		/// </summary>
		void OnMonitorCPUNotify(GalaSoft.MvvmLight.Messaging.NotificationMessage notify)
		{
			// The notification string carries the machine id, so messages meant for other machines
			// are dropped here.
			if (notify.Notification != this.machineId)
				return;

			// A main-panel chart ignores updates while Resource.RealtimeMonitoring is off. A chart
			// that is not a main panel always updates.
			if(!Resource.RealtimeMonitoring && this.MainPanel)
				return;

			MonitorCPUVO vo = notify.Target as MonitorCPUVO;
			if (vo == null)
				return;

			// BeginInvoke queues the text change and the new point onto the control's dispatcher,
			// so they run on the UI thread without blocking whoever sent the notification.
			this.Dispatcher.BeginInvoke(new Action(() =>
			{
				//--描述
				this.txtMessage.Text = vo.Desc;

				this.AddValue2(new DynamicValueVO { Value = vo.UseValue, CreateTime = vo.CreateTime });
			}));
		}

		/// <summary>
		/// 图表上显示的数据说明
		/// </summary>
		/// <param name="param">图表数据</param>
		/// <returns>返回该数据的显示说明</returns>
		protected override string getToolTip(DynamicValueVO param)
		{
			// For a point taken at 14:05:09 with Value 37, this gives "采样时间：14:05:09" and
			// "CPU使用率：37%" on two lines.
			return string.Format("采样时间：{0}\r\nCPU使用率：{1}%", param.CreateTime.ToString("HH:mm:ss"), param.Value.ToString());
		}

		#endregion

		#region ========方法实现========

		/// <summary>
		/// 监控类销毁时，需要清理的内容
		/// </summary>
		protected override void ClearUp()
		{
			// Uses the same machine id, key and notify type as the Register call in Loaded.
			IMessengerEx.Unregister(this.machineId, this.message_recipient_key, eNotifyType.NotifyCPU);
			if (this.monitor_cpu_vm != null)
				this.monitor_cpu_vm.StopTimerCommand.Execute(null);
		}

		#endregion
	}
}
