using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using PC.Common;

namespace DormeDor
{
    public partial class MainWindow
    {
        partial void RegisterPopupDialog()
        {
            IMessengerEx.Register(MessageKey, this, eNotifyType.POPUPDIALOG, OnPopupDialog);
        }

        /// <summary>
        /// Target names the page, Notification the server. The page reads the server from its
        /// BaseWindow, so it gets a window of its own.
        /// </summary>
        private void OnPopupDialog(NotificationMessage notify)
        {
            if (!(notify.Target is eFuncType) || (eFuncType)notify.Target != eFuncType.POP_MICROPC_PROTECT)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() => new BaseWindow
            {
                machineId = notify.Notification,
                Owner = this,
                Title = "白名单设置",
                Width = 500,
                Height = 450,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = new JWebSettingUI { WebFuncType = eFuncType.Web_Security }
            }.ShowDialog()));
        }
    }
}
