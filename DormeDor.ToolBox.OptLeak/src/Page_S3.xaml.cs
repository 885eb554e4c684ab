/*
 * Clicking a panel flips a checkbox found by name. A Tag of "0" picks chkLeak1 and "1" picks
 * chkLeak2; any other Tag does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DormeDor.ToolBox.OptLeak
{
	public partial class Page_S3 : UserControl
	{
		public Page_S3()
		{
			this.InitializeComponent();
		}

		private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			CheckBox checkBox = (sender as FrameworkElement).Tag.ToString() == "0" ? ((sender as FrameworkElement).FindName("chkLeak1") as CheckBox) : null;
			if ((sender as FrameworkElement).Tag.ToString() == "1")
			{
				checkBox = ((sender as FrameworkElement).FindName("chkLeak2") as CheckBox);
			}
			if (checkBox != null)
			{
				checkBox.IsChecked = !checkBox.IsChecked.Value;
			}
		}
	}
}
