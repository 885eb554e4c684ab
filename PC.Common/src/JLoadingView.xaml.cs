/*
 * Provides a loading overlay whose visibility and animation follow the ShowMask dependency
 * property and whose caption follows Message. The two property-changed callbacks drive named XAML
 * elements directly. ShowMask toggles the control's own Visibility and starts or stops the
 * Storyboard_Loading resource, while Message fills and shows or hides txtMsg. CornerRadius and
 * Background simply forward to the Bd element.
 */
using System.Windows;
using System.Windows.Controls;

namespace PC.Common
{
    /// <summary>
    /// JLoadingView.xaml 的交互逻辑
    /// </summary>
    public partial class JLoadingView : UserControl
    {
        /// <summary>
        /// No default value is given, so ShowMask starts as false and the callback first does work
        /// when it becomes true.
        /// </summary>
        public static readonly DependencyProperty ShowMaskProperty =
            DependencyProperty.Register("ShowMask", typeof(bool), typeof(JLoadingView),
                new PropertyMetadata(OnShowMaskPropertyChanged));

        public bool ShowMask
        {
            get { return (bool)this.GetValue(ShowMaskProperty); }
            set { this.SetValue(ShowMaskProperty, value); }
        }

        public static void OnShowMaskPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                return;
            }

            JLoadingView loadView = sender as JLoadingView;
            var toggleStoryBoard = loadView.Resources["Storyboard_Loading"] as System.Windows.Media.Animation.Storyboard;
            if ((bool)e.NewValue)
            {
                // The check is on Visibility rather than on the old property value, so a control
                // that is already visible leaves the storyboard alone instead of restarting it.
                if (loadView.Visibility == Visibility.Visible)
                {
                    return;
                }
                loadView.Visibility = Visibility.Visible;
                toggleStoryBoard.Begin();
            }
            else
            {
                if ((bool)e.NewValue == false)
                {
                    if (loadView.Visibility == Visibility.Collapsed)
                    {
                        return;
                    }
                    loadView.Visibility = Visibility.Collapsed;
                    toggleStoryBoard.Stop();
                }
            }
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(JLoadingView),
                new PropertyMetadata(OnMessagePropertyChanged));

        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        public static void OnMessagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            JLoadingView loadView = sender as JLoadingView;
            // Null and empty text both collapse txtMsg, so the caption takes no layout space when
            // there is no message.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                loadView.txtMsg.Text = string.Empty;
                loadView.txtMsg.Visibility = Visibility.Collapsed;
            }
            else
            {
                loadView.txtMsg.Text = e.NewValue.ToString();
                loadView.txtMsg.Visibility = Visibility.Visible;
            }
        }

        public System.Windows.CornerRadius CornerRadius
        {
            get { return this.Bd.CornerRadius; }
            set { this.Bd.CornerRadius = value; }
        }

        /// <summary>
        /// Declared on this class, it hides the inherited Background: setting it through a
        /// JLoadingView reference colours Bd, but code holding the control as a Control sets the
        /// UserControl's own background instead. Neither this nor CornerRadius is a dependency
        /// property, so neither can be a binding target.
        /// </summary>
        public System.Windows.Media.Brush Background
        {
            get { return Bd.Background; }
            set { Bd.Background = value; }
        }

        /// <summary>
        /// InitializeComponent creates txtMsg, Bd and the storyboard resource, which the callbacks
        /// and the forwarding properties rely on.
        /// </summary>
        public JLoadingView()
        {
            InitializeComponent();
        }
    }
}
