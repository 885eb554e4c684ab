/*
 * Lets the user choose a close mode. On first load it sizes the host window to 170 high and to the
 * control's Width. Cancel closes the host with false; submit records in IsResetLogin whether
 * rdoReLogin is checked and closes with true.
 */
namespace PC.Controls
{
    using PC.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// JSingleCloseModeUI.xaml 的交互逻辑
    /// </summary>
    public partial class JSingleCloseModeUI : UserControl
    {
        public bool IsResetLogin { get; private set; }

        public JSingleCloseModeUI()
        {
            InitializeComponent();

            this.Loaded += JSingleCloseModeUI_Loaded;
        }

        /// <summary>
        /// Repeat Loaded events return early, so the window is not resized again and the button
        /// handlers are not added twice.
        /// </summary>
        private bool isInit = false;
        void JSingleCloseModeUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }

            isInit = true;

            var window = PC.Common.Resource.GetWindow(this);
            if (window != null)
            {
                window.MinHeight = 170;
                // Setting the height and width equal to their minimums makes the window open at
                // exactly that size and stops it from shrinking below it.
                window.Height = window.MinHeight;
                window.MinWidth = this.Width;
                window.Width = window.MinWidth;
            }

            this.btnCancel.Click += (o, s) =>
                {
                    JElementHelper.Close(this, false);
                };

            this.btnSubmit.Click += (o, s) =>
                {
                    // IsChecked is a nullable bool, so both null and false give false.
                    this.IsResetLogin = rdoReLogin.IsChecked != null && rdoReLogin.IsChecked == true;
                    JElementHelper.Close(this, true);
                };
        }
    }
}
