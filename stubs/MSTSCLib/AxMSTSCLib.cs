// Stand-in for AxMSTSCLib, the WinForms wrapper (AxImp output) of the Windows remote-desktop
// ActiveX (mstscax.dll). It draws no remote screen: Connect() records the attempt and only checks
// that the server answers on its RDP port, then raises OnConnected, or OnDisconnected with reason
// 516 (connection failed); Disconnect() records it and raises OnDisconnected with reason 1
// (local disconnect). Events are raised on the thread that called Connect/Disconnect.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MSTSCLib;

namespace AxMSTSCLib
{
    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public int discReason;

        public IMsTscAxEvents_OnDisconnectedEvent(int discReason)
        {
            this.discReason = discReason;
        }
    }

    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);

    public class AxMsTscAxNotSafeForScripting : Control, ISupportInitialize
    {
        private class AdvancedSettingsEx : IMsRdpClientAdvancedSettings7
        {
            public bool RedirectPrinters { get; set; }
            public bool RedirectSmartCards { get; set; }
            public bool RedirectPorts { get; set; }
            public bool RedirectDrives { get; set; }
            public bool ConnectToServerConsole { get; set; }
            public int RDPPort { get; set; } = 3389;
            public string ClearTextPassword { set { } }
            public bool RedirectClipboard { get; set; }
            public bool ConnectToAdministerServer { get; set; }
        }

        /// <summary>Every connect and disconnect, as "connect server:port user" / "disconnect server".</summary>
        public static readonly List<string> History = new List<string>();

        private readonly AdvancedSettingsEx settings = new AdvancedSettingsEx();

        public event EventHandler OnConnected;
        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;

        public string Server { get; set; }
        public string UserName { get; set; }
        public int DesktopWidth { get; set; }
        public int DesktopHeight { get; set; }
        public object AdvancedSettings { get { return settings; } }

        /// <summary>1 while connected, 0 otherwise.</summary>
        public short Connected { get; private set; }

        public void BeginInit() { }
        public void EndInit() { }

        public void Connect()
        {
            string server = Server;
            int port = settings.RDPPort;
            lock (History) History.Add(string.Format("connect {0}:{1} {2}", server, port, UserName));
            SynchronizationContext context = SynchronizationContext.Current;
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool reachable = false;
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        reachable = client.ConnectAsync(server, port).Wait(5000) && client.Connected;
                    }
                }
                catch { }
                raise(context, () =>
                {
                    if (reachable)
                    {
                        Connected = 1;
                        if (OnConnected != null) OnConnected(this, EventArgs.Empty);
                    }
                    else if (OnDisconnected != null)
                    {
                        OnDisconnected(this, new IMsTscAxEvents_OnDisconnectedEvent(516));
                    }
                });
            });
        }

        public void Disconnect()
        {
            lock (History) History.Add("disconnect " + Server);
            Connected = 0;
            raise(SynchronizationContext.Current, () =>
            {
                if (OnDisconnected != null) OnDisconnected(this, new IMsTscAxEvents_OnDisconnectedEvent(1));
            });
        }

        private static void raise(SynchronizationContext context, Action action)
        {
            if (context == null)
            {
                action();
                return;
            }
            context.Post(state => action(), null);
        }
    }
}
