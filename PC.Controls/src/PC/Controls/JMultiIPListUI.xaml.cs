/*
 * Edits a list of IP addresses or ranges, each marked as an add or a delete operation, inside a
 * dialog. The constructor creates ItemSource, and the first load binds it to lstIP. btnAdd opens
 * JMultiIPListUISetting as a sub-dialog, strips spaces from the entered address, rejects
 * duplicates and appends the result; btnDel removes the item held in the clicked element's Tag.
 * Save closes the hosting element with true, Cancel with null.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PC.Common;

namespace PC.Controls
{
    public partial class JMultiIPListUI : UserControl
    {
        private bool isInit = false;

        private Window baseWin;

        public System.Collections.ObjectModel.ObservableCollection<PC.Controls.IpAddressEx2> ItemSource
        {
            get { return this.itemSource; }
            set
            {
                // Replacing the collection after the first load does not rebind lstIP, which keeps
                // showing the collection bound at load time.
                if (this.itemSource == value) { return; }
                this.itemSource = value;
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<PC.Controls.IpAddressEx2> itemSource;

        public JMultiIPListUI()
        {
            InitializeComponent();
            this.ItemSource = new System.Collections.ObjectModel.ObservableCollection<IpAddressEx2>();

            this.Loaded += new RoutedEventHandler(this.JMultiIPListUI_Loaded);
        }

        private void JMultiIPListUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Button handlers are attached only on the first load, so reloading the control does
            // not make one click run twice.
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;

            this.baseWin = PC.Common.Resource.GetWindow(this);

            this.btnAdd.Click += new RoutedEventHandler(this.btnAdd_Click);
            this.btnSave.Click += new RoutedEventHandler(this.btnSave_Click);
            this.btnCancel.Click += new RoutedEventHandler(this.btnCancel_Click);

            // Setting ItemsSource to null first makes the list rebind even if the same collection
            // was assigned before.
            this.lstIP.ItemsSource = null;
            this.lstIP.ItemsSource = this.ItemSource;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this, true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this, null);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var tmp_add_ui = new JMultiIPListUISetting();
            var tmp_result = DialogHelper.ShowSubDialog(tmp_add_ui, "新增IP地址(或范围)", null, false);
            // The dialog result is nullable; only an explicit true goes on to add the entry.
            if (!tmp_result.HasValue || !tmp_result.Value)
            {
                return;
            }
            if (tmp_add_ui.Content == null)
            {
                return;
            }

            tmp_add_ui.Content.IPAddress = tmp_add_ui.Content.IPAddress.Replace(" ", "");

            //检测IP是否重复
            if (this.ItemSource.FirstOrDefault(A => A.IPAddress == tmp_add_ui.Content.IPAddress) != null)
            {
                PC.Common.MessageBox.Show(this.baseWin, "IP地址(或范围)已存在.");
                return;
            }

            // Any operation type other than Add gets the delete label.
            if (tmp_add_ui.Content.OperateType == (int)eIpScopeEx2OperateType.Add)
            {
                tmp_add_ui.Content.OperateDesc = "新增";
            }
            else
            {
                tmp_add_ui.Content.OperateDesc = "删除";
            }

            this.ItemSource.Add(tmp_add_ui.Content);
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag must hold the IpAddressEx2 instance; anything else leaves
            // the list unchanged.
            IpAddressEx2 tmp_value = (sender as FrameworkElement).Tag as IpAddressEx2;
            if (tmp_value == null)
            {
                return;
            }

            this.ItemSource.Remove(tmp_value);
        }

    }
}
