/*
 * Lets the user view and edit a set of descriptive remark fields for one machine, stored as a JSON
 * text file on that machine. On load it downloads the remote file into a local temp file and fills
 * the text boxes. Saving rebuilds the model from the boxes plus machine info, overwrites the same
 * temp file and uploads it back. Both transfers finish in callbacks that post every UI change
 * through the Dispatcher, and both use _localPath, so loading and saving stage through one local
 * file.
 */
namespace DormeDor

{
    using JRpc.FileTransferSeal;
    using PC.Common;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using MessageBox = PC.Common.MessageBox;

    public partial class JOtherRemarkInfo : UserControl, IComponentConnector
    {
        /// <summary>
        /// Local staging copy of the remote remark file, written before upload and read after
        /// download.
        /// </summary>
        private string _localPath;
        /// <summary>
        /// Key handed to Resource to look up the machine's info and its transfer host ids.
        /// </summary>
        private string _machineId;

        public JOtherRemarkInfo(string machineId)
        {
            this.InitializeComponent();
            this._machineId = machineId;
            this._localPath = Resource.GetTempPath("remarkInfo.txt");
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this, null);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Seven boxes, name through safe area, are required; if any is empty the save
                // returns silently with no message. Server use and the two reserve boxes may be
                // blank.
                if (string.IsNullOrEmpty(this.txtName.Text) || string.IsNullOrEmpty(this.txtOName.Text) || (string.IsNullOrEmpty(this.txtProperty.Text) || string.IsNullOrEmpty(this.txtProvince.Text)) || ((string.IsNullOrEmpty(this.txtCity.Text) || string.IsNullOrEmpty(this.txtGroup.Text)) || string.IsNullOrEmpty(this.txtSafeArea.Text)))
                {
                    return;
                }
                else
                {
                    MachineInfo machineInfo = Resource.GetMachineInfo(this._machineId);
                    RemarkInfoModel model = new RemarkInfoModel();
                    // Windows gives an empty string; any other OS takes the segment after the
                    // first underscore of the enum name, so a value named OS_X yields "X".
                    model.OsType = (machineInfo.ServerOS == OSType.OS_WINDOWS) ? "" : machineInfo.ServerOS.ToString().Split(new char[] { '_' })[1];
                    model.HostName = machineInfo.name;
                    model.IpAddr = machineInfo.ip;
                    model.Company = "星河数据";
                    model.Version = machineInfo.softwareVersion;
                    model.Lv1 = this.txtName.Text.Trim();
                    model.Lv2 = this.txtOName.Text.Trim();
                    model.Lv3 = this.txtProperty.Text.Trim();
                    model.Lv4 = this.txtProvince.Text.Trim();
                    model.Lv5 = this.txtCity.Text.Trim();
                    model.Lv6 = this.txtGroup.Text.Trim();
                    model.Lv7 = this.txtSafeArea.Text.Trim();
                    model.Lv8 = this.txtServerUse.Text.Trim();
                    model.Lv9 = this.txtReserve1.Text.Trim();
                    model.Lv10 = this.txtReserve2.Text.Trim();
                    // Passing false overwrites the file, so it holds exactly one JSON line per
                    // save; Encoding.Default matches the reader in the download handler.
                    StreamWriter writer = new StreamWriter(this._localPath, false, Encoding.Default);
                    writer.WriteLine(JsonHelper.ToJsonString(model));
                    writer.Close();
                    // The mask stays up until the upload callback or the catch block clears it.
                    this.jLoading.ShowMask = true;
                    FileTransferSeal seal = new FileTransferSeal();
                    seal.event_upload_file_end_delegate += new upload_file_end_delegate(this.transfer_event_upload_file_end_delegate);
                    string str = "./script/remarkInfo.txt";
                    // Uploads to the same relative remote path that UserControl_Loaded downloads
                    // from.
                    seal.call_upload_file_async(Resource.getHids(this._machineId), this._localPath, str);
                }
            }
            catch (Exception exception)
            {
                // Failures before the upload starts end up here; UI work is posted to the
                // Dispatcher just as in the callbacks.
                base.Dispatcher.BeginInvoke(new Action(delegate {
                    this.jLoading.ShowMask = false;
                    MessageBox.Show(Resource.GetWindow(this), "保存失败");
                    ClientLog.ConsoleLog(exception);
                }), new object[0]);
            }
        }

        private void transfer_event_download_file_end_delegate(ECR ec)
        {
            // ECR converts to bool for success; on failure the boxes keep whatever they already
            // hold.
            if ((bool) ec)
            {
                using (StreamReader reader = new StreamReader(this._localPath, Encoding.Default))
                {
                    // A null parse result leaves the form untouched; stored values are shown
                    // as-is, without the trimming applied on save.
                    RemarkInfoModel model = JsonHelper.FromJsonString<RemarkInfoModel>(reader.ReadToEnd());
                    if (model != null)
                    {
                        base.Dispatcher.BeginInvoke(new Action(delegate {
                            this.txtName.Text = model.Lv1;
                            this.txtOName.Text = model.Lv2;
                            this.txtProperty.Text = model.Lv3;
                            this.txtProvince.Text = model.Lv4;
                            this.txtCity.Text = model.Lv5;
                            this.txtGroup.Text = model.Lv6;
                            this.txtSafeArea.Text = model.Lv7;
                            this.txtServerUse.Text = model.Lv8;
                            this.txtReserve1.Text = model.Lv9;
                            this.txtReserve2.Text = model.Lv10;
                        }), new object[0]);
                    }
                }
            }
            // Runs on both success and failure, so the mask is always cleared once the download
            // ends.
            base.Dispatcher.BeginInvoke(new Action(delegate {
                this.jLoading.ShowMask = false;
            }), new object[0]);
        }

        private void transfer_event_upload_file_end_delegate(ECR ec)
        {
            if ((bool) ec)
            {
                base.Dispatcher.BeginInvoke(new Action(delegate {
                    this.jLoading.ShowMask = false;
                    MessageBox.Show(Resource.GetWindow(this), "保存成功");
                }), new object[0]);
            }
            else
            {
                base.Dispatcher.BeginInvoke(new Action(delegate {
                    this.jLoading.ShowMask = false;
                    // The failure message carries ec.Desc() as its detail text.
                    MessageBox.Show(Resource.GetWindow(this), "保存失败", ec.Desc());
                }), new object[0]);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The download starts without showing the mask, and the form stays as initialized
            // until the callback fills it.
            FileTransferSeal seal = new FileTransferSeal();
            seal.event_download_file_end_delegate += new download_file_end_delegate(this.transfer_event_download_file_end_delegate);
            string str = "./script/remarkInfo.txt";
            seal.call_download_file_async(Resource.getHids(this._machineId), this._localPath, str);
        }
    }
}
