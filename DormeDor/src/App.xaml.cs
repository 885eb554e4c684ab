using System;
using System.IO;
using System.Windows;
using PC.Common;
using PC.Login;

namespace DormeDor
{
    /// <summary>
    /// The start: configuration and style come before any window or view model, then the login
    /// window opens. ShutdownMode is OnMainWindowClose: the login window is the main window until
    /// a login succeeds and hands that role to the main window. Several clients may run at once
    /// (the login keeps one per server address through JMutex).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Resource.ApplicationStartTime = DateTime.Now;
            // Every path the client builds starts from the working directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The default title depends on the mode, so the mode is set before the config is loaded.
            Resource.LoginMode = eLoginMode.Single;
            if (!YSClient.CheckConfig())
            {
                // PC.Common.MessageBox needs the loaded config for its caption.
                System.Windows.MessageBox.Show("配置文件config.xml不存在.");
                Shutdown();
                return;
            }
            AppStyleHelper.SetAppSyle();
            // A fault nothing else handled goes to the crash report (003's JClientBugUI), which can
            // send it to the cloud centre and restart the client.
            this.DispatcherUnhandledException += (s, args) =>
            {
                args.Handled = true;
                ClientLog.ConsoleLog(args.Exception);
                PC.Controls.JClientBugUI tmp_view = new PC.Controls.JClientBugUI { Error = args.Exception };
                tmp_view.ShowSubDialog("程序错误");
                if (tmp_view.IsResetClient)
                {
                    YSClient.RunClient();
                }
            };
            new WinLogin().Show();
        }
    }
}
