/*
 * Shows one vulnerability entry. When the entry loads, its extra-detail and download buttons
 * appear only if the bound item carries a web page or a download address. Clicking a button opens
 * the address held in that button's Tag in the browser.
 */
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 单个漏洞项
    /// </summary>
    public partial class LeakDetailUI : UserControl
    {
        public LeakDetailUI()
        {
            InitializeComponent();

            // The buttons are set up in Loaded rather than here, because the item's DataContext is
            // checked at that point.
            this.Loaded += LeakDetailUI_Loaded;
        }

        private void LeakDetailUI_Loaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as SysVulVO;
            // If the DataContext is not a SysVulVO, or its Tag is not a JRpc.Vulfix.SysVul, both
            // buttons keep whatever visibility the XAML gave them.
            if (model == null || !(model.Tag is JRpc.Vulfix.SysVul))
                return;

            var tmp_data = model.Tag as JRpc.Vulfix.SysVul;
            if (!string.IsNullOrEmpty(tmp_data.strWebPage))
                this.btnMoreDetail.Visibility = Visibility.Visible;

            if (!string.IsNullOrEmpty(tmp_data.strDownUrl))
                this.btnDownUrl.Visibility = Visibility.Visible;
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty Tag means there is no address, so the click does nothing.
            if ((sender as FrameworkElement).Tag == null)
                return;

            var url = (sender as FrameworkElement).Tag.ToString();
            if (string.IsNullOrEmpty(url))
                return;

            PC.Common.Resource.OpenBrower(url);
        }
    }
}
