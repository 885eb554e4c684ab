/*
 * Code-behind for the path-protection edit view. On the first Loaded it takes the
 * WebAntiEditViewModel from DataContext, finds the list's scroll viewer, and hooks the path tree
 * and the two mode radio buttons. Tree refreshes toggle the view model's mask, and tree selection
 * fills item2.WebAntiPath. The radio buttons swap which of two grid rows is shown and set
 * isAdvancedSetting. List entries are edited directly in tmp_vm.ItemSource: a watermark text box
 * adds its text as a Data row when it loses focus, Enter moves focus onto btnAdd, and a delete
 * button removes the row held in its Tag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PC.Common;
using Xceed.Wpf.Toolkit;
using System;
namespace DormeDor.Web.AntiTamper
{
    public partial class WebAntiEditUI : UserControl
    {
        #region 变量
        /// <summary>
        /// Loaded can fire more than once in WPF; this flag keeps the subscriptions below from
        /// being added twice.
        /// </summary>
        private bool isInit = false;
        private ScrollViewer tmp_scrollViewer; //listbox's scrollviewer.
        private WebAntiEditViewModel tmp_vm;
        #endregion 变量

        #region 构造函数
        public WebAntiEditUI()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(WebAntiEditUI_Loaded);
        }
        #endregion 构造函数

        #region 事件

        void WebAntiEditUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            // The tree and radio handlers tolerate a null tmp_vm, but txt_LostFocus and
            // btnDel_Click expect it to be set.
            tmp_vm = this.DataContext as WebAntiEditViewModel;
            // Looked up once, by the name "DG_ScrollViewer" inside lst1. It may be null, and
            // txt_LostFocus then skips scrolling.
            tmp_scrollViewer = VisualTreeTool.GetChildObjects<ScrollViewer>(lst1, typeof(ScrollViewer), "DG_ScrollViewer");
            // The mask is raised while the tree refreshes and lowered when the refresh ends, in
            // each case only when a view model is present.
            jPathTree1.OnRefreshBegin += (by, @as) =>
            {
                if (tmp_vm != null)
                {
                    tmp_vm.ShowMask = true;
                }
            };
            jPathTree1.OnRefreshEnd += (@do, @as) =>
            {
                if (tmp_vm != null)
                {
                    tmp_vm.ShowMask = false;
                }
            };
            // Only file items and items of other kinds fill the path. The computer and web-site
            // roots clear it, so a root node cannot be saved as a path.
            jPathTree1.SelectItemChanged += (dt, @as) =>
            {
                if (tmp_vm == null)
                {
                    return;
                }
                // The tree node is stored before the path is derived, even for root nodes.
                tmp_vm.SelectItem = jPathTree1.SelectItem;
                if (jPathTree1.SelectItem.JType == PC.Controls.eTreeItemType.PhyRoot)
                {
                    tmp_vm.item2.WebAntiPath = string.Empty;
                    return;
                }
                if (jPathTree1.SelectItem.JType == PC.Controls.eTreeItemType.WebRoot)
                {
                    tmp_vm.item2.WebAntiPath = string.Empty;
                    return;
                }
                if (jPathTree1.SelectItem.JType == PC.Controls.eTreeItemType.File)
                {
                    tmp_vm.item2.WebAntiPath = jPathTree1.SelectItem.Path;
                    return;
                }
                // Any other node type gets a backslash and an asterisk appended to its path; for
                // example, D:\web\img becomes D:\web\img\*.
                tmp_vm.item2.WebAntiPath = jPathTree1.SelectItem.Path + "\\*";
            };
            rdoCommon.Checked += (du, @as) =>
            {
                // Common mode gives row 1 all remaining space and collapses row 2 to zero pixels;
                // rdoAdvanced does the reverse.
                LayoutRoot.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                LayoutRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                if (tmp_vm != null)
                {
                    tmp_vm.isAdvancedSetting = false;
                }
            };
            rdoAdvanced.Checked += (dv, @as) =>
            {
                LayoutRoot.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Pixel);
                LayoutRoot.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                if (tmp_vm != null)
                {
                    tmp_vm.isAdvancedSetting = true;
                }
            };
        }

        #endregion 事件

        #region txt_LostFocus

        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            var txt = sender as TextBox;
            // Only non-empty text from a box whose parent's name scope holds btnAdd is added;
            // other boxes using this handler are ignored.
            if (string.IsNullOrEmpty(txt.Text))
            {
                return;
            }
            var btn = ((WatermarkTextBox)sender).Parent as FrameworkElement;
            if (btn == null || btn.FindName("btnAdd") == null)
            {
                return;
            }
            // Duplicates are skipped case-insensitively, checked against Data rows only. With
            // "Cache" listed, typing "cache" adds nothing and leaves the text in the box.
            var linqItem = tmp_vm.ItemSource.FirstOrDefault(A => A.type == eColumnType.Data && A.item.ToLower() == txt.Text.ToLower());
            if (linqItem != null)
            {
                return;
            }
            var tmpItem = new PC.Common.ListBoxItemExVO() { item = txt.Text, type = eColumnType.Data };
            tmp_vm.ItemSource.Add(tmpItem);
            if (tmp_scrollViewer != null)
            {
                // Scrolls so the newly added last row is visible.
                tmp_scrollViewer.ScrollToEnd();
            }
            // The text is cleared and focus is returned to the box through Dispatcher.BeginInvoke
            // from the Resource.ThreadSleep callback given 100, so the box is ready for the next
            // entry.
            Resource.ThreadSleep(100, () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    txt.Text = string.Empty;
                    txt.Focus();
                }));
            });
        }

        #endregion txt_LostFocus

        #region txt_KeyDown

        private void txt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter adds nothing here. Focusing btnAdd takes focus away from the box, which raises
            // the box's LostFocus.
            if (e.Key != System.Windows.Input.Key.Return)
            {
                return;
            }
            var txt = sender as TextBox;
            var btn = ((WatermarkTextBox)txt).Parent as FrameworkElement;
            if (btn == null || btn.FindName("btnAdd") == null)
            {
                return;
            }
            var btnAdd = btn.FindName("btnAdd") as Button;
            btnAdd.Focus();
        }

        #endregion txt_KeyDown

        #region btnDel_Click

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The row to delete comes from the button's Tag; a missing Tag, or one of another
            // type, removes nothing.
            var item = (sender as FrameworkElement).Tag as ListBoxItemExVO;
            if (item == null)
            {
                return;
            }
            tmp_vm.ItemSource.Remove(item);
        }

        #endregion btnDel_Click
    }
}
