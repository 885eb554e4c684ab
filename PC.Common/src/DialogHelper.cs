/*
 * Shows content inside modal WPF windows: ShowDialog wraps the element in a WinDialog and
 * ShowSubDialog in a WinSubDialog, and each overload funnels into the one taking caption, view
 * model and owner. Dialogs opened by ShowDialog without an explicit owner are parented to the
 * application's main window and kept in a static dictionary only while they are open. That
 * dictionary lets ExistMainDialogWindow report whether such a dialog is showing and lets
 * SetTransparent toggle their background panels. Both paths log a failure from ShowDialog, try to
 * close the window, and swallow any error from that close.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace PC.Common
{
    public static class DialogHelper
    {
        /// <summary>
        /// Open main-window dialogs, keyed by the window's hash code as text; created on first use,
        /// an entry is added before ShowDialog and removed in the finally block.
        /// </summary>
        static Dictionary<string, Window> cacheMainDialogWin;
        public static bool? ShowDialog(this UIElement dialogContent, string caption = null, bool allowTransparent = false)
        {
            return ShowDialog(dialogContent, caption, null, null, allowTransparent);
        }
        public static bool? ShowDialog(this UIElement dialogContent, object dialogViewModel, string caption = null, bool allowTransparent = false)
        {
            return ShowDialog(dialogContent, caption, dialogViewModel, null, allowTransparent);
        }
        public static bool? ShowDialog(this UIElement dialogContent, string caption, object dialogViewModel, Window owner,bool allowTransparent = false)
        {
            if (cacheMainDialogWin == null)
            {
                cacheMainDialogWin = new Dictionary<string, Window>();
            }
            // A null or empty caption falls back to the configured title.
            caption = string.IsNullOrEmpty(caption) ? YSClient.OEMConfig.Title : caption;
            WinDialog window = new WinDialog() { };
            window.panelContent.Child = dialogContent;
            window.Caption = caption;
            if (allowTransparent)
            {
                // Transparent dialogs start with the background panel hidden; SetTransparent can
                // later make it Visible or Collapsed.
                window.panelBG.Visibility = Visibility.Hidden;
            }
            var key = window.GetHashCode().ToString();
            // Only main-window-owned dialogs are cached, so dialogs given an explicit owner are
            // unseen by ExistMainDialogWindow and SetTransparent.
            if (owner == null)
            {
                window.Owner = Application.Current.MainWindow;
                cacheMainDialogWin.Add(key, window);
            }
            else
            {
                window.Owner = owner;
            }
            if (dialogViewModel != null)
            {
                window.DataContext = dialogViewModel;
            }
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? result = null;

            
            
            try
            {
                // Blocks until the window closes; the result is the window's DialogResult.
                result = window.ShowDialog();
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                try
                {
                    window.CloseEx();
                }
                catch
                {
                }
                // A failed show reports null, the same as a window closed without setting
                // DialogResult.
                result = null;
            }
            finally
            {
                // The entry is dropped whether the show returned or threw.
                cacheMainDialogWin.Remove(key);

            }
            return result;
        }
        public static bool ExistMainDialogWindow()
        {
            // True while at least one main-window dialog opened by ShowDialog is still open.
            if (cacheMainDialogWin == null || cacheMainDialogWin.Count == 0)
            {
                return false;
            }
            return true;
        }
        public static void SetTransparent(bool isTransparent)
        {
            if (cacheMainDialogWin == null || cacheMainDialogWin.Count == 0)
            {
                return;
            }
            // Each cached WinDialog gets Collapsed when transparent and Visible otherwise.
            foreach (var kv in cacheMainDialogWin)
            {
                if (kv.Value is WinDialog)
                {
                    (kv.Value as WinDialog).panelBG.Visibility = isTransparent ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }
        public static bool? ShowSubDialog(this FrameworkElement dialogContent, string caption = null, Window owner = null,bool allowTransparent = false)
        {
            return ShowSubDialog(dialogContent, caption, null, owner, allowTransparent);
        }
        public static bool? ShowSubDialog(this FrameworkElement dialogContent, object dialogViewModel, Window owner = null,bool allowTransparent = false)
        {
            return ShowSubDialog(dialogContent, null, dialogViewModel, owner, allowTransparent);
        }
        public static bool? ShowSubDialog(this FrameworkElement dialogContent, string caption, object dialogViewModel, Window owner,bool allowTransparent = false)
        {
            // Without a caption a dialog view model's title is shown once the window loads.
            caption = string.IsNullOrEmpty(caption) && !(dialogViewModel is DialogViewModel) ? YSClient.OEMConfig.Title : caption;
            WinSubDialog window = new WinSubDialog() { };
            // The window is sized from the content's declared size plus a fixed allowance, e.g.
            // content 400 by 300 yields a 408 by 348 window.
            window.Width = dialogContent.Width + 8d;
            window.Height = dialogContent.Height + 48d;
            window.panelContent.Child = (UIElement)dialogContent;
            window.Caption = caption;

            if (owner == null)
            {
                window.Owner = Application.Current.MainWindow;
            }
            else
            {
                // If assigning the given owner throws, the dialog is shown with no owner instead
                // of failing.
                try
                {
                    window.Owner = owner;
                }
                catch
                {
                    window.Owner = null;
                }
            }
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            if (dialogViewModel != null)
            {
                window.DataContext = dialogViewModel;
            }

            try
            {
                var RESULT = window.ShowDialog();
                return RESULT;
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                try
                {
                    window.CloseEx();
                }
                catch
                {
                }
                // Unlike ShowDialog, a failed show here reports false rather than null, and the
                // window is never cached.
                return false;
            }
        }
    }
}
