/*
 * Hosts the leak-optimisation screen. It creates a MainViewModel for the machine id, makes it the
 * DataContext, and swaps in the page that matches UIState whenever OnUIStateChange fires. Idle
 * shows Page_S0, scanning Page_S1 and fixing Page_S3, while every finished or abnormal state
 * shares Page_S2.
 */
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.ToolBox.OptLeak
{
	/// <summary>
	/// MainUI.xaml 的交互逻辑
	/// </summary>
	public partial class MainUI : UserControl
	{
		private MainViewModel tmp_vm = null;

		public MainUI()
		{
			// Without an argument, a fixed machine id is used.
			this.Opt_SystemLeak_MainUIEx("SYVIZA-DORMEDOR-2015");
		}

		public MainUI(string machineId)
		{
			this.Opt_SystemLeak_MainUIEx(machineId);
		}

		private void Opt_SystemLeak_MainUIEx(string machineId)
		{
			InitializeComponent();
			this.tmp_vm = (PC.Common.DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel)) as MainViewModel);
			this.tmp_vm.OnUIStateChange += delegate(object e)
			{
				this.SetUIContent();
			};
			base.DataContext = this.tmp_vm;
			this.SetUIContent();
		}

		private void SetUIContent()
		{
			UserControl uc = null;
			switch (this.tmp_vm.UIState)
			{
			case eUIState.Nomal:
				uc = new Page_S0();
				break;
			case eUIState.Scaning:
				uc = new Page_S1();
				break;
			case eUIState.ScanCompleted:
				uc = new Page_S2();
				break;
			case eUIState.Fixing:
				uc = new Page_S3();
				break;
			case eUIState.FixedCompleted:
				uc = new Page_S2();
				break;
			case eUIState.CanceCompleted:
				uc = new Page_S2();
				break;
			case eUIState.Abnormal:
				uc = new Page_S2();
				break;
			}
			// A state outside the switch leaves the current page in place.
			if (uc == null)
			{
				return;
			}
			base.Content = null;
			base.Content = uc;
		}
	}
}
