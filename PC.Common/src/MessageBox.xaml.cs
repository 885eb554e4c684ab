/*
 * Modal message window used in place of the standard box. The many static Show overloads differ
 * only in which of owner, caption, message, text detail, FlowDocument detail, button set and
 * custom button labels they pass, and every one forwards to ShowExecute. ShowExecute creates a new
 * window, picks and centres on an owner, sets up one or two buttons from the MessageBoxButton
 * value, shows either the text detail or the document, and runs the window modally. It then maps
 * the window's DialogResult back to a MessageBoxResult, and the buttons' Click handler sets that
 * DialogResult from their CommandParameter.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PC.Common
{
    /// <summary>
    /// MessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBox : StoryboardBaseWindow
    {
        /// <summary>
        /// Private, so windows are built only by ShowExecute; the whole window can be dragged with
        /// the left mouse button, and the caption is first set to the OEM title.
        /// </summary>
        private MessageBox()
        {
            InitializeComponent();
            this.MouseLeftButtonDown += (qs, qe) =>
            {
                this.DragMove();
            };
            this.txtCaption.Text = YSClient.OEMConfig.Title;
        }

        /// <summary>
        /// Shared Click handler: a button whose CommandParameter is "1" sets DialogResult true and
        /// any other button sets it false, and assigning DialogResult ends ShowDialog. Senders that
        /// are not buttons are ignored.
        /// </summary>
        private void btn_Click(Object sender, RoutedEventArgs e)
        {
            if (sender == null ||
                !(sender is Button))
            {
                return;
            }

            if ((sender as Button).CommandParameter != null &&
                (sender as Button).CommandParameter.ToString() == "1")
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }


        #region 静态的方法

        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message)
        {
            // An empty caption makes ShowExecute use its default caption, and OK gives a single
            // wide button.
            return ShowExecute(null, "", message, "", null, MessageBoxButton.OK, "", "");
        }

        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, string desc)
        {
            // Text detail: ShowExecute shows it in the text line and hides the document viewer.
            return ShowExecute(null, "", message, desc, null, MessageBoxButton.OK, "", "");
        }

        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, string desc, string caption)
        {
            return ShowExecute(null, caption, message, desc, null, MessageBoxButton.OK, "", "");
        }


        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message">信息</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message)
        {
            // If the owner is itself one of these message boxes, ShowExecute uses the
            // application's main window instead.
            return ShowExecute(owner, "", message, "", null, MessageBoxButton.OK, "", "");
        }

        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message">信息</param>
        /// <param name="desc">详细信息</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, string desc)
        {
            return ShowExecute(owner, "", message, desc, null, MessageBoxButton.OK, "", "");
        }

        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message">信息</param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, string desc, string caption)
        {
            return ShowExecute(owner, caption, message, desc, null, MessageBoxButton.OK, "", "");
        }




        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, MessageBoxButton button)
        {
            // Returns OK, Yes, Cancel, No or None depending on the button set and which button
            // closed the window.
            return ShowExecute(null, "", message, "", null, button, "", "");
        }


        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, string desc, MessageBoxButton button)
        {
            return ShowExecute(null, "", message, desc, null, button, "", "");
        }

        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, string desc, string caption, MessageBoxButton button)
        {
            return ShowExecute(null, caption, message, desc, null, button, "", "");
        }

        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, string desc, string caption, MessageBoxButton button, string OKContent, string CancelContent)
        {
            // Non-empty OKContent or CancelContent replace the labels chosen from the button set;
            // for example OKCancel with OKContent "Retry" shows Retry beside the default cancel
            // label.
            return ShowExecute(null, caption, message, desc, null, button, OKContent, CancelContent);
        }



        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, MessageBoxButton button)
        {
            return ShowExecute(owner, "", message, "", null, button, "", "");
        }

        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, string desc, MessageBoxButton button)
        {
            return ShowExecute(owner, "", message, desc, null, button, "", "");
        }

        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, string desc, string caption, MessageBoxButton button)
        {
            return ShowExecute(owner, caption, message, desc, null, button, "", "");
        }


        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <param name="button"></param>
        /// <param name="OKContent">确定按钮的内容</param>
        /// <param name="CancelContent">取消按钮的内容</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, string desc, string caption, MessageBoxButton button, string OKContent, string CancelContent)
        {
            return ShowExecute(owner, caption, message, desc, null, button, OKContent, CancelContent);
        }



        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, FlowDocument desc)
        {
            // The text detail is passed empty so that the document is shown; a null document hides
            // the detail area altogether.
            return ShowExecute(null, "", message, "", desc, MessageBoxButton.OK, "", "");
        }

        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, FlowDocument desc, string caption)
        {
            return ShowExecute(null, caption, message, "", desc, MessageBoxButton.OK, "", "");
        }


        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message">信息</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, FlowDocument desc)
        {
            return ShowExecute(owner, "", message, "", desc, MessageBoxButton.OK, "", "");
        }

        /// <summary>
        /// 显示一个Message消息
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message">信息</param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, FlowDocument desc, string caption)
        {
            return ShowExecute(owner, caption, message, "", desc, MessageBoxButton.OK, "", "");
        }




        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, FlowDocument desc, MessageBoxButton button)
        {
            return ShowExecute(null, "", message, "", desc, button, "", "");
        }


        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, FlowDocument desc, string caption, MessageBoxButton button)
        {
            // With a document and a two-button set, Esc answers like the cancel button because
            // that button is marked IsCancel.
            return ShowExecute(null, caption, message, "", desc, button, "", "");
        }

        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="caption">标题名称</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(string message, FlowDocument desc, string caption, MessageBoxButton button, string OKContent, string CancelContent)
        {
            return ShowExecute(null, caption, message, "", desc, button, OKContent, CancelContent);
        }



        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message"></param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, FlowDocument desc, MessageBoxButton button)
        {
            return ShowExecute(owner, "", message, "", desc, button, "", "");
        }

        /// <summary>
        /// 显示一个Message消息,并返回indow的DialogResult的属性
        /// </summary>
        /// <param name="owner">传入所属的的wind</param>
        /// <param name="message"></param>
        /// <param name="desc">详细信息</param>
        /// <param name="button"></param>
        /// <returns></returns>
        [System.Security.SecurityCritical]
        public static MessageBoxResult Show(Window owner, string message, FlowDocument desc, string caption, MessageBoxButton button)
        {
            return ShowExecute(owner, caption, message, "", desc, button, "", "");
        }
        #endregion

        #region 静态方法的公用部分

        /// <summary>
        /// Shared body of every Show overload; it returns only after the modal window has closed.
        /// </summary>
        private static MessageBoxResult ShowExecute(Window owner, string caption, string message, string desc, FlowDocument doc, MessageBoxButton button,string OKContent, string CancelContent)
        {
            var win_msg = new MessageBox();
            win_msg.Topmost = true;
            // A null or empty caption falls back to the default caption text.
            win_msg.txtCaption.Text = String.IsNullOrEmpty(caption) ? "提示" : caption;
            // Uses the given owner unless it is itself a message box (compared by type name),
            // otherwise the main window; any exception while setting Owner is swallowed and the
            // box is left without one.
            try
            {
                if (owner != null && owner.GetType().Name != win_msg.GetType().Name)
                {
                    win_msg.Owner = owner;
                }
                else
                {
                    win_msg.Owner = Application.Current.MainWindow;
                }

            }
            catch
            {

            }

            // Centres on the owner from the box's designed Width and Height and the owner's actual
            // size; for example owner Top 100, ActualHeight 600 and box Height 200 give Top 100 +
            // (600 - 200) / 2 = 300.
            if (win_msg.Owner != null)
            {
                win_msg.Top = win_msg.Owner.Top + (win_msg.Owner.ActualHeight - win_msg.Height) / 2;
                win_msg.Left = win_msg.Owner.Left + (win_msg.Owner.ActualWidth - win_msg.Width) / 2;
            }

            #region 按钮逻辑

            // OKCancel and YesNo show two buttons and let Esc trigger the cancel one through
            // IsCancel; every other value, YesNoCancel included, shows a single OK button 200
            // wide.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    win_msg.btnOK.Content = "确定";
                    win_msg.btnCancel.Content = "取消";
                    win_msg.btnCancel.IsCancel = true;
                    win_msg.btnOK.Visibility = Visibility.Visible;
                    win_msg.btnCancel.Visibility = Visibility.Visible;
                    break;
                case MessageBoxButton.YesNo:
                    win_msg.btnOK.Content = "是";
                    win_msg.btnCancel.Content = "否";
                    win_msg.btnCancel.IsCancel = true;
                    win_msg.btnOK.Visibility = Visibility.Visible;
                    win_msg.btnCancel.Visibility = Visibility.Visible;
                    break;
                default:
                    win_msg.btnOK.Content = "确  定";
                    win_msg.btnOK.Width = 200;
                    win_msg.btnOK.Visibility = Visibility.Visible;
                    win_msg.btnCancel.Visibility = Visibility.Collapsed;
                    break;
            }

            // Applied after the switch so that custom labels override the defaults; an empty
            // string keeps the default.
            if (!String.IsNullOrEmpty(OKContent))
            {
                win_msg.btnOK.Content = OKContent;
            }

            if (!String.IsNullOrEmpty(CancelContent))
            {
                win_msg.btnCancel.Content = CancelContent;
            }

            #endregion

            #region 显示内容

            // The text detail takes priority over the document: when desc is non-empty the
            // FlowDocument is ignored, and with neither given both detail areas are collapsed.
            win_msg.lblMsg.Text = message;
            if (!String.IsNullOrEmpty(desc))
            {
                win_msg.lblDesc.Text = desc;
                win_msg.lblDesc.Visibility = Visibility.Visible;
                win_msg.txtDesc.Visibility = Visibility.Collapsed;
            }
            else if (doc != null)
            {
                win_msg.txtDesc.Document = doc;
                win_msg.txtDesc.Visibility = Visibility.Visible;
                win_msg.lblDesc.Visibility = Visibility.Collapsed;
            }
            else
            {
                win_msg.txtDesc.Visibility = Visibility.Collapsed;
                win_msg.lblDesc.Visibility = Visibility.Collapsed;
            }

            #endregion

            win_msg.ShowDialog();

            // The pause runs on the calling thread after the window has closed, so the caller gets
            // its result 380 ms later.
            Thread.Sleep(380);//给个缓冲时间来结束

            // A true result gives OK for OK or OKCancel, Yes for YesNo or YesNoCancel, and None
            // otherwise.
            if (win_msg.DialogResult != null &&
                win_msg.DialogResult.Value)
            {
                if (button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel)
                {
                    return MessageBoxResult.OK;
                }
                else if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
                {
                    return MessageBoxResult.Yes;
                }
                return MessageBoxResult.None;
            }

            // A false result gives Cancel for OKCancel, No for YesNo or YesNoCancel, and None for
            // OK.
            if (win_msg.DialogResult != null &&
                !win_msg.DialogResult.Value)
            {
                if (button == MessageBoxButton.OKCancel)
                {
                    return MessageBoxResult.Cancel;
                }
                else if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
                {
                    return MessageBoxResult.No;
                }
                return MessageBoxResult.None;
            }

            // When DialogResult has no value, YesNoCancel gives Cancel and every other button set
            // gives None.
            return button == MessageBoxButton.YesNoCancel ? MessageBoxResult.Cancel : (MessageBoxResult.None);
        }
        #endregion
    }
}
