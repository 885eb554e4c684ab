/*
 * Code-behind for a draggable sub-dialog window whose caption, mask and mask message are driven by
 * properties. Caption writes both the window title and the caption text block, while ShowMask and
 * Message are dependency properties whose change callbacks push values into the jMask1 control. On
 * first Loaded it finds a DialogViewModel from the window's DataContext or the hosted content's,
 * copies its DialogResult onto the window, requeries its SaveCommand whenever WPF requeries
 * commands and unhooks both on Closed. It then picks a caption from existing text, the view
 * model's DlgTitle or the OEM title.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC.Common
{
    /// <summary>
    /// WinSubDialog.xaml 的交互逻辑
    /// </summary>
    public partial class WinSubDialog : StoryboardBaseWindow
    {
        /// <summary>
        /// 是否已经初始化标题
        /// </summary>
        private bool isInit;

        /// <summary>
        /// Held here because CommandManager keeps its handlers only weakly.
        /// </summary>
        private EventHandler requerySave;

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption
        {
            get
            {
                // Reads the text block, so Caption is empty until set in code or XAML.
                return txtCaption.Text;
            }
            set
            {
                Title = value;
                txtCaption.Text = value;
            }
        }
        
        /// <summary>
        /// 是否显示遮罩 
        /// </summary>
        public bool ShowMask
        {
            get { return (bool)GetValue(ShowMaskProperty); }
            set { SetValue(ShowMaskProperty, value); }
        }

        public static readonly DependencyProperty ShowMaskProperty =
            DependencyProperty.Register("ShowMask", typeof(bool), typeof(WinSubDialog),
            new PropertyMetadata(new PropertyChangedCallback(OnShowMaskPropertyChanged)));

        public static void OnShowMaskPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null value is ignored; otherwise the new bool is copied straight onto jMask1.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
                return;

            // The callback is static and shared by every instance, so the target window comes from
            // sender.
            WinSubDialog tag = sender as WinSubDialog;

            //修改界面
            if ((bool)e.NewValue == true)
            {
                tag.jMask1.ShowMask = true;
            }
            else if ((bool)e.NewValue == false)
            {
                tag.jMask1.ShowMask = false;
            }
        }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(WinSubDialog),
            new PropertyMetadata(new PropertyChangedCallback(OnMessagePropertyChanged)));

        public static void OnMessagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WinSubDialog tag = sender as WinSubDialog;
            // Null or empty clears the mask message to string.Empty rather than null.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                tag.jMask1.Message = string.Empty;
                return;
            }

            tag.jMask1.Message = e.NewValue.ToString();
        }
        
        public WinSubDialog()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(WinSubDialog_Loaded);
            
            // DragMove throws if the left button is no longer down when it runs; the exception is
            // swallowed so a stray click cannot break the window.
            this.MouseLeftButtonDown += delegate(object s, MouseButtonEventArgs args) { try { DragMove(); } catch (Exception) { } };
            // Setting DialogResult closes a window shown with ShowDialog; false marks a cancel.
            btnClose.Click += delegate(object s, RoutedEventArgs e) { this.DialogResult = false; };
        }

        /// <summary>
        /// 窗体已加载事件
        /// </summary>
        void WinSubDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the wiring below run once per window, so handlers are not added twice if
            // Loaded is raised again.
            if (isInit)
                return;

            isInit = true;
            // A non-null window DataContext wins even if it is not a DialogViewModel, in which
            // case the result is null and the hosted child is not tried.
            DialogViewModel contentViewModel = (this.DataContext ?? (panelContent.Child as FrameworkElement)?.DataContext) as DialogViewModel;
            if (contentViewModel != null)
            {
                // The view model closes the dialog through its DialogResult, and its Save command
                // is requeried whenever WPF requeries commands.
                PropertyChangedEventHandler onResult = (s, args) =>
                {
                    // A null DialogResult from the view model is ignored, and nothing is copied
                    // once the window is hidden.
                    if (args.PropertyName == "DialogResult" && contentViewModel.DialogResult.HasValue && this.IsVisible)
                    {
                        this.DialogResult = contentViewModel.DialogResult;
                    }
                };
                requerySave = (s, args) => contentViewModel.SaveCommand.RaiseCanExecuteChanged();
                contentViewModel.PropertyChanged += onResult;
                CommandManager.RequerySuggested += requerySave;
                // Both subscriptions are removed on Closed, so a view model reused by a later
                // dialog no longer drives this closed window.
                Closed += (s, args) =>
                {
                    contentViewModel.PropertyChanged -= onResult;
                    CommandManager.RequerySuggested -= requerySave;
                };
            }
            if (string.IsNullOrEmpty(txtCaption.Text) && !(this.DataContext is DialogViewModel))
            {
                // Without a view model the OEM title fills an empty caption and the window title.
                Caption = YSClient.OEMConfig.Title;
            }

            // Example: with no caption set and a DialogViewModel as DataContext, the OEM step
            // above is skipped and execution continues here to use DlgTitle, or the OEM title if
            // DlgTitle is empty.
            if (!string.IsNullOrEmpty(this.Caption))
                return;

            // Unlike the lookup above, this uses only the window's DataContext, not the hosted
            // child's.
            DialogViewModel dialogViewModel = this.DataContext as DialogViewModel;
            if (dialogViewModel != null && !string.IsNullOrEmpty(dialogViewModel.DlgTitle))
            {
                Caption = dialogViewModel.DlgTitle;
            }
            else
            {
                Caption = YSClient.OEMConfig.Title;
            }
        }
    }
}
