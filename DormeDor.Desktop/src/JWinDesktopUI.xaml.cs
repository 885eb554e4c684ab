/*
 * Shows a remote desktop session for one machine inside a WPF control, first through a login form
 * and then through an embedded RDP ActiveX control. The Loaded handler builds the login form; its
 * OnLogin stores the credentials and calls Connect. Connect creates a new RDP control, hosts it in
 * a WindowsFormsHost and configures it, then connects. The connect and disconnect events switch
 * between the login and remote panels and notify the owner through OnStateChange. For one
 * disconnect reason, the user is offered the system Remote Desktop client instead, launched with a
 * generated .rdp file.
 */
using AxMSTSCLib;
using MSTSCLib;
using PC.Common;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DormeDor.Desktop
{
    /// <summary>
    /// JWinDesktopUI.xaml 的交互逻辑
    /// </summary>
    public partial class JWinDesktopUI : UserControl
    {
        /// <summary>
        /// Raised with the server MachineInfo and true from rdpClient_OnConnected, and with false
        /// from rdpClient_OnDisconnected.
        /// </summary>
        public event EventHandlerEx2 OnStateChange;

        /// <summary>
        /// Raised with the server MachineInfo when the embedded login form reports that it was
        /// closed.
        /// </summary>
        public event EventHandlerEx OnClose;

        public bool Connected { get; private set; }

        /// <summary>
        /// Loaded can fire again when the control is re-added to the visual tree, so this flag
        /// keeps the login form from being rebuilt.
        /// </summary>
        bool isInit = false;

        MachineInfo server;
        /// <summary>
        /// Set in tmp_login_ui_OnLogin and read by Connect, both Connect_ variants, the connected
        /// handler and windowProcess_Connect.
        /// </summary>
        SingleLoginUserVO desktop_login_vo;

        System.Windows.Forms.Integration.WindowsFormsHost winForm;
        System.Windows.Window baseWin;
        /// <summary>
        /// Replaced by Connect on every attempt, and disposed before its replacement is created.
        /// </summary>
        AxMsTscAxNotSafeForScriptingEx rdpClient;

        public JWinDesktopUI(MachineInfo param)
        {
            InitializeComponent();

            server = param;
            this.Loaded += new RoutedEventHandler(JWinDesktopUI_Loaded);
        }

        void JWinDesktopUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }

            isInit = true;

            // Used as the owner window for every message box shown by this control.
            baseWin = PC.Common.Resource.GetWindow(this);

            // Only this first form gets IsAutoLogin = true; forms rebuilt after a failure or
            // disconnect use the default of false.
            setLoginUI(true);
        }

        private void setLoginUI(bool isAutoLogin = false)
        {
            panelRemote.Children.Clear();
            panelRemote.Visibility = System.Windows.Visibility.Collapsed;

            panelLogin.Children.Clear();
            panelLogin.Visibility = System.Windows.Visibility.Visible;

            DesktopLoginUI tmp_login_ui = new DesktopLoginUI(PC.Common.JsonHelper.JsonCopy<MachineInfo>(server))
            {
                IsAutoLogin = isAutoLogin,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            };

            tmp_login_ui.OnLogin += tmp_login_ui_OnLogin;
            tmp_login_ui.OnClose += tmp_login_ui_OnClose;

            panelLogin.Children.Add(tmp_login_ui);
        }

        void tmp_login_ui_OnLogin(object sender)
        {
            // Any sender that is not a SingleLoginUserVO is ignored, and no connection is
            // attempted.
            desktop_login_vo = sender as SingleLoginUserVO;
            if (desktop_login_vo == null)
            {
                return;
            }

            // A saved login is removed here when "remember" is off; when it is on, the login is
            // saved only after a successful connect, in rdpClient_OnConnected.
            if (!desktop_login_vo.IsRember)
            {
                DesktopUserHelper.RemoveLoginUser(desktop_login_vo.machineId);
            }

            // The mask stays up until the connected or disconnected handler runs, or until
            // Connect's catch block hides it.
            jMask1.ShowMask = true;
            Connect();
        }
        void tmp_login_ui_OnClose(object sender)
        {
            if (OnClose != null)
            {
                OnClose(server);
            }
        }

        /// <summary>
        /// 连接
        /// </summary>
        private void Connect()
        {
            if (desktop_login_vo == null)
            {
                return;
            }
            
            // Each attempt starts from a fresh control, so the event handlers and settings are
            // never attached twice to the same instance.
            if (rdpClient != null)
            {
                rdpClient.Dispose();
                rdpClient = null;
            }
            
            //初始化rdp控件客户端
            rdpClient = new AxMsTscAxNotSafeForScriptingEx();
            rdpClient.Dock = System.Windows.Forms.DockStyle.Fill;
            rdpClient.AllowDrop = true;
            // The host is created and filled between BeginInit and EndInit; the event handlers and
            // connection properties are attached after EndInit.
            rdpClient.BeginInit();

            winForm = new System.Windows.Forms.Integration.WindowsFormsHost();
            winForm.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            winForm.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            winForm.AllowDrop = true;
            winForm.Child = rdpClient;

            panelRemote.Children.Clear();
            panelRemote.Children.Add(winForm);

            rdpClient.EndInit();
            rdpClient.OnConnected += new EventHandler(rdpClient_OnConnected);
            rdpClient.OnDisconnected += new AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEventHandler(rdpClient_OnDisconnected);
            // The remote desktop size follows the primary working area minus a margin. For
            // example, a 1920x1040 area gives 1918x985, and the session resolution is set to
            // match.
            rdpClient.Width = (int)(PC.Common.Resource.PrimaryScreenWorkingArea.Width) - 2;
            rdpClient.Height = (int)(PC.Common.Resource.PrimaryScreenWorkingArea.Height) - 55;
            rdpClient.DesktopWidth = rdpClient.Width;
            rdpClient.DesktopHeight =rdpClient.Height;
            rdpClient.Server = desktop_login_vo.ip;
            rdpClient.UserName = desktop_login_vo.UserName;

            try
            {
                String productName = PC.Common.Resource.GetProductName();
                // The check is case-insensitive. A null or empty product name falls through to the
                // Win7 path.
                if (!string.IsNullOrEmpty(productName) && productName.ToLower().Contains("xp"))
                {
                    Connect_XP();
                    return;
                }
                else
                {
                    Connect_Win7();
                }
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                PC.Common.MessageBox.Show(baseWin, "远程连接异常。");
                setLoginUI();
                jMask1.ShowMask = false;
            }
        }
        /// <summary>
        /// Uses the base advanced-settings interface, so unlike Connect_Win7 it sets neither
        /// clipboard redirection nor ConnectToAdministerServer.
        /// </summary>
        private void Connect_XP()
        {
            IMsRdpClientAdvancedSettings advSettings = (IMsRdpClientAdvancedSettings)rdpClient.AdvancedSettings;
            advSettings.RedirectPrinters = true;
            advSettings.RedirectSmartCards = true;
            advSettings.RedirectPorts = false;
            advSettings.RedirectDrives = desktop_login_vo.AllowDrives;
            advSettings.ConnectToServerConsole = false;
            advSettings.RDPPort = desktop_login_vo.Port;
            advSettings.ClearTextPassword = desktop_login_vo.PassWord;
            rdpClient.Connect();
        }
        private void Connect_Win7()
        {
            // The cast to the version-7 interface throws if the installed control lacks it;
            // Connect catches that case.
            IMsRdpClientAdvancedSettings7 advSettings = (IMsRdpClientAdvancedSettings7)rdpClient.AdvancedSettings;
            advSettings.RedirectPrinters = true;
            advSettings.RedirectClipboard = true;
            advSettings.RedirectSmartCards = true;
            advSettings.RedirectPorts = false;
            advSettings.RedirectDrives = desktop_login_vo.AllowDrives;
            advSettings.ConnectToServerConsole = false;
            advSettings.ConnectToAdministerServer = false;
            advSettings.RDPPort = desktop_login_vo.Port;
            advSettings.ClearTextPassword = desktop_login_vo.PassWord;

            rdpClient.Connect();
        }

        /// <summary>
        /// Runs on the UI thread as an ActiveX event. This is the only place a remembered login
        /// gets stored.
        /// </summary>
        void rdpClient_OnConnected(object sender, EventArgs e)
        {
            this.Connected = true;

            jMask1.ShowMask = false;

            if (desktop_login_vo != null && desktop_login_vo.IsRember)
            {
                DesktopUserHelper.AddLoginUser(desktop_login_vo);
            }

            // Clearing panelLogin here is what lets rdpClient_OnDisconnected tell an established
            // session from a failed attempt.
            panelLogin.Children.Clear();
            panelLogin.Visibility = System.Windows.Visibility.Collapsed;
            panelRemote.Visibility = System.Windows.Visibility.Visible;
            
            if (OnStateChange != null)
            {
                OnStateChange(server, true);
            }
        }
        void rdpClient_OnDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
        {
            this.Connected = false;
            jMask1.ShowMask = false;

            if (OnStateChange != null)
            {
                OnStateChange(server, false);
            }

            // An empty login panel means the session had been shown, so this disconnect ends a
            // live session and the login form is simply restored. A non-empty panel means the
            // failure came during connecting, and the error dialogs below are used.
            if (panelLogin.Children.Count == 0)
            {
                panelRemote.Children.Clear();
                panelRemote.Visibility = Visibility.Collapsed;
                setLoginUI();
                return;
            }

            // For this reason code the embedded control is dropped, and on OK the external mstsc
            // client is started with the same credentials. Cancel leaves the login form as it is.
            if (e.discReason == 2825)
            {
                if (rdpClient != null)
                {
                    rdpClient.Dispose();
                    rdpClient = null;
                }

                MessageBoxResult res = PC.Common.MessageBox.Show(baseWin,
                    "服务端远程桌面无法连接，是否启用系统远程桌面？",
                    "提示：服务端仅允许\"网络级别身份验证\"的远程桌面连接，客户端暂不支持该模式，请将服务端的远程桌面设置为\"允许运行任意版本远程桌面的计算机连接\"。",
                    MessageBoxButton.OKCancel);

                if (res == MessageBoxResult.Cancel)
                {
                    return;
                }

                windowProcess_Connect();
                return;
            }

            // Every other reason code during connecting shows the same generic message with a gray
            // explanatory body.
            Paragraph para = new Paragraph();
            para.Inlines.Add("远程桌面由于以下原因之一无法连接：\r\n");
            para.Inlines.Add("(1)未启用对远程服务器的访问；\r\n");
            para.Inlines.Add("(2)远程计算机已关闭；\r\n");
            para.Inlines.Add("(3)在网络上远程计算机不可用。\r\n");
            para.Inlines.Add("确保打开远程计算机、连接到网络并启用远程访问。");
            FlowDocument flow = new FlowDocument();
            flow.Foreground = new SolidColorBrush(Colors.Gray);
            flow.FontSize = 12;
            flow.Blocks.Add(para);
            PC.Common.MessageBox.Show(baseWin, "服务端远程桌面无法连接。", flow);
        }
        
        /// <summary>
        /// 断开RDP远程
        /// </summary>
        public void DisConnect()
        {
            // Disconnect is only requested while the control reports Connected == 1. The resulting
            // OnDisconnected event restores the login form, because panelLogin was cleared on
            // connect.
            if (rdpClient == null)
            {
                return;
            }

            if (rdpClient.Connected != 1)
            {
                return;
            }
            
            rdpClient.Disconnect();
        }

        #region Api Win Form

        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        private static extern long SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "MoveWindow")]
        private static extern bool MoveWindow(IntPtr hwnd, int x, int y, int cx, int cy, bool repaint);

        #endregion

        #region Ext - 调用计算机远程桌面

        /// <summary>
        /// AllowDrives selects the .rdp variant: full redirection or none. The file path is quoted
        /// so paths with spaces reach mstsc as one argument.
        /// </summary>
        private void windowProcess_Connect()
        {
            string ReturnFileName = string.Empty;
            if (desktop_login_vo.AllowDrives)
            {
                ReturnFileName = CreateFile_Ext1(desktop_login_vo.ip, desktop_login_vo.Port, desktop_login_vo.UserName, desktop_login_vo.PassWord);
            }
            else
            {
                ReturnFileName = CreateFile_Ext2(desktop_login_vo.ip, desktop_login_vo.Port, desktop_login_vo.UserName, desktop_login_vo.PassWord);
            }

            //启动远程桌面
            try
            {
                Process remoteDesktop = new Process();
                // Any failure to start mstsc is swallowed, so the user sees no error from this
                // path.
                remoteDesktop.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                remoteDesktop.StartInfo.FileName = "mstsc.exe";
                remoteDesktop.StartInfo.Arguments = "\"" + ReturnFileName + "\"";
                remoteDesktop.StartInfo.CreateNoWindow = false;
                remoteDesktop.StartInfo.ErrorDialog = false;
                remoteDesktop.Start();
            }
            catch { }
        }

        /// <summary>
        /// Writes redirection of printers, COM ports, smart cards, clipboard and all drives ("*").
        /// The address is written as ip:port, and the password is passed through RdpAPI.Encrypt
        /// into the "password 51:b:" field. The file name is the same for each call under the
        /// machine's path, so every launch overwrites the previous file. Returns an empty string if
        /// the save fails.
        /// </summary>
        private string CreateFile_Ext1(String serverIP, int serverPort, String serverName, String serverPwd)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("redirectprinters:i:1");
            builder.AppendLine("redirectcomports:i:1");
            builder.AppendLine("redirectsmartcards:i:1");
            builder.AppendLine("redirectclipboard:i:1");
            builder.AppendLine("drivestoredirect:s:*");
            builder.AppendLine(string.Format("full address:s:{0}:{1}", serverIP, serverPort));
            builder.AppendLine(string.Format("username:s:{0}", serverName));
            builder.AppendLine(string.Format("password 51:b:{0}", RdpAPI.Encrypt(serverPwd)));

            String BodyText = builder.ToString();
            String FilePath = PC.Common.Resource.GetFullPath(server.newMachineId, "CloudDesktop.rdp");

            if (FileOperate.Save(FilePath, BodyText))
            {
                return FilePath;
            }

            return string.Empty;
        }
        /// <summary>
        /// Same layout as CreateFile_Ext1, but every redirection is off, the drive list is empty
        /// and multiple monitors are disabled; it writes to the same file path.
        /// </summary>
        private string CreateFile_Ext2(String serverIP, int serverPort, String serverName, String serverPwd)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("redirectprinters:i:0");
            builder.AppendLine("redirectcomports:i:0");
            builder.AppendLine("redirectsmartcards:i:0");
            builder.AppendLine("redirectclipboard:i:0");
            builder.AppendLine("drivestoredirect:s:");
            builder.AppendLine("use multimon:i:0");
            builder.AppendLine(string.Format("full address:s:{0}:{1}", serverIP, serverPort));
            builder.AppendLine(string.Format("username:s:{0}", serverName));
            builder.AppendLine(string.Format("password 51:b:{0}", RdpAPI.Encrypt(serverPwd)));

            String BodyText = builder.ToString();
            String FilePath = PC.Common.Resource.GetFullPath(server.newMachineId, "CloudDesktop.rdp");

            if (FileOperate.Save(FilePath, BodyText))
            {
                return FilePath;
            }

            return string.Empty;
        }

        #endregion
    }

    public partial class JWinDesktopUI
    {
        /// <summary>
        /// Subclasses the RDP control so that a mouse click inside it moves keyboard focus there
        /// when the control does not already hold it. Without this, keystrokes can stay with the
        /// surrounding WPF window after clicking into the hosted session.
        /// </summary>
        private class AxMsTscAxNotSafeForScriptingEx : AxMSTSCLib.AxMsTscAxNotSafeForScripting
        {
            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                if (m.Msg == 0x0021) //WM_MOUSEACTIVATE
                {
                    if (!this.ContainsFocus) //窗口区域
                    {
                        this.Focus();
                    }
                }

                base.WndProc(ref m);
            }
        }
    }
}
