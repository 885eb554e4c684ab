using System.Windows.Controls;

namespace DormeDor.ToolBox.OptLeak
{
	/// <summary>
	/// Results page shown after a scan, a fix run, a cancelled run or an error.
	/// </summary>
	public partial class Page_S2 : UserControl
	{
		public Page_S2()
		{
			this.InitializeComponent();
		}
	}
}
