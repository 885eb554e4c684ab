// Stand-in for AxMSTSCLib, the WinForms wrapper (AxImp output) of the Windows remote-desktop
// ActiveX (mstscax.dll). It draws no remote screen and opens no network connection: Connect()
// records the attempt and raises OnConnected; Disconnect() records it and raises OnDisconnected
// with reason 1 (local disconnect). Events are posted to the caller's synchronization context,
// as the ActiveX raises them later on the UI thread.
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
            lock (History) History.Add(string.Format("connect {0}:{1} {2}", Server, settings.RDPPort, UserName));
            raise(SynchronizationContext.Current, () =>
            {
                Connected = 1;
                if (OnConnected != null) OnConnected(this, EventArgs.Empty);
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
