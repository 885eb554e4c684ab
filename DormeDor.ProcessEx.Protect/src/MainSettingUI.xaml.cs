/*
 * Hosts a tab control for one machine id: its first tab lists the protection features, and each
 * later tab holds one feature's settings page. The constructor loads the menus from
 * FuncMeunViewModel. On Loaded the More button and popup from the tab control's template are wired
 * up, and a feature requested through MainViewModel.RequestFuncType is opened and the request
 * cleared. Every opened feature tab is kept in LstTabItemMenus in opening order. The tab control
 * shows the toolbox tab plus either all of them or, from six on, a run of five, and the More popup
 * lists them all. Opening, closing and popup picks go through AddTabItem, resetTabItems,
 * setTabItems and clearTabItems, which keep the visible run in step with that list.
 */
using DormeDor.Flow.Collapsar;
using DormeDor.ToolBox.CDN;
using DormeDor.ToolBox.HttpResponseProtect;
using DormeDor.ToolBox.Leech;
using DormeDor.ToolBox.MultiDown;
using DormeDor.ToolBox.WordFilter;
using DormeDor.Web.Redirect;
using DormeDor.Web.Security;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.ProcessEx.Protect
{
    public partial class MainSettingUI : UserControl
    {
        /// <summary>
        /// Machine id passed to FuncMeunViewModel, DialogViewModel, Resource.GetMachineInfo and
        /// every feature page built in getUIElement.
        /// </summary>
        private string newMachineId { get; set; }

        /// <summary>
        /// Once LstTabItemMenus holds this many tabs, the tab control shows a run of
        /// Max_TabItem_Count - 1 (five) feature tabs after the toolbox tab, and the More button is
        /// made visible. Below it, all open tabs are shown.
        /// </summary>
        private const int Max_TabItem_Count = 6;

        /// <summary>
        /// False until the first Loaded. Loaded can run again, and those later runs only handle a
        /// pending jump request.
        /// </summary>
        private Boolean isInit = false;

        /// <summary>
        /// Template parts of tabTooBox, looked up by name on the first load. Each may stay null if
        /// the template lacks it.
        /// </summary>
        private Button TabItem_BtnMore;
        private System.Windows.Controls.Primitives.Popup PART_Popup;
        private ListBox TabItem_LstMeuns;
        private FuncMeunViewModel tmp_meun_vm;
        /// <summary>
        /// Every open feature tab in opening order, including tabs scrolled out of the visible run.
        /// The tab control holds index 0 (the toolbox tab) plus a slice of this list, and tabs are
        /// matched by Tag, which AddTabItem sets to the menu Key.
        /// </summary>
        private List<TabItem> LstTabItemMenus;
        /// <summary>
        /// Entries for the toolbox list, with ImagePath filled by ConvertEx in the constructor.
        /// SetContentPage looks up requested types here.
        /// </summary>
        private List<FuncMeunVO> MenuItems { get; set; }

        /// <summary>
        /// Feature type last requested through SetContentPage. ProcessEx makes SetContentPage open
        /// nothing, so a first load with no pending request shows only the toolbox.
        /// </summary>
        eFuncType DefaultType = eFuncType.ProcessEx;
        public MainSettingUI(string machineId)
        {
            InitializeComponent();
            this.newMachineId = machineId;

            // Menus are fetched and given icon paths here, before Loaded binds them to lstMeuns.
            tmp_meun_vm = FuncMeunViewModel.CreateInstance(this.newMachineId);
            this.LstTabItemMenus = new List<TabItem>();
            this.MenuItems = tmp_meun_vm.GetProProtectMenus();
            this.MenuItems.ForEach(A =>
            {
                A.ImagePath = ConvertEx(A.FType);
            });

            this.Loaded += MainSettingUI_Loaded;
        }

        private void MainSettingUI_Loaded(object sender, RoutedEventArgs e)
        {

            // On later loads, a jump request set on the MainViewModel opens its tab, and nothing
            // else is rebuilt.
            if (isInit)
            {
                // The request is reset to None after it is handled, so each jump opens its tab
                // only once.
                if ((DialogViewModel.CreateViewModel(this.newMachineId,
                typeof(MainViewModel)) as MainViewModel).RequestFuncType != eFuncType.None)
                {
                    SetContentPage((DialogViewModel.CreateViewModel(this.newMachineId,
                        typeof(MainViewModel)) as MainViewModel).RequestFuncType);
                    (DialogViewModel.CreateViewModel(this.newMachineId,
                        typeof(MainViewModel)) as MainViewModel).RequestFuncType = eFuncType.None;

                    (DialogViewModel.CreateViewModel(this.newMachineId,
                        typeof(DormeDor.ToolBox.High.ViewModel.MainViewModel)) as DormeDor.ToolBox.High.ViewModel.MainViewModel).IsFromJump = true;

                }

                return;
            }
            isInit = true;
            // The More button and popup live inside tabTooBox's template, so they are found by
            // name in its visual tree. That lookup needs the template applied, so it happens in
            // Loaded rather than in the constructor.
            this.TabItem_BtnMore = VisualTreeTool.GetChildObjects
                <Button>(tabTooBox, typeof(Button), "TabItem_BtnMore");
            if (TabItem_BtnMore != null)
            {
                TabItem_BtnMore.Click += TabItem_BtnMore_Click;
            }

            this.PART_Popup = VisualTreeTool.GetChildObjects
                <System.Windows.Controls.Primitives.Popup>(tabTooBox, typeof(System.Windows.Controls.Primitives.Popup), "PART_Popup");
            if (PART_Popup != null)
            {
                TabItem_LstMeuns = PART_Popup.Child as ListBox;
                if (TabItem_LstMeuns != null)
                {
                    TabItem_LstMeuns.SelectionChanged += TabItem_LstMeuns_SelectionChanged;
                }
            }

            // Resource.ThreadSleep is given 100 and a callback. The callback queues onto the UI
            // dispatcher twice, so the menu binding and the first tab open run after work already
            // queued there, not inside this Loaded call.
            Resource.ThreadSleep(100,
                () =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            // Same handling of a pending jump as on later loads. Without a
                            // request, DefaultType is used, which on a first load is ProcessEx
                            // and opens nothing.
                            lstMeuns.ItemsSource = MenuItems;
                            if ((DialogViewModel.CreateViewModel(this.newMachineId,
                            typeof(MainViewModel)) as MainViewModel).RequestFuncType != eFuncType.None)
                            {
                                SetContentPage((DialogViewModel.CreateViewModel(this.newMachineId,
                                    typeof(MainViewModel)) as MainViewModel).RequestFuncType);
                                (DialogViewModel.CreateViewModel(this.newMachineId,
                                    typeof(MainViewModel)) as MainViewModel).RequestFuncType = eFuncType.None;

                                (DialogViewModel.CreateViewModel(this.newMachineId,
                                    typeof(DormeDor.ToolBox.High.ViewModel.MainViewModel)) as DormeDor.ToolBox.High.ViewModel.MainViewModel).IsFromJump = true;
                            }
                            else
                            {
                                SetContentPage(DefaultType);
                            }
                        }));
                    }));
                });
        }

        /// <summary>
        /// Opens the tab for a feature type found in MenuItems. A type that is missing is ignored
        /// and leaves DefaultType unchanged. Example: for Web_Redirect, DefaultType becomes
        /// Web_Redirect and OpenTabItem either adds its tab or brings the open one into view.
        /// </summary>
        private void SetContentPage(eFuncType type)
        {
            // ProcessEx stands for the toolbox itself, so no feature tab is opened.
            if (type == eFuncType.ProcessEx)
            {
                return;
            }

            FuncMeunVO menu_vo = this.MenuItems.FirstOrDefault(A => A.FType == type);
            if (menu_vo == null)
            {
                return;
            }
            DefaultType = type;
            this.OpenTabItem(menu_vo);
        }

        /// <summary>
        /// Lists every open feature tab, visible or not, in the popup so that a hidden one can be
        /// picked.
        /// </summary>
        private void TabItem_BtnMore_Click(object sender, RoutedEventArgs e)
        {
            if (PART_Popup == null)
            {
                return;
            }

            // Built from the tab headers, which AddTabItem sets to the FuncMeunVO.
            List<FuncMeunVO> no_add_menu_vo = new List<FuncMeunVO>();
            for (int i = 0; i < LstTabItemMenus.Count; i++)
            {
                FuncMeunVO tmp_menu_vo = LstTabItemMenus[i].Header as FuncMeunVO;
                if (tmp_menu_vo != null)
                {
                    no_add_menu_vo.Add(tmp_menu_vo);
                }
            }

            if (TabItem_LstMeuns == null)
            {
                return;
            }

            // Setting null first empties the list and its selection before the new list is bound.
            TabItem_LstMeuns.ItemsSource = null;
            TabItem_LstMeuns.ItemsSource = no_add_menu_vo;
            PART_Popup.IsOpen = true;
        }

        /// <summary>
        /// Brings the picked tab forward through resetTabItems. If the toolbox tab or an untagged
        /// item is selected, there is no current feature tab to compare, so the picked one is shown
        /// directly. Picking the tab that is already selected changes nothing.
        /// </summary>
        private void TabItem_LstMeuns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The popup is closed on every selection change, including one that clears the
            // selection.
            PART_Popup.IsOpen = false;

            FuncMeunVO select_menu_vo = TabItem_LstMeuns.SelectedItem as FuncMeunVO;
            if (select_menu_vo == null)
            {
                return;
            }

            if (tabTooBox.SelectedIndex == 0)
            {
                this.resetTabItems(select_menu_vo);
                return;
            }

            TabItem cur_tab_item = tabTooBox.SelectedItem as TabItem;
            if (cur_tab_item == null)
            {
                this.resetTabItems(select_menu_vo);
                return;
            }

            if (cur_tab_item.Tag == null)
            {
                this.resetTabItems(select_menu_vo);
                return;
            }
            if (select_menu_vo.Key == cur_tab_item.Tag.ToString())
            {
                return;
            }
            this.resetTabItems(select_menu_vo);
        }
        /// <summary>
        /// Handler for a toolbox entry. The element's Tag carries its FuncMeunVO.
        /// </summary>
        private void FuncItem_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FuncMeunVO tmp_menu_vo =
                (sender as FrameworkElement).Tag as FuncMeunVO;
            this.OpenTabItem(tmp_menu_vo);
        }

        /// <summary>
        /// An already open tab, matched by Key among all open tabs, is brought into view and
        /// selected through resetTabItems. Otherwise a new tab is added.
        /// </summary>
        private void OpenTabItem(FuncMeunVO tmp_menu_vo)
        {
            if (tmp_menu_vo == null)
            {
                return;
            }

            // Web_HostProtect gets no tab: the machine info is fetched and the method returns.
            if (tmp_menu_vo.FType == eFuncType.Web_HostProtect)
            {
                MachineInfo info = Resource.GetMachineInfo(this.newMachineId);
                return;
            }

            TabItem tmp_item =
                this.LstTabItemMenus.FirstOrDefault(A => (A.Header as FuncMeunVO).Key == tmp_menu_vo.Key);
            if (tmp_item == null)
            {
                this.AddTabItem(tmp_menu_vo);
            }
            else
            {
                this.resetTabItems(tmp_menu_vo);
            }
        }

        /// <summary>
        /// 添加标签页
        /// </summary>
        /// <param name="tmp_menu_vo"></param>
        private void AddTabItem(FuncMeunVO tmp_menu_vo)
        {
            if (tmp_menu_vo == null)
            {
                return;
            }
            if (LstTabItemMenus == null)
            {
                LstTabItemMenus = new List<TabItem>();
            }
            // Header is the FuncMeunVO, shown through ToolBoxItemTemplate3. Tag is the menu Key,
            // which every lookup by key compares against.
            TabItem tmp_item = new TabItem();
            tmp_item.HeaderTemplate = this.Resources["ToolBoxItemTemplate3"] as DataTemplate;
            tmp_item.Header = tmp_menu_vo;
            tmp_item.Tag = tmp_menu_vo.Key;

            UIElement content_ui = getUIElement(tmp_menu_vo.FType);
            if (content_ui != null)
            {
                tmp_item.Content = content_ui;
            }
            this.LstTabItemMenus.Add(tmp_item);

            // When the list reaches Max_TabItem_Count, the first visible feature tab (index 1,
            // just after the toolbox tab) is dropped from view but kept in LstTabItemMenus.
            // Example: the list goes from 5 to 6 while toolbox + 5 tabs are shown; removing index
            // 1 and adding the new tab leaves toolbox + 5.
            if (this.LstTabItemMenus.Count >= Max_TabItem_Count)
            {
                if (TabItem_BtnMore != null)
                {
                    TabItem_BtnMore.Visibility = System.Windows.Visibility.Visible;
                }
                this.tabTooBox.Items.RemoveAt(1);
            }
            this.tabTooBox.Items.Add(tmp_item);
            this.tabTooBox.SelectedItem = tmp_item;
        }

        /// <summary>
        /// Builds a fresh settings page for a feature type, passing the machine id and stretching
        /// it to fill the tab. Types without a case get a centered error text instead of a page.
        /// </summary>
        private UIElement getUIElement(eFuncType eFType)
        {
            switch (eFType)
            {
                case eFuncType.Web_Security:
                    {
                        var ui = new DormeDor.Web.Security.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.Web_Redirect:
                    {
                        var ui = new DormeDor.Web.Redirect.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.Web_Flow_CC:
                    {
                        var ui = new DormeDor.Flow.Collapsar.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.Web_High:
                    {
                        var ui = new DormeDor.ToolBox.High.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.Web_WordFilter:
                    {
                        var ui = new DormeDor.ToolBox.WordFilter.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.Web_Flow_Leech:
                    {
                        var ui = new DormeDor.ToolBox.Leech.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.Web_Flow_MultiDown:
                    {
                        var ui = new DormeDor.ToolBox.MultiDown.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.ToolBox_response_protect_on:
                    {
                        var ui = new DormeDor.ToolBox.HttpResponseProtect.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.ToolBox_rule_http_key_check:
                    {
                        var ui = new DormeDor.Web.Security.HttpHeadUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
                case eFuncType.ToolBox_User_CDN:
                    {
                        var ui = new DormeDor.ToolBox.CDN.MainUI(this.newMachineId);
                        ui.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                        ui.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                        return ui;
                    }
            }
            TextBlock txt = new TextBlock();
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txt.Text = "未知错误";
            return txt;
        }

        /// <summary>
        /// Closes a feature tab whose FuncMeunVO is carried in the button's Tag. The selected index
        /// and item are read before any removal because the branches below use them to choose what
        /// to show next.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            FuncMeunVO tmp_menu_vo =
                (sender as FrameworkElement).Tag as FuncMeunVO;

            if (tmp_menu_vo == null)
            {
                return;
            }

            TabItem select_tab_item =
                this.LstTabItemMenus.FirstOrDefault(A => (A.Header as FuncMeunVO).Key == tmp_menu_vo.Key);
            if (select_tab_item == null)
            {
                return;
            }
            int selectIndex = tabTooBox.SelectedIndex;
            TabItem selectItem = tabTooBox.SelectedItem as TabItem;

            // Below Max_TabItem_Count all tabs are visible, so the tab is removed from both the
            // list and the tab control.
            if (this.LstTabItemMenus.Count < Max_TabItem_Count)
            {
                this.LstTabItemMenus.Remove(select_tab_item);

                if (selectIndex == 0 || selectItem.Tag.ToString() != select_tab_item.Tag.ToString())//没选中关闭那个
                {
                    this.tabTooBox.Items.Remove(select_tab_item);
                }
                else
                {
                    // Here the closed tab was selected. Its right-hand neighbour takes its index,
                    // or, if it was last, the new last tab is selected. Example: in [toolbox, A,
                    // B, C] with B selected, closing B leaves [toolbox, A, C] and index 2 selects
                    // C; closing C at index 3 selects index 2.
                    if (selectIndex >= tabTooBox.Items.Count - 1)
                    {
                        this.tabTooBox.Items.Remove(select_tab_item);
                        this.tabTooBox.SelectedIndex = this.tabTooBox.Items.Count - 1;
                    }
                    else
                    {
                        this.tabTooBox.Items.Remove(select_tab_item);
                        this.tabTooBox.SelectedIndex = selectIndex;
                    }
                }
            }
            else
            {
                // The count was checked before removal, so this branch covers lists of six or
                // more. setTabItems later rebuilds the run and hides the More button if only five
                // tabs remain.
                this.LstTabItemMenus.Remove(select_tab_item);
                // nIndex is the closed tab's position among the visible items, starting at 1 to
                // skip the toolbox tab.
                int nIndex = 1;
                for (int i = 1; i < tabTooBox.Items.Count; i++)
                {
                    if ((tabTooBox.Items[i] as TabItem).Tag.ToString() == select_tab_item.Tag.ToString())
                    {
                        nIndex = i;
                        break;
                    }
                }
                // With the toolbox tab selected, the run is rebuilt from the item at nIndex + 1 of
                // the shortened items, clamped to the last item. Example: closing B (nIndex 2) in
                // [toolbox, A, B, C, D, E] leaves [toolbox, A, C, D, E], and the run restarts at
                // D.
                if (selectIndex == 0)
                {
                    this.tabTooBox.Items.Remove(select_tab_item);
                    nIndex = nIndex + 1;
                    if (nIndex > tabTooBox.Items.Count - 1)
                    {
                        nIndex = tabTooBox.Items.Count - 1;
                    }
                    select_tab_item = tabTooBox.Items[nIndex] as TabItem;
                    tmp_menu_vo = select_tab_item.Header as FuncMeunVO;
                    this.setTabItems(tmp_menu_vo);
                }
                else
                {
                    if (selectItem.Tag.ToString() != select_tab_item.Tag.ToString())//没选中关闭那个
                    {
                        this.tabTooBox.Items.Remove(select_tab_item);
                        // The previously selected tab stays selected. After clearing,
                        // resetTabItems finds it only in LstTabItemMenus, so it rebuilds the run
                        // starting at that tab.
                        tmp_menu_vo = selectItem.Header as FuncMeunVO;
                        this.clearTabItems();
                        this.resetTabItems(tmp_menu_vo);
                    }
                    else
                    {
                        // The closed tab was selected. The same nIndex + 1 rule picks the next
                        // tab, and the run is rebuilt from it with it selected.
                        this.tabTooBox.Items.Remove(select_tab_item);
                        nIndex = nIndex + 1;
                        if (nIndex > tabTooBox.Items.Count - 1)
                        {
                            nIndex = tabTooBox.Items.Count - 1;
                        }
                        select_tab_item = tabTooBox.Items[nIndex] as TabItem;
                        tmp_menu_vo = select_tab_item.Header as FuncMeunVO;
                        this.clearTabItems();
                        this.resetTabItems(tmp_menu_vo);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the tab for a menu key, rebuilding the visible run only when that tab is not
        /// shown. A key not found among the open tabs does nothing.
        /// </summary>
        private void resetTabItems(FuncMeunVO select_menu_vo)
        {
            if (select_menu_vo == null)
            {
                return;
            }
            //查找
            foreach (var item in tabTooBox.Items)
            {
                if (item is TabItem && (item as TabItem).Tag != null &&
                    ((item as TabItem).Tag.ToString() == select_menu_vo.Key))
                {
                    this.tabTooBox.SelectedItem = item as TabItem;
                    return;
                }
            }

            // If the tab is not visible, it is found among all open tabs, the run is rebuilt
            // starting at it, and then it is selected.
            TabItem tmp_item = this.LstTabItemMenus.FirstOrDefault(A =>
                A.Tag.ToString() == select_menu_vo.Key);
            if (tmp_item == null)
            {
                return;
            }
            this.setTabItems(select_menu_vo);
            this.tabTooBox.SelectedItem = tmp_item;
        }

        /// <summary>
        /// 刷新TabItem
        /// </summary>
        private void setTabItems(FuncMeunVO select_menu_vo)
        {
            if (select_menu_vo == null)
            {
                return;
            }
            TabItem select_tab_item =
                this.LstTabItemMenus.FirstOrDefault(A => A.Tag.ToString() == select_menu_vo.Key);

            if (select_tab_item == null)
            {
                return;
            }
            // Refills the items after the toolbox tab from LstTabItemMenus around the chosen tab.
            // It does nothing if the key is not among the open tabs.
            this.clearTabItems();

            // Below Max_TabItem_Count every open tab fits, so the More button is hidden and all
            // tabs are added in list order.
            if (this.LstTabItemMenus.Count < Max_TabItem_Count)
            {
                TabItem_BtnMore.Visibility = System.Windows.Visibility.Collapsed;

                int end_item_count = this.LstTabItemMenus.Count;
                for (int i = 0; i < end_item_count; i++)
                {
                    this.tabTooBox.Items.Add(this.LstTabItemMenus[i]); 
                }
            }
            else
            {
                // Otherwise a run of Max_TabItem_Count - 1 (five) tabs is shown, starting at the
                // chosen tab and shifted left when it would pass the end. Example: with 8 tabs and
                // chosen index 5, end 10 > 8, so start 3 and end 8 show indices 3 to 7; chosen
                // index 2 shows 2 to 6.
                int select_index = LstTabItemMenus.IndexOf(select_tab_item);

                int starIndex = select_index;
                int endIndex = select_index + Max_TabItem_Count - 1;


                if (endIndex > LstTabItemMenus.Count)
                {
                    starIndex = LstTabItemMenus.Count - Max_TabItem_Count + 1;
                    // The start is held at zero if the shift would make it negative.
                    starIndex = starIndex < 0 ? 0 : starIndex;
                    endIndex = LstTabItemMenus.Count;
                }

                for (int i = starIndex; i < endIndex; i++)
                {
                    this.tabTooBox.Items.Add(this.LstTabItemMenus[i]);
                }
            }
        }

        /// <summary>
        /// 清空 标签页
        /// </summary>
        private void clearTabItems()
        {
            // Removes the list's tabs, then anything else after index 0, so only the toolbox tab
            // remains.
            for (int i = 0; i < LstTabItemMenus.Count; i++)
            {
                this.tabTooBox.Items.Remove(this.LstTabItemMenus[i]);
            }

            // Removing from the end keeps the lower indices valid while items are deleted.
            for (int i = this.tabTooBox.Items.Count - 1; i > 0; i--)
            {
                this.tabTooBox.Items.RemoveAt(i);
            }
        }

        /// <summary>
        /// Maps a feature type to its toolbox icon as a WPF pack URI into the application's
        /// resources. Only the listed types get an icon path.
        /// </summary>
        private string ConvertEx(eFuncType eFuncType)
        {
            switch (eFuncType)
            {
                case eFuncType.Web_Security:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_security.png";
                        return ui;
                    }
                case eFuncType.Web_Redirect:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_rediret.png";
                        return ui;
                    }
                case eFuncType.Web_Flow_CC:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_cc.png";
                        return ui;
                    }
                case eFuncType.Web_High:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_high.png";
                        return ui;
                    }
                case eFuncType.Web_WordFilter:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_wordfilter.png";
                        return ui;
                    }
                case eFuncType.Web_Flow_Leech:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_leech.png";
                        return ui;
                    }
                case eFuncType.Web_Flow_MultiDown:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_multidown.png";
                        return ui;
                    }
                case eFuncType.ToolBox_response_protect_on:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_httpcontent.png";
                        return ui;
                    }
                case eFuncType.ToolBox_rule_http_key_check:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_httpheader.png";
                        return ui;
                    }

                case eFuncType.ToolBox_User_CDN:
                    {
                        var ui = "pack://application:,,,/Images/toolbox/toolbox_user_cdn.png";
                        return ui;
                    }
            }
            return "";
        }
    }
}
