/*
 * Builds a list of exception paths for a machine's web sites in one of two modes. Radio buttons
 * switch between them by collapsing one grid row and giving the other all the space. Common mode
 * hosts a JWebTreeView and turns the selected node into a slash path; Add splits that path into a
 * site name and a remaining path in CommonItemSource. Advanced mode takes typed URLs, strips the
 * scheme and query string, and splits them into a domain and a path in AdvancedItemSource. Each
 * Save asks for confirmation when an entry covers a whole site, then closes with true;
 * IsCommonMode says which list applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;

using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 站点文件选择, 返回 CheckKeyValue 格式的目录.
    /// key 是完整路径, value 是alias别名.
    /// </summary>
    public partial class JWebSiteFileSelect : UserControl
    {
        private Boolean isInit;

        private BaseWindow baseWin;

        /// <summary>
        /// Read only once, when the tree view is created at load, so it must be set before the
        /// control is loaded.
        /// </summary>
        public String machineId { get; set; }

        public JWebSiteFileSelect()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(JWebSiteFileSelect_Loaded);
        }

        private void JWebSiteFileSelect_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            isInit = true;

            this.baseWin = Resource.GetBaseWindow(this);

            // Row 1 holds the common-mode panel and row 2 the advanced panel; the visible row
            // takes all the space (1 star) and the other gets zero pixels.
            this.rdoCommon.Checked += (by, @as) =>
            {
                this.LayoutRoot.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                this.LayoutRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
            };
            this.rdoAdvanced.Checked += (@do, @as) =>
            {
                this.LayoutRoot.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                this.LayoutRoot.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
            };
            // Set after both handlers are subscribed, so the Checked handler runs and applies the
            // initial common-mode layout.
            this.rdoCommon.IsChecked = true;

            exec_Common_Loaded();
            exec_Advanced_Loaded();
        }

        /// <summary>
        /// key 是完整路径, value 是别名.
        /// </summary>
        public ObservableCollection<CheckKeyValue> CommonItemSource { get; private set; }

        private void exec_Common_Loaded()
        {
            this.CommonItemSource = new ObservableCollection<CheckKeyValue>();
            lstCommon.ItemsSource = this.CommonItemSource;

            var webTree_View = new JWebTreeView
            {
                MachineId = this.machineId,
                IsShowFile = true,
                ShowSubmitButton = false
            };
            webTree_View.OnRefreshBegin += (e, @as) =>
            {
                this.jMask1.ShowMask = true;
            };
            webTree_View.OnRefreshEnd += (e, @as) =>
            {
                this.jMask1.ShowMask = false;
            };
            webTree_View.SelectItemChanged += (e, @as) =>
            {
                // Root, physical-root and web-root nodes are containers, not selectable paths, so
                // selecting one clears the path box and its Tag.
                if (webTree_View.SelectItem == null || webTree_View.SelectItem.JType == eTreeItemType.Root ||
                    webTree_View.SelectItem.JType == eTreeItemType.PhyRoot || webTree_View.SelectItem.JType == eTreeItemType.WebRoot)
                {
                    txtSelectPath.Text = String.Empty;
                    txtSelectPath.Tag = null;
                    return;
                }

                var tmp_select_value = webTree_View.SelectItem.Key;
                // Web-site path keys are kept as they are; other keys have their backslash
                // separators turned into forward slashes.
                if (webTree_View.SelectItem.JType != eTreeItemType.WebSitePath)
                    tmp_select_value = Resource.ReplaceString(tmp_select_value, new List<string> { "\\", @"\\" }, "/");
                // Example: a Folder whose key becomes "/site/img" is shown as "site/img/", with
                // the trailing slash added and only one leading slash removed.
                if (webTree_View.SelectItem.JType == eTreeItemType.Folder) tmp_select_value += "/";
                if (tmp_select_value.IndexOf("/") == 0) tmp_select_value = tmp_select_value.Substring(1);

                txtSelectPath.Text = tmp_select_value;
                txtSelectPath.Tag = webTree_View.SelectItem;
            };

            this.btnAddToCommonItem.Click += this.btnAddToCommonItem_Click;

            this.btnCancel1.Click += (e, as1) =>
            {
                JElementHelper.Close(this, null);
            };
            this.btnSave1.Click += this.btnSave1_Click;

            // Clearing first detaches any earlier tree view before the new one is placed in the
            // border.
            panelTreeView.Child = null;
            panelTreeView.Child = webTree_View;
        }

        private void btnAddToCommonItem_Click(object sender, RoutedEventArgs e)
        {
            var tmp_item = txtSelectPath.Text.Trim();
            // Uses the text box content, not its Tag, so the stored key is exactly the normalized
            // path shown.
            if (String.IsNullOrEmpty(tmp_item)) return;

            //检查是否存在该值，如果存在不再添加到列表.
            if (this.CommonItemSource.FirstOrDefault(A => A.Key == tmp_item) != null) return;

            var tmp_dir_name = String.Empty;
            var tmp_tag_item = String.Empty;
            // The first segment is the site and the rest is kept with a leading slash. For
            // example, "site/img/a.png" gives Value "site" and Tag "/img/a.png", "site/img/" gives
            // Tag "/img/", and a bare "site" gives an empty Tag.
            if (tmp_item.IndexOf("/") != -1)
            {
                var tmp_detail_list = tmp_item.Split('/').ToList();
                tmp_dir_name = tmp_detail_list[0];
                tmp_detail_list.RemoveAt(0);
                tmp_tag_item = "/" + String.Join("/", tmp_detail_list);
            }
            else
                tmp_dir_name = tmp_item;

            this.CommonItemSource.Add(new CheckKeyValue
            {
                Key = tmp_item,
                Value = tmp_dir_name,
                Tag = tmp_tag_item
            });

            // Save is enabled only while the list has at least one entry, both after adding and
            // after deleting.
            this.btnSave1.IsEnabled = this.CommonItemSource.Count > 0;
        }

        private void btnDel1_Click(object sender, RoutedEventArgs e)
        {
            if (this.CommonItemSource == null || this.CommonItemSource.Count == 0) return;
            // Each row's delete button carries its CheckKeyValue in Tag; removing an item that is
            // not in the collection leaves it unchanged.
            var tmp_data_row = (sender as FrameworkElement).Tag as CheckKeyValue;

            this.CommonItemSource.Remove(tmp_data_row);

            this.btnSave1.IsEnabled = this.CommonItemSource.Count > 0;
        }

        private void btnSave1_Click(object sender, RoutedEventArgs e)
        {
            //如果存在整个站点加入到例外目录, 进行提示.
            if (this.CommonItemSource.FirstOrDefault(A => A.Key.IndexOf("/") == -1) != null)
            {
                // A key with no slash is a whole site. Cancelling the prompt keeps the dialog open
                // so the list can be edited.
                if (PC.Common.MessageBox.Show(this.baseWin, "列表中存在整个站点目录，是否确认提交？", "当整个站点加入例外目录时，将自动合并该站点下的其他例外目录(或文件)。", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    return;
            }

            JElementHelper.Close(this, true);
        }

        /// <summary>
        /// key 是文件全路径
        /// value 是站点域名, tag 是文件路径.
        /// </summary>
        public ObservableCollection<CheckKeyValue> AdvancedItemSource { get; private set; }

        /// <summary>
        /// Enter in the path box and the Add button go through the same method, so both inputs are
        /// normalized and de-duplicated the same way.
        /// </summary>
        private void exec_Advanced_Loaded()
        {
            this.AdvancedItemSource = new ObservableCollection<CheckKeyValue>();
            lstAdvanced.ItemsSource = this.AdvancedItemSource;

            this.txtAdvancedPath.KeyDown += (ws, we) =>
            {
                if (we.Key != Key.Return) return;

                this.AddAdvancedItem();
            };
            this.btnAdd.Click += (e, as1) =>
            {
                this.AddAdvancedItem();
            };

            this.btnCancel2.Click += (e, as1) =>
            {
                JElementHelper.Close(this, null);
            };
            this.btnSave2.Click += this.btnSave2_Click;
        }

        /// <summary>
        /// 添加高级模式下的例外目录.
        /// </summary>
        private void AddAdvancedItem()
        {
            // Empty input only refocuses the box and adds nothing.
            var tmp_item = txtAdvancedPath.Text.Trim();
            if (String.IsNullOrEmpty(tmp_item))
            {
                txtAdvancedPath.Focus();
                txtAdvancedPath.SelectionStart = 0;
                return;
            }

            //检查格式
            if (tmp_item.ToLower().IndexOf("http://") == 0)
                tmp_item = tmp_item.Substring("http://".Length);
            if (tmp_item.ToLower().IndexOf("https://") == 0)
                tmp_item = tmp_item.Substring("https://".Length);
            if (tmp_item.IndexOf("?") != -1)
                tmp_item = tmp_item.Substring(0, tmp_item.IndexOf("?"));

            //检查是否存在 (after the scheme and query are stripped, so "http://a/b" and "a/b" are one entry)
            if (this.AdvancedItemSource.FirstOrDefault(A => A.Key == tmp_item) != null)
            {
                txtAdvancedPath.Text = String.Empty;
                txtAdvancedPath.Focus();
                txtAdvancedPath.SelectionStart = 0;
                return;
            }

            var tmp_web_domain_name = String.Empty;
            var tmp_file_path = String.Empty;
            var tmp_split_index = tmp_item.IndexOf("/");
            if (tmp_split_index == -1)
            {
                tmp_web_domain_name = tmp_item;
            }
            else
            {
                tmp_web_domain_name = tmp_item.Substring(0, tmp_split_index);
                tmp_file_path = tmp_item.Substring(tmp_split_index);
                if ("/" == tmp_file_path) tmp_file_path = String.Empty;
            }

            this.AdvancedItemSource.Add(new CheckKeyValue
            {
                Key = tmp_item,
                Value = tmp_web_domain_name,
                Tag = tmp_file_path
            });

            // Clears and refocuses the box so the next path can be typed straight away.
            txtAdvancedPath.Text = String.Empty;
            txtAdvancedPath.Focus();
            txtAdvancedPath.SelectionStart = 0;
            this.btnSave2.IsEnabled = this.AdvancedItemSource.Count > 0;
        }

        private void btnDel2_Click(object sender, RoutedEventArgs e)
        {
            if (this.AdvancedItemSource == null || this.AdvancedItemSource.Count == 0) return;
            var tmp_data_row = (sender as FrameworkElement).Tag as CheckKeyValue;

            this.AdvancedItemSource.Remove(tmp_data_row);

            this.btnSave2.IsEnabled = this.AdvancedItemSource.Count > 0;
        }

        private void btnSave2_Click(object sender, RoutedEventArgs e)
        {
            //如果存在整个站点加入到例外目录, 进行提示.
            if (this.AdvancedItemSource.FirstOrDefault(A => A.Key.IndexOf("/") == -1) != null)
            {
                if (PC.Common.MessageBox.Show(this.baseWin, "列表中存在整个站点目录，是否确认提交？", "当整个站点加入例外目录时，将自动合并该站点下的其他例外目录(或文件)。", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                    return;
            }

            JElementHelper.Close(this, true);
        }

        /// <summary>
        /// 模式  true - 常规模式; false - 高级模式.
        /// </summary>
        public Boolean IsCommonMode
        {
            get
            {
                // Advanced mode is the other radio button of the pair, so false here means the
                // advanced list applies.
                return this.rdoCommon.IsChecked.Value;
            }
        }
    }
}
