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
            // 014's white-list button names POP_MICROPC_PROTECT, the module pages of 009 their module.
            eFuncType type = notify.Target is eFuncType ? (eFuncType)notify.Target : eFuncType.None;
            type = type == eFuncType.POP_MICROPC_PROTECT ? eFuncType.Web_Security : type;
            if (type != eFuncType.Web_Security && type != eFuncType.Web_Redirect && type != eFuncType.Web_WordFilter
                && type != eFuncType.Web_Flow_CC && type != eFuncType.Web_Flow_Leech && type != eFuncType.Web_Flow_MultiDown)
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
                Content = new JWebSettingUI { WebFuncType = type }
            }.ShowDialog()));
        }
    }
}
