/*
 * Wraps an inner tree, treePath, and re-raises its selection and expand events to outside
 * listeners, exposes the selected item as a TreeItemExt, and forwards its own ItemsSource to the
 * inner tree. It also hosts submit and close buttons and a search box. Search is started by
 * pressing Return in the text box or by clicking the search button, and both pass the sender's Tag
 * as the tree to search.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PC.Common;

namespace PC.Controls
{
    public partial class JTreeView : UserControl
    {
        #region Event and Property

        public event RoutedPropertyChangedEventHandler<object> SelectItemChanged;
        protected void treePath_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (SelectItemChanged != null) SelectItemChanged(sender, e);
        }
        public TreeItemExt SelectItem
        {
            get
            {
                // The as cast yields null when the selected item is not a TreeItemExt, so callers
                // see null both for no selection and for foreign item types.
                return treePath.SelectedItem == null ? null : (treePath.SelectedItem as TreeItemExt);
            }
        }

        public event System.EventHandler<RoutedEventArgs> ItemExpanded;

        protected virtual void treePath_Expanded(object sender, RoutedEventArgs e)
        {
            if (ItemExpanded != null) ItemExpanded(sender, e);
        }


        public event System.EventHandler SubmitClick;
        public bool ShowSubmitButton
        {
            get
            {
                return gridSubmit.Visibility == Visibility.Visible ? true : false;
            }
            set
            {
                gridSubmit.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
            }
        }

        /// <summary>
        /// AddOwner reuses ItemsControl's ItemsSource property identity, adding a change callback
        /// that pushes the value into the inner tree.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = ItemsControl.ItemsSourceProperty.AddOwner(typeof(JTreeView),
          new PropertyMetadata(OnItemsSourcePropertyChanged));
        private static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Unchanged values are ignored, so the inner tree is only reassigned on a real change.
            if (Equals(e.NewValue, e.OldValue))
                return;
            var tree = sender as JTreeView;
            tree.treePath.ItemsSource = tree.ItemsSource;
        }
        public System.Collections.ObjectModel.ObservableCollection<TreeItemExt> ItemsSource
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<TreeItemExt>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        public JTreeView()
        {
            InitializeComponent();

            btnSubmit.Click += new RoutedEventHandler(btnSubmit_Click);
            btnClose.Click += (e, s) => { this.Close(false); };

            treePath.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treePath_SelectedItemChanged);
        }

        protected virtual void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Close(true) runs before SubmitClick is raised, so listeners are notified only after
            // the close call has returned.
            this.Close(true);
            if (SubmitClick != null) SubmitClick(sender, e);
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Keys other than Return are ignored.
            if (e.Key != Key.Return) return;

            var searchText = (sender as System.Windows.Controls.TextBox).Text;
            Search(searchText, (sender as TextBox).Tag as TreeItemExt);
        }
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The button's parent must have an element named txtSearch in its name scope, because
            // its text is read without a null check.
            var searchText = ((((sender as System.Windows.Controls.Button).Parent as FrameworkElement).FindName("txtSearch")) as System.Windows.Controls.TextBox).Text;
            Search(searchText, (sender as FrameworkElement).Tag as TreeItemExt);
        }
        protected virtual void Search(string searchText, TreeItemExt treeSource)
        {

        }

        protected virtual void btnRefresh_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
