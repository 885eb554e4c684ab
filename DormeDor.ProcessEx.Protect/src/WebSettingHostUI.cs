using GalaSoft.MvvmLight.Messaging;
using PC.Common;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.ProcessEx.Protect
{
    /// <summary>
    /// Page of a web-filter module whose settings are its white list and block message (001's
    /// JWebSettingUI over the module's MainViewModel). This assembly cannot reference 001, so the
    /// page shows the module's description and asks the main window for that dialog the way
    /// DormeDor.Web.Security.MainUI does: POPUPDIALOG with the module as Target and the machine
    /// id as Notification.
    /// </summary>
    public class WebSettingHostUI : UserControl
    {
        public WebSettingHostUI(string machineId, eFuncType funcType)
        {
            FuncMeunVO tmp_menu = FuncMeunViewModel.CreateInstance(machineId).GetMeunByType(funcType);
            Button btnSetting = new Button
            {
                Content = "白名单设置",
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(12, 3, 12, 3)
            };
            btnSetting.Click += (sender, e) =>
            {
                IMessengerEx.Send(new NotificationMessage("1", funcType, machineId), eNotifyType.POPUPDIALOG);
            };
            StackPanel tmp_panel = new StackPanel { Margin = new Thickness(20) };
            tmp_panel.Children.Add(new TextBlock { Text = tmp_menu == null ? string.Empty : tmp_menu.FuncDesc, TextWrapping = TextWrapping.Wrap });
            tmp_panel.Children.Add(btnSetting);
            this.Content = tmp_panel;
        }
    }
}
