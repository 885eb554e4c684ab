/*
 * Base class for the application's main borderless window. The constructor forces a transparent,
 * chrome-less, resizable, centred window with the StoryboardWindow style. Closing takes two
 * passes. The first OnClosing may ask for confirmation, cancels the real close and plays one of
 * three randomly chosen close animations. When the animation finishes, it releases the login
 * connection and mutex and calls Close again, which the isExecCloseStoryBoard flag lets through.
 * Because WindowStyle is None, resizing comes from a Win32 message hook (AddHook and RemoveHook)
 * whose WndProc answers WM_NCHITTEST with edge and corner hit-test codes.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using PC.Common;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace PC.Common
{
    public class BaseMainWindow : Window
    {
        public bool IsExit { get; set; }
        /// <summary>
        /// Set only by the close animation's Completed handler; once true, OnClosing lets the close
        /// proceed instead of animating again.
        /// </summary>
        protected bool isExecCloseStoryBoard = false;
        protected ClientVersionViewModel tmp_client_version_vm;
        /// <summary>
        /// Tray icon that OnClosing hides before the close animation; it is not created here, so it
        /// must be assigned before the window is closed.
        /// </summary>
        protected NotifyIcon notifyIcon;
        /// <summary>
        /// True only while the exit confirmation box is open, so derived code can tell that a close
        /// prompt is pending.
        /// </summary>
        protected bool isExecCloseing = false;
        public BaseMainWindow()
        {
            // Calls the virtual setWindowAttribute from the constructor, so an override runs
            // before the derived constructor's body.
            setWindowAttribute();
        }

        protected virtual void setWindowAttribute()
        {
            // WPF requires AllowsTransparency to be set before the window is shown and only
            // together with WindowStyle None, which the next block enforces.
            if (AllowsTransparency == false)
            {
                AllowsTransparency = true;
            }
            if (WindowStyle != WindowStyle.None)
            {
                WindowStyle = WindowStyle.None;
            }

            this.WindowState = WindowState.Normal;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (this.ResizeMode != ResizeMode.CanResize)
            {
                this.ResizeMode = ResizeMode.CanResize;
            }
            ShowInTaskbar = true;

            // The as-cast leaves Style null when the StoryboardWindow resource is missing or is
            // not a Style.
            this.Style = System.Windows.Application.Current.Resources["StoryboardWindow"] as Style;
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Second pass: reached from the Close call in the animation handler, so the close goes
            // through normally.
            if (isExecCloseStoryBoard)//动画完成后才关闭掉
            {
                base.OnClosing(e);
                return;
            }
            isExecCloseing = true;
            // IsExit is set by CloseEx; when it is true the confirmation box is skipped.
            if (IsExit == false)
            {
                if (MessageBox.Show(this, "是否确认退出？", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    isExecCloseing = false;
                    e.Cancel = true;
                    return;
                }
            }
            isExecCloseing = false;

            notifyIcon.Visible = false;
            ShowInTaskbar = false;
            // Next(0, 3) yields 0, 1 or 2, which picks one of the three close storyboards below.
            int val = new Random().Next(0, 3);
            Storyboard story_board;
            if (val == 0)
            {
                story_board = StoryboardEx.getCloseStoryboard(this);
            }
            else if (val == 1)
            {
                story_board = StoryboardEx.getCloseStoryboardY(this);
            }
            else
            {
                story_board = StoryboardEx.getCloseStoryboardX(this);
            }
            // The handler sets isExecCloseStoryBoard before calling Close; in the reverse order
            // Close would re-enter the animation path. An exception is logged and the steps after
            // it, including Close, are skipped.
            story_board.Completed += delegate(object cs, EventArgs ca)
            {
                try
                {
                    this.Hide();
                    this.isExecCloseStoryBoard = true;
                    // JRemote login mode releases the view models; every other mode disconnects
                    // the cloud login instance.
                    if (Resource.LoginMode == eLoginMode.JRemote)
                    {
                        MainSingleViewModel.ReleaseAll();
                    }
                    else
                    {
                        YSCloudLogin.CreateInstance().DisConnect();
                    }
                    JMutex.ReleaseMutex();
                    this.Close();
                }
                catch (Exception ex)
                {
                    ClientLog.ConsoleLog(ex);
                }
            };
            story_board.Begin();
            // Cancels this first close so the window stays open while the animation runs.
            e.Cancel = true;
        }

        /// <summary>
        /// 带参数的关闭
        /// </summary>
        public void CloseEx()
        {
            // Setting IsExit first makes OnClosing skip the confirmation prompt.
            this.IsExit = true;
            this.Close();
        }

        /// <summary>
        /// 主动关闭窗口
        /// </summary>
        public void BaseClose()
        {
            this.CloseEx();
        }

        #region 改变窗口大小的功能

        protected void AddHook()
        {
            // A null AllowResizeHook counts as allowed; only an explicit false disables the hook.
            if (Resource.AllowResizeHook.HasValue)
            {
                if (!Resource.AllowResizeHook.Value)
                {
                    return;
                }
            }
            if (base_win_hook != null)  //已经添加Hook不再添加
            {
                return;
            }
            // FromVisual finds no HwndSource before the window has a handle, so a call made too
            // early, for example before SourceInitialized, adds nothing.
            HwndSource hwnd_source = HwndSource.FromVisual(this) as HwndSource; //获取主窗体句柄
            if (hwnd_source == null)
            {
                return;
            }
            try
            {
                // The delegate is kept in base_win_hook so RemoveHook can remove the same
                // instance.
                base_win_hook = new HwndSourceHook(this.WndProc);
                hwnd_source.AddHook(base_win_hook); //添加回调函数
            }
            catch { }

        }

        protected void RemoveHook()
        {
            if (base_win_hook == null)
            {
                return;
            }
            HwndSource hwnd_source = HwndSource.FromVisual(this) as HwndSource; //获取主窗体句柄

            if (hwnd_source == null)
            {
                return;
            }
            try
            {
                hwnd_source.RemoveHook(base_win_hook); //移除回调函数
                // Cleared only after removal succeeds, which lets AddHook attach the hook again
                // later.
                base_win_hook = null;
            }
            catch { }
        }

        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int WM_NCHITTEST = 0x84;
            // Every other message returns zero with handled left false, so WPF's normal processing
            // continues.
            if (msg != WM_NCHITTEST)
            {
                return IntPtr.Zero;
            }

            // Corners use an 8-unit band, wider than the 5-unit edge band, and are tested first so
            // a point near two edges resizes diagonally.
            Int32 fix = 8;
            Int32 gripSize = 5;
            Point mouseLocation = new Point(0, 0);
            // lParam packs the screen point: X in the low 16 bits and Y in the next 16, each cast
            // to short so negative coordinates on monitors left of or above the primary one
            // survive.
            mouseLocation.X = (short)(lParam.ToInt64() & 0xFFFF);
            mouseLocation.Y = (short)((lParam.ToInt64() >> 16) & 0xFFFF);
            //left-top
            if (mouseLocation.Y - this.Top <= fix && mouseLocation.X - this.Left <= fix)
            {
                // Example: with Left 100 and Top 50, a point at (104, 55) gives 4 and 5, both
                // within 8, so the top-left corner is reported.
                handled = true;
                return (IntPtr)(int)HitTest.HTTOPLEFT;
            }
            //left-bottom
            if (this.ActualHeight + this.Top - mouseLocation.Y <= fix && mouseLocation.X - this.Left <= fix)
            {
                handled = true;
                return (IntPtr)(int)HitTest.HTBOTTOMLEFT;
            }

            //right-top
            if (mouseLocation.Y - this.Top <= fix && this.ActualWidth + this.Left - mouseLocation.X <= fix)
            {
                handled = true;
                return (IntPtr)(int)HitTest.HTTOPRIGHT;
            }
            //right-bottom
            if (this.ActualWidth + this.Left - mouseLocation.X <= fix && this.ActualHeight + this.Top - mouseLocation.Y <= fix)
            {
                handled = true;
                return (IntPtr)(int)HitTest.HTBOTTOMRIGHT;
            }

            // Example: with Left 100 and ActualWidth 800, X 898 lies 2 inside the right edge; if
            // no corner matched, the left test gives 798 and fails, and HTRIGHT is returned.
            if (mouseLocation.X - this.Left <= gripSize)
            {
                handled = true;
                return (IntPtr)(int)HitTest.HTLEFT;
            }
            if (this.ActualWidth + this.Left - mouseLocation.X <= gripSize)
            {
                handled = true;
                return (IntPtr)(int)HitTest.HTRIGHT;
            }
            if (mouseLocation.Y - this.Top <= gripSize)
            {
                handled = true;
                return (IntPtr)(int)HitTest.HTTOP;
            }
            if (this.ActualHeight + this.Top - mouseLocation.Y <= gripSize)
            {
                handled = true;
                return (IntPtr)(int)HitTest.HTBOTTOM;
            }
            // Points away from all edges fall through unhandled and keep the default hit test.
            return IntPtr.Zero;
        }
        private HwndSourceHook base_win_hook = null;

        /// <summary>
        /// Win32 hit-test codes; WndProc returns the edge and corner values cast to IntPtr as its
        /// result.
        /// </summary>
        private enum HitTest
        {
            HTERROR = (-2),
            HTTRANSPARENT = (-1),
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            HTSIZE = HTGROWBOX,
            HTMENU = 5,
            HTHSCROLL = 6,
            HTVSCROLL = 7,
            HTMINBUTTON = 8,
            HTMAXBUTTON = 9,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17,
            HTBORDER = 18,
            HTREDUCE = HTMINBUTTON,
            HTZOOM = HTMAXBUTTON,
            HTSIZEFIRST = HTLEFT,
            HTSIZELAST = HTBOTTOMRIGHT,
            HTOBJECT = 19,
            HTCLOSE = 20,
            HTHELP = 21
        }

        #endregion

    }
}
