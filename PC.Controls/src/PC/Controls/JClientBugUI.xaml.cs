/*
 * Dialog body that reports a captured exception. On first load it sets the hosting window's height
 * to 220 and wires its two buttons. Close ends the dialog with false. Send posts the converted
 * Error to a cloud logging endpoint while a mask covers the dialog, then ends with true once the
 * post completes. IsResetClient exposes the check box so the caller can read it after the dialog
 * ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using PC.Common;
using System.Text;
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace PC.Controls
{
    public partial class JClientBugUI : UserControl
    {
        private Exception error;
        public Exception Error
        {
            get { return error; }
            set { error = value; }
        }

        public bool IsResetClient
        {
            get { return this.chk.IsChecked.Value; }
        }

        public JClientBugUI()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(JClientBugUI_Loaded);
        }

        private bool isInit;
        private void JClientBugUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, so this flag keeps
            // the handlers from being attached twice.
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;


            var win = Resource.GetWindow(this);
            if (win != null)
            {
                win.MinHeight = 220;
                win.Height = 220;
            }

            this.btnSend.Click += new RoutedEventHandler(btnSend_Click);
            this.btnClose.Click += (p, m) =>
                {
                    this.Close(false);
                };
        }

        void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // With no exception there is nothing to send, so the dialog still ends as if the
            // report had been sent.
            if (this.Error == null)
            {
                this.Close(true);
                return;
            }

            ClientLogVO vo = ClientLog.Convert(this.Error);
            // A failed conversion leaves the dialog open.
            if (vo == null)
            {
                return;
            }

            string apiUrl = CloudAPIHelper.GetPostUrl(eCloudAPIType.AddWinClientExceptionLog);
            string json = JsonHelper.ToJsonString(vo);
            // The form body is built as JSON, then UTF-8 bytes, then Base64, then URL-escaped.
            // Escaping is needed because Base64 output can hold '+', '/' and '=', which form
            // decoding would otherwise alter.
            var ret = Encoding.UTF8.GetBytes(json);
            json = Convert.ToBase64String(ret);
            json = Uri.EscapeDataString(json);
            json = "message=" + json;

            this.jMask1.ShowMask = true;
            JRpcWebClient web = new JRpcWebClient();
            web.OnSendPostCompleted += new JEventHandler(web_OnSendPostCompleted);
            web.AsyncSendPost(apiUrl, json);
        }

        void web_OnSendPostCompleted(JResult sender)
        {
            // The JResult is not inspected, so the mask is lifted and the dialog ends with true in
            // every case.
            this.jMask1.ShowMask = false;
            this.Close(true);
        }

    }
}
