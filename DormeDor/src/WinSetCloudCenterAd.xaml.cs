/*
 * Dialog that can be dragged with the left mouse button. Cancel closes it with a false result;
 * Save stores the typed cloud center address, switches to intranet mode and closes with a true
 * result.
 */
using PC.Common;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace DormeDor
{
    public partial class WinSetCloudCenterAd : Window
    {
        public WinSetCloudCenterAd()
        {
            InitializeComponent();
            this.MouseMove += new MouseEventHandler(WinSetCloudCenterAd_MouseMove);
        }

        void WinSetCloudCenterAd_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove needs the left button held down, which is why it is checked first.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // An empty box keeps the stored address, but SetIntranet below still runs.
            if (!string.IsNullOrEmpty(txtAddress.Text))
            {
                YSClient.SetCloudCenterAddress(txtAddress.Text);
            }
            YSClient.SetIntranet();
            this.DialogResult = true;
            this.Close(); 
        }
    }
}
