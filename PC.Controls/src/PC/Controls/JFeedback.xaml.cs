/*
 * Feedback form that enables Submit only while the message has text after trimming and line-break
 * removal, then posts that message and the contact field to the configured feedback URL. The host
 * window found on first load is kept so setMask can dim it during the request. When the request
 * completes, the mask is cleared; a nonzero error code shows the returned message and leaves the
 * form open, and success closes the control with a true result.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace PC.Controls
{
    public partial class JFeedback : UserControl
    {
        bool isInit = false;

        private byte[] PostData { get; set; }

        Window tmp_base_win;

        public JFeedback()
        {
            InitializeComponent();

            this.Loaded += JFeedback_Loaded;
        }

        void JFeedback_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree; the flag stops a
            // second TextChanged handler from being attached.
            if (isInit)
                return;
            isInit = true;

            tmp_base_win = Resource.GetWindow(this);

            txtFeedback.TextChanged += (s, args) =>
            {
                var strLog = txtFeedback.Text.Trim();
                // Trim runs first, so input such as " \r\n " becomes empty and Submit stays
                // disabled; "a\r\nb" becomes "ab".
                strLog = Resource.ReplaceString(strLog, new List<String>() { "\r", "\n" }, "");

                btnSubmit.IsEnabled = !String.IsNullOrEmpty(strLog);
            };
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            jError1.Text = String.Empty;

            var contact = txtContact.Text.Trim();
            var strLog = txtFeedback.Text.Trim();
            strLog = Resource.ReplaceString(strLog, new List<String>() { "\r", "\n" }, "");

            setMask(true, "数据提交中...");

            #region 请求

            var url = YSClient.OEMConfig.RebackAPIUrl;
            // Escaping keeps an & or = typed by the user from splitting or corrupting the form
            // pairs.
            var method = String.Format("content={0}&contact={1}", System.Uri.EscapeDataString(strLog), System.Uri.EscapeDataString(contact));

            JRpcWebClient web = new JRpcWebClient();
            web.OnSendPostCompleted += web_OnSendPostCompleted;
            web.AsyncSendPost(url, method);

            #endregion
        }

        void web_OnSendPostCompleted(JResult sender)
        {
            var result = Resource.Convert(sender);

            // The error code is compared as the string "0", not as a number.
            if (result.errorcode != "0")
            {
                jError1.Text = result.errormeg;

                setMask(false, "");
                return;
            }

            setMask(false, "");
            JElementHelper.Close(this, true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this);
        }

        private void setMask(bool show, string message = "")
        {
            // With no host window found, the mask calls do nothing but the request still goes out.
            if (tmp_base_win == null)
                return;
            var isShow = show;
            var tmp_message = isShow ? message : String.Empty;
            // Only WinDialog and WinSubDialog hosts get a mask; any other window type is left
            // unchanged.
            if (tmp_base_win is WinDialog)
            {
                (tmp_base_win as WinDialog).ShowMask = isShow;
                (tmp_base_win as WinDialog).Message = tmp_message;
            }
            else if (tmp_base_win is WinSubDialog)
            {
                (tmp_base_win as WinSubDialog).ShowMask = isShow;
                (tmp_base_win as WinSubDialog).Message = tmp_message;
            }
        }
    }
}
