/*
 * Asks what to do with one file on one server. On the first Loaded it shows a prompt naming
 * FilePath and wires both buttons. On submit it sends an ignore request or a fix request through
 * JRpc WebScan for Server.hids, then closes the host. FilePath and Server must be set before
 * submit: an empty FilePath just closes the dialog, and a null Server leaves it open with nothing
 * sent.
 */
namespace PC.Controls
{
    using PC.Common;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// JLogFileSetting.xaml 的交互逻辑
    /// </summary>
    public partial class JLogFileSetting : UserControl
    {
        public string FilePath
        {
            get;
            set;
        }

        public MachineInfo Server
        {
            get;
            set;
        }

        public JLogFileSetting()
        {
            InitializeComponent();

            this.Loaded += JLogFileSetting_Loaded;
        }

        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree, and this flag limits
        /// the prompt and button wiring to the first time.
        /// </summary>
        private bool isLoadedUI = false;

        void JLogFileSetting_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoadedUI == true)
            {
                return;
            }

            isLoadedUI = true;

            if (string.IsNullOrEmpty(this.FilePath))
            {
                this.lblMsg.Text = "选择需要进行的操作：";
            }
            else
            {
                this.lblMsg.Text = "选择需要对文件[ " + this.FilePath + " ]进行的操作：";
            }

            // Removing the handler before adding it keeps btnSubmit_Click attached only once.
            this.btnSubmit.Click -= btnSubmit_Click;
            this.btnSubmit.Click += btnSubmit_Click;

            this.btnCancel.Click += (o, s) =>
                {
                    JElementHelper.Close(this, null);
                };
        }

        /// <summary>
        /// rdoExcp is checked first and wins over rdoFixed. If neither is checked, nothing is sent
        /// and the dialog stays open.
        /// </summary>
        void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.FilePath))
            {
                JElementHelper.Close(this, null);
                return;
            }

            if (this.Server == null)
            {
                return;
            }

            var webscan = new JRpc.WebScan.WebScan();

            if (this.rdoExcp.IsChecked == true)
            {
                // The ignore request carries the path as UTF-8 bytes in a WebScanFileInfo2 with
                // type 1. The dialog closes right after the async call starts, without waiting for
                // a result.
                webscan.call_ignore2_async(this.Server.hids
                    , new JRpc.WebScan.WebScanFileInfo2[] 
                    { 
                        new JRpc.WebScan.WebScanFileInfo2() 
                        { 
                            file_name = System.Text.Encoding.UTF8.GetBytes(this.FilePath),
                            type = 1, 
                        } 
                    }
                    , null);
                JElementHelper.Close(this, null);
                return;
            }

            if (this.rdoFixed.IsChecked == true)
            {
                // The fix request carries the same path as a plain string in a WebScanFileInfo
                // with type 1.
                JRpc.WebScan.WebScanFileInfo[] fixItems =
                    new JRpc.WebScan.WebScanFileInfo[]
                        {
                            new JRpc.WebScan.WebScanFileInfo()
                                {
                                    file_name = this.FilePath,
                                     type= 1,
                                }
                        };

                webscan.call_fix_items_async(this.Server.hids, 
                    fixItems,
                    null);
                JElementHelper.Close(this, null);
            }
        }
    }
}
