/*
 * Extension helpers for user controls hosted in dialog windows and for watermark text boxes.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Xceed.Wpf.Toolkit;
namespace PC.Common
{
    /// <summary>
    /// 子弹框扩展类
    /// </summary>
    public static class JElementHelper
    {
        /// <summary>
        /// 子弹框关闭
        /// </summary>
        /// <param name="child"></param>
        /// <param name="dialogResult"></param>
        public static void Close(this UserControl child, Nullable<bool> dialogResult = null)
        {
            // A null result becomes false, so the dialog always receives true or false.
            dialogResult = !dialogResult.HasValue ? false : dialogResult;
            // Resource.GetWindow resolves the window hosting the control; the two dialog window
            // types receive the result through DialogResult instead of a direct Close.
            Window window = Resource.GetWindow(child);
            if (window as WinDialog != null)
            {
                (window as WinDialog).DialogResult = dialogResult;
            }
            else if (window as WinSubDialog != null)
            {
                (window as WinSubDialog).DialogResult = dialogResult;
            }
            else
            {
                // Any other window is closed directly and the result is discarded.
                window.Close();
            }
        }

        /// <summary>
        /// 设置输入框圆角
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="corner"></param>
        public static void SetCornerRadius(this WatermarkTextBox txt, CornerRadius corner)
        {
            if (txt == null)
            {
                return;
            }
            // Looks for the Border named Bd inside the text box's visual tree; if none is
            // returned, for example before the template is applied, the radius stays unchanged.
            Border border = VisualTreeTool.GetChildObjects<Border>(txt, typeof(Border), "Bd") as Border;
            if (border == null)
            {
                return;
            }
            border.CornerRadius = corner;
        }
    }
}
