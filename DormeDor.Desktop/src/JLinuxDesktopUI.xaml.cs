/*
 * Hosts an SSH session to a Linux machine inside a WPF tab. A login form is shown first. A
 * successful login launches ysputty.exe with the entered credentials and re-parents its main
 * window into a WinForms panel held by a WindowsFormsHost. Control runs Loaded, then setLoginUI,
 * then tmp_login_ui_OnLogin, then Connect. From Connect it moves either to linuxClient_OnConnected
 * after a delay or back to the login form on an exception, and linuxProcess_OnCloseing also resets
 * to the login form when the client goes away. Owners are told of connection changes through
 * OnStateChange (server, bool) and of the user closing the form through OnClose.
 */
using Microsoft.Win32.SafeHandles;
using PC.Common;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WF = System.Windows.Forms;

namespace DormeDor.Desktop
{
    public partial class JLinuxDesktopUI : UserControl
    {
        #region 变量
        /// <summary>
        /// Returns the previous parent handle, and zero signals failure; SetLastError lets Connect
        /// read the Win32 error code through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern long SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        static extern bool MoveWindow(IntPtr hwnd, int x, int y, int cx, int cy, bool repaint);

        /// <summary>
        /// WPF raises Loaded again each time the control re-enters the visual tree, such as when
        /// its tab is reselected, so this flag keeps the login form from being rebuilt and
        /// auto-login from running again.
        /// </summary>
        private bool isInit = false;
        private MachineInfo server;
        private SingleLoginUserVO desktop_login_vo;
        private WF.Integration.WindowsFormsHost winForm;
        private Window baseWin;
        /// <summary>
        /// Current client process; the delayed callback in Connect compares its captured process
        /// against this field, so a callback left from an older launch does nothing.
        /// </summary>
        private ProcessExpend linuxProcess;
        #endregion

        public event EventHandlerEx2 OnStateChange;
        public event EventHandlerEx OnClose;

        /// <summary>
        /// Set true only in linuxClient_OnConnected and false in the close handler;
        /// server_item_close in MainDesktopUI checks it before calling DisConnect.
        /// </summary>
        public bool Connected
        {
            get;
            private set;
        }


        public JLinuxDesktopUI(MachineInfo param)
        {
            this.InitializeComponent();
            this.server = param;
            this.Loaded += JLinuxDesktopUI_Loaded;
        }

        private void JLinuxDesktopUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;
            this.baseWin = Resource.GetWindow(this);
            // Only the first showing tries auto-login; returns to the form after a failed launch
            // or a closed client pass false.
            setLoginUI(true);
        }

        private void setLoginUI(bool isAutoLogin = false)
        {
            // Both panels are cleared and their visibility swapped so only the login form shows,
            // with no leftover host from a previous session.
            this.panelRemote.Children.Clear();
            this.panelRemote.Visibility = Visibility.Hidden;
            this.panelLogin.Children.Clear();
            this.panelLogin.Visibility = Visibility.Visible;

            var tmp_server = JsonHelper.JsonCopy<MachineInfo>(this.server);
            var __loginUI = new DesktopLoginUI(tmp_server)
            {
                IsAutoLogin = isAutoLogin,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            __loginUI.OnLogin += new EventHandlerEx(tmp_login_ui_OnLogin);
            __loginUI.OnClose += new EventHandlerEx(tmp_login_ui_OnClose);
            this.panelLogin.Children.Add(__loginUI);
        }

        private void tmp_login_ui_OnLogin(object sender)
        {
            // The login form passes the entered credentials as the event sender; any other sender
            // stops here and the mask stays hidden.
            this.desktop_login_vo = sender as SingleLoginUserVO;
            if (this.desktop_login_vo == null)
            {
                return;
            }
            // Without remember, stored credentials for this machine are removed now; with remember
            // they are only stored later in linuxClient_OnConnected.
            if (!this.desktop_login_vo.IsRember)
            {
                DesktopUserHelper.RemoveLoginUser(this.desktop_login_vo.machineId);
            }
            // The mask stays up until linuxClient_OnConnected, the close handler or the catch
            // block in Connect hides it.
            this.jMask1.ShowMask = true;
            this.Connect();
        }

        private void tmp_login_ui_OnClose(object sender)
        {
            if (this.OnClose == null)
            {
                return;
            }
            this.OnClose(this.server);
        }

        private void Connect()
        {
            if (this.desktop_login_vo == null)
            {
                return;
            }
            #region 添加远程桌面UI
            var __linuxUI = new WF.Panel();
            __linuxUI.Dock = System.Windows.Forms.DockStyle.Fill;
            __linuxUI.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            __linuxUI.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            //关闭云桌面拖拽事件
            __linuxUI.AllowDrop = false;
            this.winForm = new WF.Integration.WindowsFormsHost();
            this.winForm.HorizontalAlignment = HorizontalAlignment.Stretch;
            this.winForm.VerticalAlignment = VerticalAlignment.Stretch;
            this.winForm.AllowDrop = true;
            this.winForm.Child = __linuxUI;
            this.panelRemote.Children.Clear();

            this.panelRemote.Children.Add(this.winForm);
            // The panel size is derived from the primary work area: a 1920×1040 area gives a
            // 1935×1024 panel, and MoveWindow below sizes the client window to the same width and
            // height.
            __linuxUI.Width = (int)Resource.PrimaryScreenWorkingArea.Width + 15;
            __linuxUI.Height = (int)Resource.PrimaryScreenWorkingArea.Height - 15 - 1;
            try
            {
                this.linuxProcess = new ProcessExpend();
                this.linuxProcess.OnCloseing += new EventHandler(linuxProcess_OnCloseing);
                this.linuxProcess.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                this.linuxProcess.StartInfo.WorkingDirectory = Resource.GetCurrentDirectory();
                this.linuxProcess.StartInfo.FileName = @"ysputty.exe";
                this.linuxProcess.StartInfo.Arguments = string.Format("-ssh -l {0} -pw {1} -P {2} {3}", QuoteArgument(this.desktop_login_vo.UserName), QuoteArgument(this.desktop_login_vo.PassWord), QuoteArgument(this.desktop_login_vo.Port), QuoteArgument(this.desktop_login_vo.ip));
                this.linuxProcess.StartInfo.CreateNoWindow = false;
                this.linuxProcess.StartInfo.ErrorDialog = false;
                this.linuxProcess.Start();
                // Waits until the client is idle for input so that MainWindowHandle refers to its
                // window before it is re-parented.
                this.linuxProcess.WaitForInputIdle();
                var __y = SetParent(this.linuxProcess.MainWindowHandle, __linuxUI.Handle);
                // A failed SetParent is only logged; MoveWindow and the delayed connected check
                // still run.
                if (__y == 0)
                {
                    int __w32ErrorCode = Marshal.GetLastWin32Error();
                    ClientLog.ConsoleLog("Linux 远程连接错误 ERROR_CODE（" + __w32ErrorCode + "）");
                }
                MoveWindow(this.linuxProcess.MainWindowHandle, -8, -30, __linuxUI.Width, __linuxUI.Height, true);
                // Captured in a local so the delayed check tests this launch even if Connect
                // starts another process before the callback runs.
                var __process = this.linuxProcess;
                // After a fixed 3 s delay the session is treated as connected if the client is still
                // running, with no check of the SSH state. The callback is marshalled back to the UI thread.
                Resource.ThreadSleep(3000, new Action(() =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Skips the connected state when a newer process has replaced this one or
                        // this one has already exited.
                        if (__process != this.linuxProcess || __process.HasExited)
                        {
                            return;
                        }
                        linuxClient_OnConnected();
                    }));
                }));
            }
            catch (Exception exc)
            {
                // Any failure while launching or embedding the client returns the user to a login
                // form without auto-login and hides the mask.
                ClientLog.ConsoleLog(exc);
                PC.Common.MessageBox.Show(this.baseWin, "远程连接异常。");
                this.setLoginUI(false);
                this.jMask1.ShowMask = false;
            }
            #endregion
        }

        /// <summary>
        /// Quotes one value for the Windows command-line parser, so a value with spaces or quotes
        /// reaches the client as a single argument. For example, a\"b becomes "a\\\"b", C:\dir\
        /// becomes "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(object value)
        {
            var __text = value == null ? string.Empty : value.ToString();
            var __builder = new StringBuilder("\"");
            var __slashes = 0;
            foreach (var c in __text)
            {
                // Backslashes are counted rather than written, because how many to emit depends on
                // the character that follows them.
                if (c == '\\')
                {
                    __slashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Before a quote, each pending backslash is doubled and one more escapes the
                    // quote: one backslash then a quote becomes three backslashes then a quote.
                    __builder.Append('\\', __slashes * 2 + 1);
                }
                else
                {
                    __builder.Append('\\', __slashes);
                }
                __slashes = 0;
                __builder.Append(c);
            }
            // Trailing backslashes are doubled so that the closing quote is not read as escaped.
            __builder.Append('\\', __slashes * 2);
            __builder.Append('"');
            return __builder.ToString();
        }

        private void linuxClient_OnConnected()
        {
            // Reached only from the delayed callback in Connect, which already runs on the UI
            // thread.
            this.Connected = true;
            this.jMask1.ShowMask = false;
            if (this.desktop_login_vo != null)
            {
                if (this.desktop_login_vo.IsRember)
                {
                    // Credentials are saved only once the session counts as connected, so a launch
                    // that throws never stores them.
                    DesktopUserHelper.AddLoginUser(this.desktop_login_vo);
                }
            }
            this.panelLogin.Children.Clear();
            this.panelLogin.Visibility = Visibility.Hidden;
            this.panelRemote.Visibility = Visibility.Visible;

            // Moves focus into the hosted WinForms panel that contains the client window.
            if (this.winForm.Child != null)
            {
                this.winForm.Child.Focus();
            }
            if (this.OnStateChange == null)
            {
                return;
            }
            this.OnStateChange(this.server, true);
        }

        private void linuxProcess_OnCloseing(object sender, EventArgs e)
        {
            // The work is queued through the Dispatcher because it changes WPF controls and raises
            // OnStateChange, which updates tab headers in the owner.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Connected = false;
                this.jMask1.ShowMask = false;
                if (this.OnStateChange != null)
                {
                    this.OnStateChange(this.server, false);
                }
                this.panelRemote.Children.Clear();
                this.panelRemote.Visibility = Visibility.Hidden;
                // Returns to the login form with auto-login off, so a closed session needs a
                // manual login.
                this.setLoginUI();
            }));
        }

        /// <summary>
        /// Does nothing when no client was started or it has already exited. Exceptions from
        /// HasExited or Kill, such as when the process exits in between, are swallowed so that
        /// callers closing tabs or the window carry on.
        /// </summary>
        public void DisConnect()
        {
            if (this.linuxProcess == null)
            {
                return;
            }
            try
            {
                if (this.linuxProcess.HasExited)
                {
                    return;
                }
                this.linuxProcess.Kill();
            }
            catch
            {
            }
        }
    }
}
