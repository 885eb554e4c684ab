/*
 * Dialog window placed over the main window at the same size and position, showing a loading mask,
 * jMask1. The mask's visibility and message come from the ShowMask and Message properties, or from
 * the view model's ShowMask and MaskMessage when the data context is a DialogViewModel. An opening
 * storyboard plays on panelChild on first load. Closing takes two passes. The first Close plays
 * the close storyboard and cancels. When the animation completes, a second Close runs with
 * isExecCloseStoryBoard set and lets the window close. CloseEx sets that flag first, so it closes
 * without the animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Shapes;


namespace PC.Common
{
    /// <summary>
    /// 弹出层 窗口
    /// </summary>
    public partial class WinDialog : BaseWindow
    {
        /// <summary>
        /// 关闭窗口之前先执行关闭动画
        /// </summary>
        protected bool isExecCloseStoryBoard = false;
        /// <summary>
        /// 对话框返回值
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                // The value is kept in the field and also passed to the base window, so OnClosing
                // can hand it to the base again on the second pass.
                dialogResult = value;
                base.DialogResult = value;
            }
        }
        private bool? dialogResult = null;
        private bool _IsLoaded = false;
        public WinDialog()
        {
            InitializeComponent();

            // Width and height are copied from the main window and then pinned by equal minimum
            // and maximum values, so the dialog cannot be resized.
            this.MinWidth = this.Width = Application.Current.MainWindow.Width;
            this.MinHeight = this.Height = Application.Current.MainWindow.Height;
            this.MaxWidth = this.Width;
            this.MaxHeight = this.Height;

            Left = Application.Current.MainWindow.Left;
            Top = Application.Current.MainWindow.Top;
            Title = YSClient.OEMConfig.Title;
            txtCaption.Text = YSClient.OEMConfig.Title;
            this.Loaded += new RoutedEventHandler(WinDialog_Loaded);
            //右上角关闭点击事件
            btnClose.Click += (a, e) => { Close(); };
        }
        /// <summary>
        /// 对话框标题
        /// </summary>
        public string Caption
        {
            get { return this.txtCaption.Text; }
            set { this.txtCaption.Text = value; }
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
          DependencyProperty.Register("ShowMask", typeof(bool), typeof(WinDialog), new PropertyMetadata(OnShowMaskPropertyChanged));
        public static void OnShowMaskPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or empty value leaves the mask unchanged.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                return;
            }
            WinDialog occ = sender as WinDialog;
            if ((bool)e.NewValue)
            {
                occ.jMask1.ShowMask = true;
                return;
            }
            if (!(bool)e.NewValue)
            {
                occ.jMask1.ShowMask = false;
            }
        }/// <summary>
        /// 等待消息
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(WinDialog), new PropertyMetadata(OnMessagePropertyChanged));
        public static void OnMessagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WinDialog occ = sender as WinDialog;
            // Null or empty clears the mask's message instead of leaving the previous text.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                occ.jMask1.Message = string.Empty;
                return;
            }
            occ.jMask1.Message = e.NewValue.ToString();
        }

        private void WinDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // _IsLoaded makes the binding setup and opening animation run only on the first Loaded
            // event, even if Loaded fires again.
            if (!_IsLoaded)
            {
                _IsLoaded = true;
                //注入绑定事件
                if (this.DataContext != null && (this.DataContext is DialogViewModel))
                {
                    var bind = new Binding();
                    bind.Mode = BindingMode.TwoWay;
                    bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    bind.Path = new PropertyPath("ShowMask");
                    bind.Source = this.DataContext; //viewmodel为控件所在ui的datacontext
                    // The mask's ShowMask is bound two-way straight to the view model, bypassing
                    // the window's own ShowMask property.
                    this.jMask1.SetBinding(JLoadingView.ShowMaskProperty, bind);

                    bind = new Binding();
                    bind.Mode = BindingMode.TwoWay;
                    bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    bind.Path = new PropertyPath("MaskMessage");
                    bind.Source = this.DataContext; //viewmodel为控件所在ui的datacontext
                    // MaskMessage is bound to the window's Message property, whose change callback
                    // then copies the text into jMask1.
                    this.SetBinding(MessageProperty, bind);
                }

                if (Resource.LoginMode == eLoginMode.MainMode)
                {
                    panelBG.Margin = new Thickness(2);
                    panelBG.CornerRadius = new CornerRadius(2);
                }

                var sb = StoryboardEx.getOpenStoryboard(panelChild);
                sb.Begin();
            }
        }
        /// <summary>
        /// 关闭对话框 执行关闭动画
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Second pass: the close animation has finished or CloseEx was called, so the stored
            // result goes to the base and the close proceeds.
            if (isExecCloseStoryBoard)
            {
                base.DialogResult = DialogResult;
                base.OnClosing(e);
                return;
            }
            Storyboard closeSB = StoryboardEx.getCloseStoryboard(panelChild);
            // With no close storyboard the window closes at once.
            if (closeSB == null)
            {
                base.OnClosing(e);
                return;
            }
            closeSB.Completed += (a, x) =>
            {
                // Close is queued on the dispatcher after the flag is set, so the next OnClosing
                // takes the pass-through branch instead of starting the animation again.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    isExecCloseStoryBoard = true;
                    this.Close();
                }));
            };
            closeSB.Begin();
            // Cancelling keeps the window open while the animation plays. Without it the window
            // would close before the storyboard runs.
            e.Cancel = true;
        }
        //内部调用关闭窗体
        public void CloseEx()
        {
            // Setting the flag first makes OnClosing skip the animation.
            isExecCloseStoryBoard = true;
            this.Close();
        }
    }
}
