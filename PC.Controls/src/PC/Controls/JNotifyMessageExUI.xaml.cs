/*
 * Shows one WarningWindowEx3 group and pages its subItems into a bound ListBox, twenty at a time.
 * Setting Source makes it the DataContext, empties Items and loads the first page. Each click on
 * panelMore loads the next page. setMoreVisibility shows panel5 only while Source.status is true
 * and some subItems are still unloaded. Hovering a row reveals btnNoRemind unless noRemind is
 * already set; clicking it turns that notify type off in the server's saved notify settings.
 */
namespace PC.Controls
{
    using PC.Common;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// JNotifyMessageExUI.xaml 的交互逻辑
    /// </summary>
    public partial class JNotifyMessageExUI : UserControl
    {
        public static readonly DependencyProperty SourceProperty
            = DependencyProperty.Register("Source"
            , typeof(WarningWindowEx3)
            , typeof(JNotifyMessageExUI)
            , new PropertyMetadata(OnSourcePropertyChanged)
            );

        public WarningWindowEx3 Source
        {
            get
            {
                return (WarningWindowEx3)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Each new Source restarts paging: Items is emptied and then refilled with the first page
        /// of up to 20 sub-items.
        /// </summary>
        protected static void OnSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as JNotifyMessageExUI;

            ctrl.DataContext = ctrl.Source;
            if (ctrl.Items == null)
            {
                ctrl.Items = new ObservableCollection<WarningWindowEx>();
            }
            // Items is cleared in place rather than replaced, so the ItemsSource binding made in
            // the constructor keeps showing the live collection.
            ctrl.Items.Clear();
            ctrl.AddSubItems();
        }

        public static readonly DependencyProperty ParentUIProperty
           = DependencyProperty.Register("ParentUI"
           , typeof(UIElement)
           , typeof(JNotifyMessageExUI)
           );

        public UIElement ParentUI
        {
            get
            {
                return (UIElement)GetValue(ParentUIProperty);
            }
            set
            {
                SetValue(ParentUIProperty, value);
            }
        }

        /// <summary>
        /// Page size: the most sub-items that one AddSubItems call adds.
        /// </summary>
        private const int UnitCount = 20;

        private ObservableCollection<WarningWindowEx> items;

        /// <summary>
        /// The setter raises no change notification itself. The code therefore only clears and adds
        /// to the collection created in the constructor.
        /// </summary>
        public ObservableCollection<WarningWindowEx> Items
        {
            get
            {
                return items;
            }
            set
            {
                if (items != value)
                {
                    items = value;
                }
            }
        }

        public JNotifyMessageExUI()
        {
            InitializeComponent();
            Items = new ObservableCollection<WarningWindowEx>();

            //设置数据绑定
        Binding bd = new Binding();
        // The Source of this control and the path "Items" tie ListBox.ItemsSource to the Items
        // collection, so additions and clears on the ObservableCollection appear in the list.
        bd.Mode = BindingMode.TwoWay;
        bd.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;//源对象的属性触发源更新的方式:属性值改变时立即触发更新
        bd.Source = this;
        bd.Path = new PropertyPath("Items");//若不指定Path,则在列表中不能显示项(只显示空白行)
        lstBox1.SetBinding(ListBox.ItemsSourceProperty, bd);//将该对象设置到数据源三
        }

        private void NotifyType_MouseEnter(object sender, MouseEventArgs e)
        {
            // Looks among the sender's visual descendants for a Button named btnNoRemind. If none
            // is found, hovering does nothing.
            var btn = VisualTreeTool.GetChildObjects<Button>(sender as FrameworkElement, typeof(Button), "btnNoRemind");
            if (btn == null)
            {
                return;
            }
            if (this.Source == null)
            {
                return;
            }

            // MouseLeave collapses the button again, so it shows only while the pointer is over
            // the row and reminders for this group are still on.
            btn.Visibility = (Source.noRemind ? Visibility.Collapsed : Visibility.Visible);
        }

        private void NotifyType_MouseLeave(object sender, MouseEventArgs e)
        {
            var btn = VisualTreeTool.GetChildObjects<Button>(sender as FrameworkElement, typeof(Button), "btnNoRemind");
            if (btn == null)
            {
                return;
            }
            btn.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Flips Source.status and recomputes panel5. When status becomes false, the panel is
        /// always collapsed.
        /// </summary>
        private void NotifyType_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Source == null)
            {
                return;
            }
            Source.status = !Source.status;
            setMoreVisibility();
        }

        /// <summary>
        /// Sets the group's noRemind flag locally, then looks up the view model for
        /// Source.machineId and the setting entry for Source.type. It unchecks that one entry and
        /// saves only that entry. If either lookup returns null, only the local flag changes.
        /// </summary>
        private void btnNoRemind_Click(object sender, RoutedEventArgs e)
        {
            if (Source == null)
            {
                return;
            }

            Source.noRemind = true;
            var viewModel = ServerNotifyViewModel.CreateInstance(Source.machineId);
            if (viewModel == null)
            {
                return;
            }

            var type = this.Source.type;
            var item = viewModel.getNotifyType(type);
            if (item == null)
            {
                return;
            }
            item.IsChecked = false;
            viewModel.SaveNotifySetting(new List<AlertNotifyVO>() { item }, null);
        }

        private void panelMore_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AddSubItems();
        }

        /// <summary>
        /// Example with 45 sub-items: the first call adds items 0 to 19, the second adds 20 to 39,
        /// and the third adds 40 to 44. A fourth call returns at the count check without touching
        /// panel5. With a null Source the method only refreshes panel5, which collapses it.
        /// </summary>
        private void AddSubItems()
        {
            if (Source == null)
            {
                setMoreVisibility();
                return;
            }

            if (Items.Count >= Source.subItems.Count)
            {
                return;
            }

            int CurrentOffset = Items.Count;

            List<WarningWindowEx> subItems
                = Source.subItems.Skip(CurrentOffset).Take(UnitCount).ToList();

            subItems.ForEach(A =>
                {
                    Items.Add(A);
                });

            setMoreVisibility();
        }

        /// <summary>
        /// panel5 starts collapsed. It becomes visible only when Source is set, status is true and
        /// fewer items are loaded than exist. For example, 20 of 45 loaded with status true shows
        /// the panel.
        /// </summary>
        private void setMoreVisibility()
        {
            panel5.Visibility = System.Windows.Visibility.Collapsed;
            if (Source == null)
            {
                return;
            }
            if (!Source.status)
            {
                return;
            }
            if (Items.Count >= Source.subItems.Count)
            {
                return;
            }
            panel5.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
