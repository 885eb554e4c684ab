/*
 * A user control that sizes its host once, when it first loads, and switches between two message
 * elements when a check control is checked. On the first Loaded event it sets the window from
 * Resource.GetWindow to a minimum and current width of 280. When no window is returned, it sets
 * its own width to 300.
 */
namespace DormeDor.ServerPage
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// CloneAccountUI.xaml 的交互逻辑
    /// </summary>
    public partial class CloneAccountUI : UserControl
    {
        /// <summary>
        /// Set on the first Loaded event so the sizing runs only once, since WPF can raise Loaded
        /// again when the control re-enters a visual tree.
        /// </summary>
        private bool isLoaded = false;

        public CloneAccountUI()
        {
            this.InitializeComponent();
            this.Loaded += CloneAccountUI_Loaded;
        }

        void CloneAccountUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
                return;
            isLoaded = true;

            Window wnd = PC.Common.Resource.GetWindow(this);
            if (wnd != null)
            {
                wnd.MinWidth = 280;
                wnd.Width = 280;
            }
            else
            {
                this.Width = 300;
            }
        }

        /// <summary>
        /// Needs a sender that is a FrameworkElement with a non-null Tag, and a FrameworkElement
        /// parent whose FindName resolves txtMsg1 and txtMsg2. Tag "1" shows txtMsg1 and collapses
        /// txtMsg2, "2" does the reverse, and any other Tag changes nothing.
        /// </summary>
        private void chkAcc_Checked(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement).Tag.ToString() == "1")
            {
                ((((sender as FrameworkElement).Parent) as FrameworkElement).FindName("txtMsg1") as FrameworkElement).Visibility = Visibility.Visible;
                ((((sender as FrameworkElement).Parent) as FrameworkElement).FindName("txtMsg2") as FrameworkElement).Visibility = Visibility.Collapsed;
            }
            else if ((sender as FrameworkElement).Tag.ToString() == "2")
            {
                ((((sender as FrameworkElement).Parent) as FrameworkElement).FindName("txtMsg1") as FrameworkElement).Visibility = Visibility.Collapsed;
                ((((sender as FrameworkElement).Parent) as FrameworkElement).FindName("txtMsg2") as FrameworkElement).Visibility = Visibility.Visible;
            }
        }
    }
}
