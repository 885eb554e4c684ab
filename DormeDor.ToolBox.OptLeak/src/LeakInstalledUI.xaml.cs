/*
 * Code-behind that only loads this control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace DormeDor.ToolBox.OptLeak
{
	public partial class LeakInstalledUI : UserControl
	{
		public LeakInstalledUI()
		{
			this.InitializeComponent();
		}
	}
}
