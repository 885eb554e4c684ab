/*
 * Dialog for entering one IP entry with a description. The constructor creates a blank
 * IpAddressEx2 and makes it the DataContext. On first load, the submit button is re-evaluated
 * whenever either text box changes, Enter acts as submit, and the two buttons end the dialog.
 * Submit validates and normalizes the address, writes it back into Content and closes with true;
 * cancel closes with null.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PC.Common;

namespace PC.Controls
{
    public partial class JMultiIPListUISetting : UserControl
    {
        public IpAddressEx2 Content
        {
            get;
            set;
        }

        public JMultiIPListUISetting()
        {
            InitializeComponent();

            // Inside the constructor the auto-property is still null, so a fresh blank entry is
            // always created here.
            if (this.Content == null)
            {
                Content = new IpAddressEx2() { OperateType = 0, IPAddress = "", Desc = "" };
            }

            this.DataContext = Content;
            this.Loaded += new RoutedEventHandler(JMultiIPListUISetting_Loaded);
        }

        private bool isInit;
        private Window baseWin;
        private void JMultiIPListUISetting_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;

            this.baseWin = Resource.GetWindow(this);

            this.txtIP.TextChanged += (q, w) =>
                {
                    this.setButtonEnable();
                };

            this.txtDesc.TextChanged += (q, w) =>
            {
                this.setButtonEnable();
            };

            this.KeyDown += new KeyEventHandler(JMultiIPListUISetting_KeyDown);
            this.btnSubmit.Click += new RoutedEventHandler(btnSubmit_Click);
            this.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
        }
       
        void JMultiIPListUISetting_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            // Enter does nothing while submit is disabled, so the keyboard path obeys the same
            // enable rule as the button.
            if (this.btnSubmit.IsEnabled == false)
            {
                return;
            }

            this.btnSubmit_Click(null, e);
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close(null);
        }

        void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (this.Content == null || string.IsNullOrEmpty(this.Content.IPAddress))
            {
                return;
            }

            if (string.IsNullOrEmpty(this.Content.Desc))
            {
                this.Content.Desc = "";
            }

            // Spaces are removed and the wildcard form is kept in tmp_wildcard. Every '*' then
            // becomes 0, so IsMatchIPList sees a plain address or range.
            string str = this.Content.IPAddress;
            str = str.Replace(" ", "");
            string tmp_wildcard = str;
            str = str.Replace('*', '0');
            var ret = Resource.IsMatchIPList(str);
            // Any error code other than "0" shows its message and leaves the dialog open for
            // correction.
            if (ret.errorcode != "0")
            {
                PC.Common.MessageBox.Show(this.baseWin, ret.errormeg);
                return;
            }

            // On success, a non-empty errormeg is taken as the address to store.
            if (!string.IsNullOrEmpty(ret.errormeg))
            {
                str = ret.errormeg;
            }
            // A "*" stands for 0-255, so "192.168.1.*" is kept as the range 192.168.1.0-192.168.1.255.
            if (tmp_wildcard.IndexOf('*') != -1)
            {
                string[] tmp_ips = tmp_wildcard.Split('-');
                str = tmp_ips[0].Replace("*", "0") + "-" + tmp_ips[tmp_ips.Length - 1].Replace("*", "255");
            }
            this.Content.IPAddress = str;

            this.Close(true);
        }

        private void setButtonEnable()
        {
            // The check reads Content.IPAddress, not the text of txtIP.
            if (this.Content == null || string.IsNullOrEmpty(this.Content.IPAddress))
            {
                this.btnSubmit.IsEnabled = false;
                return;
            }

            this.btnSubmit.IsEnabled = true;
        }
    }
}
