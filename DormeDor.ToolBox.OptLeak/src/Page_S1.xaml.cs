/*
 * Hosts the scan page. It keeps the scroll viewer pinned to the bottom, and lets a click on a
 * panel toggle one of two checkboxes, chosen by that panel's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// Leak界面
    /// </summary>
    public partial class Page_S1 : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Page_S1()
        {
            InitializeComponent();

            // Every scroll change, including a user scroll or new content, jumps back to the end,
            // so the viewer always shows the latest output.
            this.scrollViewer1.ScrollChanged += (ws, we) =>
            {
                this.scrollViewer1.ScrollToEnd();
            };
        }

        /// <summary>
        /// 打开跟漏洞情况说明界面
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CheckBox preCheckbox = null;
            // Tag "0" toggles chkLeak1 and "1" toggles chkLeak2. Any other Tag leaves preCheckbox
            // null, so nothing changes. FindName resolves the name in the panel's namescope.
            if ((sender as FrameworkElement).Tag.ToString() == "0")
            {
                preCheckbox = (sender as FrameworkElement).FindName("chkLeak1") as CheckBox;
            }
            else if ((sender as FrameworkElement).Tag.ToString() == "1")
            {
                preCheckbox = (sender as FrameworkElement).FindName("chkLeak2") as CheckBox;
            }

            if (preCheckbox != null)
                preCheckbox.IsChecked = !preCheckbox.IsChecked.Value;
        }
    }
}
