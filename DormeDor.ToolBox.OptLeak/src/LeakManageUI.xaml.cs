using System.Windows.Controls;

namespace DormeDor.ToolBox.OptLeak
{
	/// <summary>
	/// Patch manager: tab 0 ignored, 1 installed, 2 expired patches.
	/// </summary>
	public partial class LeakManageUI : UserControl
	{
		public LeakManageUI()
		{
			this.InitializeComponent();
		}

		public int ControlIndex
		{
			get { return this.tabControl1.SelectedIndex; }
			set { this.tabControl1.SelectedIndex = value; }
		}
	}
}
