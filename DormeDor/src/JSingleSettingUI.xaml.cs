using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PC.Common;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using PC.Login;
using PC.Controls;
using GalaSoft.MvvmLight.Messaging;
using DormeDor;

namespace DormeDor
{
    public partial class JSingleSettingUI : UserControl
    {
        public JSingleSettingUI()
        {
            // Required to initialize variables
            InitializeComponent();

            // Reads config in Loaded rather than the constructor; each Loaded subscribes the
            // button handlers again, so a control loaded twice saves and closes twice per click.
            this.Loaded += JSingleSettingUI_Loaded;
        }

        void JSingleSettingUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Any CloseMode other than "0", including null or empty, shows the minimize option.
            if(YSClient.ClockLockConfig.CloseMode == "0")
            {
                this.rdoClose.IsChecked = true;
                this.rdoMin.IsChecked = false;
            }
            else {
                this.rdoClose.IsChecked = false;
                this.rdoMin.IsChecked = true;
            }
            switch (YSClient.NotifyMode) 
            {
                case eRecNotifyMode.RecNotify:
                    rdoNotify2.IsChecked = true;
                    break;
                case eRecNotifyMode.RecNotNotify:
                    rdoNotify3.IsChecked = true;
                    break;
                // Any unrecognized stored mode falls back to the default option.
                default :
                    rdoNotify1.IsChecked = true;
                    break;
            }

            this.btnSubmit.Click += (a, d) =>
            {
                // Reading .Value assumes rdoClose is never null; the radio group keeps it true or
                // false.
                YSClient.ClockLockConfig.CloseMode = this.rdoClose.IsChecked.Value ? "0" : "1";
                YSClient.SaveClockLockConfig();
                // With no notify button checked, the normal mode is saved; if both are somehow
                // checked, rdoNotify3 wins because it is tested last.
                eRecNotifyMode notify = eRecNotifyMode.RecNotify;
                if (rdoNotify2.IsChecked == true)
                {
                    notify = eRecNotifyMode.RecNotify;
                }
                if (rdoNotify3.IsChecked == true)
                {
                    notify = eRecNotifyMode.RecNotNotify;
                }


                YSClient.SaveNotifyMode(notify);
                // Config is saved before closing, so the true result means settings are already
                // persisted.
                JElementHelper.Close(this, true);
            };

            this.btnCancel.Click += (a, d) =>
            {
                JElementHelper.Close(this, false);
            };
        }
    }
}
