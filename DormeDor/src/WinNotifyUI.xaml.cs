/*
 * Shows a pop-up in the bottom-right corner that displays queued alert items one at a time for one
 * machine id. AddNotify appends items to NotifyItems, makes the head the current item, renders it
 * with setNotify and reveals the window through ShowWindow. Later items wait until the next button
 * drops the head. A 20-second timer, started on show and on mouse leave and stopped on mouse
 * enter, closes the window through the Storyboard2 resource, which also unregisters the NoneRemind
 * messenger listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PC.Common;
using PC.Login;

namespace DormeDor
{
    /// <summary>
    /// WinNotifyUI.xaml 的交互逻辑
    /// </summary>
    public partial class WinNotifyUI : Window
    {
        /// <summary>
        /// Auto-close timer. It is null whenever none is running, because DisposeTimer clears it
        /// and WhileCheck recreates it.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// The alert being shown. Once set it is never cleared, so AddNotify treats non-null as
        /// "something is already displayed".
        /// </summary>
        protected WarningWindowEx ItemDataContent;

        /// <summary>
        /// When true, WhileCheck stops any running timer and starts none, so the window stays open
        /// until it is closed explicitly.
        /// </summary>
        protected bool isCloseTimer = false;

        private bool IsFormLoaded { get; set; }

        public string machineId { get; private set; }

        /// <summary>
        /// Gates the NoneRemind callback; when false, incoming messages leave the checkbox
        /// untouched.
        /// </summary>
        protected bool IsRegisterNotifyEnable = true;

        #region 计算值
        /// <summary>
        /// Right edge of the work area minus the window width and a 5 px margin, e.g. 1920 - 300 -
        /// 5 = 1615.
        /// </summary>
        private double LeftValue
        {
            get
            {
                double width = SystemParameters.WorkArea.Width;
                return width - Width - 5;
            }
        }

        /// <summary>
        /// Same rule vertically, e.g. a work area 1040 high and a window 200 high give 835.
        /// </summary>
        private double TopValue
        {
            get
            {
                double height = SystemParameters.WorkArea.Height;
                return height - Height - 5;
            }
        }

        #endregion

        /// <summary>
        /// Queue of pending alerts; index 0 is always the one on screen.
        /// </summary>
        protected List<WarningWindowEx> NotifyItems { get; set; }

        public WinNotifyUI()
        {
            WinNotifyUIEx("SYVIZA-DORMEDOR-2015");
        }

        public WinNotifyUI(string machineId)
        {
            WinNotifyUIEx(machineId);
        }

        /// <summary>
        /// 设置关联的集中器ID
        /// </summary>
        /// <param name="machineId"></param>
        public void WinNotifyUIEx(string machineId)
        {
            InitializeComponent();

            this.machineId = machineId;

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            NotifyItems = new List<WarningWindowEx>();

            //监听：屏蔽提示框配置
            IMessengerEx.Register(machineId, this, eNotifyType.NoneRemind,
                (o) =>
                {
                    // The update is posted to the Dispatcher so the checkbox is only touched on
                    // the UI thread.
                    Dispatcher.BeginInvoke(new Action(()=>
                        {
                            if (IsRegisterNotifyEnable)
                            {
                                setNoRemindValue();
                            }
                        }));
                });

            IsFormLoaded = false;
            this.Loaded += NotifyWindow_Loaded;
        }

        void NotifyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again, for example after re-showing, so this guard keeps the
            // handlers below from being attached twice.
            if (IsFormLoaded)
            {
                return; //只加载一次
            }
            IsFormLoaded = true; //设置成已经加载
            this.MouseEnter += (a, d) =>
                {
                    DisposeTimer();
                };
            this.MouseLeave += (a, d) =>
                {
                    WhileCheck();
                };
            this.BgTitle.MouseMove += (ws, we) =>
                {
                    if (we.LeftButton == MouseButtonState.Pressed) DragMove();
                };
            this.btnClose.Click += (ws, we) =>
                {
                    CloseWindow();
                };

            chkAlertMsg.Click += new RoutedEventHandler(chkRemind_Click);
            //需求：修改多条消息提示时点击下一页时显示配置
            btnNext.Click += new RoutedEventHandler(btnNext_Click);

            // The window stays hidden, already parked bottom-right, until ShowWindow reveals it.
            this.Visibility = System.Windows.Visibility.Hidden;
            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Top = TopValue;
            this.Left = LeftValue;
        }

        /// <summary>
        /// "不再提醒" switches the current alert's type off for this server (on again when
        /// unchecked), as the alert list's no-remind button does.
        /// </summary>
        protected virtual void chkRemind_Click(object sender, RoutedEventArgs e)
        {
            if (ItemDataContent == null)
            {
                return;
            }
            // The checkbox means "do not remind", while the stored setting's IsChecked means
            // "enabled", hence the inversion below.
            ItemDataContent.noRemind = chkAlertMsg.IsChecked == true;
            ServerNotifyViewModel tmp_vm = ServerNotifyViewModel.CreateInstance(machineId);
            AlertNotifyVO tmp_item = tmp_vm.getNotifyType(ItemDataContent.type);
            if (tmp_item == null)
            {
                return;
            }
            tmp_item.IsChecked = !ItemDataContent.noRemind;
            tmp_vm.SaveNotifySetting(new List<AlertNotifyVO>() { tmp_item }, null);
        }

        protected void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After dropping the head, ElementAt(0) throws if the queue is now empty. The
                // catch then leaves the previous item displayed.
                NotifyItems.RemoveAt(0);
                setNextButton();

                ItemDataContent = NotifyItems.ElementAt(0);
                setNotify();
                //滚动至顶部
                ScrollViewer1.ScrollToHome();
            }
            catch { }
        }

        protected void WhileCheck()
        {
            DisposeTimer();
            // DisposeTimer runs first, so every call restarts the full 20 seconds rather than
            // stacking timers.
            if (isCloseTimer) return;

            timer = new System.Timers.Timer();
            timer.Interval = 20000; //20秒停止
            timer.Elapsed += (a, d) =>
            {
                // Elapsed fires on a thread-pool thread, so the timer is disposed there and
                // closing is marshalled to the UI thread.
                DisposeTimer();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    CloseWindow();
                }));
            };
            timer.Start();
        }

        protected void DisposeTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Close();
                timer.Dispose();
                timer = null;
            }
        }

        public void CloseWindow()
        {
            // Hide, unregister and Close run only after the closing animation completes.
            Storyboard mt2 = this.Resources["Storyboard2"] as Storyboard;
            mt2.Completed += (ws, we) =>
                {
                    Hide();
                    IMessengerEx.Unregister(machineId, this, eNotifyType.NoneRemind);
                    Close();
                };
            mt2.Begin();
        }

        protected void ShowWindow()
        {
            // An already visible window keeps its running timer and is not re-animated.
            if (this.Visibility == System.Windows.Visibility.Visible) return;

            WhileCheck();

            // The position is recomputed on each show so a work area that changed since load still
            // yields the bottom-right corner.
            if (Left != LeftValue)
            {
                Left = LeftValue;  //不断计后的左边
            }
            if (Top != TopValue)
            {
                Top = TopValue;    //不断计后的上边
            }

            this.Visibility = System.Windows.Visibility.Visible;
            Topmost = true;
            Storyboard mt1 = this.Resources["Storyboard1"] as Storyboard;
            mt1.Begin();
        }

        public void AddNotify(WarningWindowEx param)
        {
            if (param == null) return;
            this.AddNotify(new List<WarningWindowEx>() { param });
        }

        public void AddNotify(List<WarningWindowEx> param)
        {
            if (param == null || param.Count == 0) return;
            NotifyItems.AddRange(param);
            setNextButton();
            // When an item is already displayed, new items are only queued; the title count and
            // next button above still update.
            if (ItemDataContent != null) return;     //不能用IsVisible来判断，它可能是隐藏了的

            ItemDataContent = NotifyItems.ElementAt(0);
            setNotify();
            ShowWindow();
        }

        private void setNextButton()
        {
            // With three queued items the title reads 报警信息(3条) and the next button appears; with
            // zero or one, the plain title is shown and the button is hidden.
            if (NotifyItems.Count > 1)
            {
                txtTitle.Text = string.Format("报警信息({0}条)", NotifyItems.Count);
                btnNext.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                txtTitle.Text = "报警信息";
                btnNext.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        protected virtual void setNoRemindValue()
        {
            chkAlertMsg.IsChecked = ItemDataContent != null && ItemDataContent.noRemind;
        }

        /// <summary>
        /// Shows the current alert: type, description and advice, its source and time.
        /// </summary>
        protected virtual void setNotify()
        {
            // Type, description and advice are shown on three separate lines.
            txtPropose.Text = string.Join(Environment.NewLine, ItemDataContent.type, ItemDataContent.desc, ItemDataContent.propose);
            txtFrom.Text = ItemDataContent.from;
            txtFrom2.Text = ItemDataContent.time;
            setNoRemindValue();
        }
    }
}
