using System.Windows.Controls;

namespace DormeDor.ToolBox.OptLeak
{
	public partial class LeakTimeoutUI : UserControl
	{
		/// <summary>
		/// The view only builds its XAML; its grid data comes from the inherited DataContext.
		/// </summary>
		public LeakTimeoutUI()
		{
			this.InitializeComponent();
		}
	}
}
