/*
 * Guide is a hint panel with a text, an arrow image and a button. Each of its three string
 * dependency properties has a change callback that copies the new value straight into a named XAML
 * element. Clicking the button hides the panel and then raises the panel's own bubbling Click
 * routed event, so containers can react.
 */
namespace PC.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Guide.xaml 的交互逻辑
    /// </summary>
    public partial class Guide : UserControl
    {
        public Guide()
        {
            InitializeComponent();
        }

        #region  //描述提示

        public string Desc
        {
            get
            {
                return (string)GetValue(DescProperty);
            }
            set
            {
                SetValue(DescProperty, value);
            }
        }

        public static readonly DependencyProperty DescProperty
            = DependencyProperty.Register("Desc"
            , typeof(string)
            , typeof(Guide)
            , new PropertyMetadata(OnDescPropertyChanged)
            );

        /// <summary>
        /// Copies the new Desc into tbContent as text. A null new value returns early, so clearing
        /// Desc leaves the previous text on screen.
        /// </summary>
        public static void OnDescPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var guide = sender as Guide;
            if (e.NewValue == null)
            {
                return;
            }
            guide.tbContent.Text= e.NewValue.ToString();
        }
        #endregion

        #region 箭头方向
        public string ArrowOrientation
        {
            get
            {
                return (string)GetValue(ArrowOrientationProperty);
            }
            set
            {
                SetValue(ArrowOrientationProperty, value);
            }
        }

        public static readonly DependencyProperty ArrowOrientationProperty
            = DependencyProperty.Register("ArrowOrientation"
            , typeof(string)
            , typeof(Guide)
            , new PropertyMetadata(OnArrowOrientationPropertyChanged)
            );

        /// <summary>
        /// Only the exact, case-sensitive strings "Left" and "Right" switch the image brush to the
        /// matching arrow picture from the application's resources. Any other string, and null,
        /// leave the current image unchanged.
        /// </summary>
        public static void OnArrowOrientationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var guide = sender as Guide;
            if (e.NewValue == null)
            {
                return;
            }
            if (e.NewValue.ToString() == "Left")//左指
            {
                guide.image.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Images/skin/g01/guide_leftArrow.png"));
            }
            else if (e.NewValue.ToString() == "Right")//右指
            {
                guide.image.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Images/skin/g01/guide_rightArrow.png"));
            }
        }
        #endregion

        #region 按钮文字
        public string ButtonText
        {
            get
            {
                return (string)GetValue(ButtonTextProperty);
            }
            set
            {
                SetValue(ButtonTextProperty, value);
            }
        }

        public static readonly DependencyProperty ButtonTextProperty
            = DependencyProperty.Register("ButtonText"
            , typeof(string)
            , typeof(Guide)
            , new PropertyMetadata(OnButtonTextPropertyChanged)
            );

        /// <summary>
        /// Copies ButtonText into the button's content. Null is ignored, so the button keeps its
        /// last text.
        /// </summary>
        public static void OnButtonTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var guide = sender as Guide;
            if (e.NewValue == null)
            {
                return;
            }
            guide.btn.Content= e.NewValue.ToString();
        }
        #endregion

        #region 按钮点击
         /// <summary>
         /// Because the event bubbles, any ancestor element can handle Guide.Click, not only code
         /// that holds a reference to this control.
         /// </summary>
         public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click",
                                                                                        RoutingStrategy.Bubble,
                                                                                        typeof(
                                                                                            RoutedEventHandler),
                                                                                        typeof(Guide));
        public event RoutedEventHandler Click
        {
            add
            {
                AddHandler(ClickEvent, value);
            }
            remove
            {
                RemoveHandler(ClickEvent, value);
            }
        }
        #endregion
        /// <summary>
        /// The panel is collapsed before Click is raised, so handlers find it already hidden. The
        /// event's source is this Guide, not the inner button.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;

            RoutedEventArgs arg = new RoutedEventArgs(ClickEvent, this);
            this.RaiseEvent(arg);
        }
    }
}
