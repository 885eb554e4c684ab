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
            new WinLogin().Show();
        }
    }
}
