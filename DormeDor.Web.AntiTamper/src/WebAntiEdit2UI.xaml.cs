/*
 * Code-behind for a user control that lets the user collect paths from a tree view or from typed
 * input into a list, then edit or remove them in place. On first load it takes the
 * WebAntiEdit2ViewModel from DataContext and subscribes to the add button, the list's add event
 * and the tree's refresh events; every later handler reads that captured view model. Typed or
 * edited paths get a "*" after a trailing slash and go through Resource.LinuxConvert with the
 * machine id. Any addition or edit is dropped when an entry with the same text, ignoring case,
 * already exists.
 */
using System.Windows.Controls;
using PC.Common;
using System.Collections.Generic;
using System.Linq;
using System;
using PC.Controls;
using System.Windows;

namespace DormeDor.Web.AntiTamper
{
    public partial class WebAntiEdit2UI : UserControl
    {
        /// <summary>
        /// Guards against Loaded running more than once, which WPF can raise again when the control
        /// re-enters the visual tree; without it every handler below would be subscribed again and
        /// fire twice.
        /// </summary>
        private bool isInit;
        /// <summary>
        /// Read once from DataContext at first load, so a later DataContext change is not picked
        /// up; null when DataContext is not a WebAntiEdit2ViewModel, which the refresh handlers and
        /// lst1_OnAddItem check for.
        /// </summary>
        WebAntiEdit2ViewModel tmp_vm = null;
        ScrollViewer tmp_scrollViewer = null;
        public WebAntiEdit2UI()
        {
            InitializeComponent();
            Loaded += WebAntiEdit2UI_Loaded;
        }
        
        private void WebAntiEdit2UI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            isInit = true;

            tmp_vm = this.DataContext as WebAntiEdit2ViewModel;
            tmp_scrollViewer = lst1.GetChildObjects<ScrollViewer>(typeof(ScrollViewer), "DG_ScrollViewer");
            btnAddToList.Click += btnAddToList_Click;
            lst1.OnAddItem += lst1_OnAddItem;
            // The view model's mask is shown while the tree refreshes and hidden again by
            // OnRefreshEnd.
            jTreeView1.OnRefreshBegin += (by,@as) =>
            {
                if (tmp_vm != null)
                {
                    tmp_vm.ShowMask = true;
                }
            };
            jTreeView1.OnRefreshEnd += (@do, @as) =>
            {
                if (tmp_vm != null)
                {
                    tmp_vm.ShowMask = false;
                }
            };
        }
        private void btnAddToList_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected in the tree, the click does nothing.
            if (jTreeView1.SelectItem == null) return;
            // Only folder and disk nodes can be added.
            if ((jTreeView1.SelectItem.JType != eTreeItemType.Folder
                && jTreeView1.SelectItem.JType != eTreeItemType.Disk)) return;
            string tmp_path = jTreeView1.SelectItem.Path;
            // A Folder node gets a wildcard appended, e.g. "C:\site\img" becomes "C:\site\img\*",
            // before Linux conversion; disk nodes keep their path unchanged.
            if (jTreeView1.SelectItem.JType == eTreeItemType.Folder)
            {
                tmp_path += "\\*";
                tmp_path = Resource.LinuxConvert(tmp_path, tmp_vm.MachineId, true);
            }
            if (tmp_vm.ItemSource.FirstOrDefault(A => A.item.ToLower() == tmp_path.ToLower()) != null)
            {
                return;
            }
            tmp_vm.ItemSource.Add(new ListBoxItemExVO()
            {
                type = eColumnType.Data,
                item = tmp_path,
            });
        }
        /// <summary>
        /// Entries typed into the list are accepted only when the view model has a Source with a
        /// non-empty WebAntiPath.
        /// </summary>
        private void lst1_OnAddItem(object sender, JListBoxExEventArgs e)
        {
            if (e.Value == null) return;
            if(tmp_vm == null || tmp_vm.Source == null || string.IsNullOrEmpty(tmp_vm.Source.WebAntiPath))
            {
                return;
            }
            string tmp_path = e.Value.ToString();
            if (string.IsNullOrEmpty(tmp_path)) return;
            if (tmp_path.EndsWith("\\") || tmp_path.EndsWith("/"))
            {
                tmp_path += "*";
            }
            tmp_path = Resource.LinuxConvert(tmp_path,tmp_vm.MachineId, true);
            if (tmp_vm.ItemSource.FirstOrDefault(A => A.item.ToLower() == tmp_path.ToLower()) != null)
            {
                return;
            }
            tmp_vm.ItemSource.Add(new ListBoxItemExVO()
            {
                type = eColumnType.Data,
                item = tmp_path,
            });
        }
        /// <summary>
        /// Switches the row into edit mode: its TextBlock and TextBox are found by name among the
        /// button's parent's children, the box takes the current text and focus, and tb_LostFocus
        /// swaps them back.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            Button tb = sender as Button;
            TextBox tbox = tb.Parent.GetChildObjects<TextBox>(typeof(TextBox), "tbox");
            TextBlock tblock = tb.Parent.GetChildObjects<TextBlock>(typeof(TextBlock), "tblock");
            tbox.Visibility = Visibility.Visible;
            tblock.Visibility =  Visibility.Hidden;
            tbox.Text = tblock.Text;
            tbox.Focus();

        }
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            // The row's value object travels in the button's Tag; removing it from ItemSource
            // removes the row.
            ListBoxItemExVO tag = (sender as FrameworkElement).Tag as ListBoxItemExVO;
            if (tag == null) return;
            tmp_vm.ItemSource.Remove(tag);
        }
        private void tb_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            TextBlock tblock = tb.Parent.GetChildObjects<TextBlock>(typeof(TextBlock), "tblock");
            // The display switches back before any validation, so an empty or duplicate entry
            // simply leaves tag.item unchanged.
            tb.Visibility = Visibility.Hidden;
            tblock.Visibility = Visibility.Visible;
            ListBoxItemExVO tag = (tb as FrameworkElement).Tag as ListBoxItemExVO;
            if (tag == null) return;
            string tmp_path = tb.Text;
            if (string.IsNullOrEmpty(tmp_path)) return;
            if (tmp_path.EndsWith("\\") || tmp_path.EndsWith("/"))
            {
                tmp_path += "*";
            }
            tmp_path = Resource.LinuxConvert(tmp_path, tmp_vm.MachineId, true);
            // Text left unchanged matches its own entry here, so nothing is written in that case
            // either.
            if (tmp_vm.ItemSource.FirstOrDefault(A => A.item.ToLower() == tmp_path.ToLower()) != null)
            {
                return;
            }
            tag.item = tmp_path;

        }
    }
}
