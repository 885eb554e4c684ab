/*
 * Hosts one of four monitoring views for a single machine inside a tab control. Each view is built
 * the first time its tab is chosen and is then cached, so switching back reuses the same element.
 * The current choice is kept in cur_select_type. Both tab changes and ShowContentUI update that
 * choice and then call SetContent, which makes the chosen view the only child of panelContent. Tab
 * indices 0 to 3 map to the enum values in declaration order, in both directions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PC.Common;
using PC.Controls;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// 内容区使用枚举
    /// </summary>
    public enum eMonitorSysType
    {
        CPU,
        Memory,
        Disk,
        Network,
    }

    public partial class MainUI : UserControl
    {
        /// <summary>
        /// Loaded can fire more than once, for example when the control is re-added to a visual
        /// tree. This flag makes the tab handler attach only once.
        /// </summary>
        bool isInit = false;
        string machineId;
        Dictionary<eMonitorSysType, UIElement> tmp_dic;     //用于切换缓存加载过的UI
        /// <summary>
        /// Starts as CPU, the enum's zero value, so the first tab is shown unless ShowContentUI
        /// runs earlier.
        /// </summary>
        eMonitorSysType cur_select_type;

        public MainUI(string machineId)
        {
            // Required to initialize variables
            InitializeComponent();

            this.machineId = machineId;
            this.tmp_dic = new Dictionary<eMonitorSysType, UIElement>();
            // The cast uses as, so the DataContext is null if the factory returns some other type.
            MainViewModel vm = DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel)) as MainViewModel;
            this.DataContext = vm;
            this.Loaded += MainUI_Loaded;
        }

        void MainUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            this.isInit = true;

            // Setting SelectedIndex below raises SelectionChanged. The handler sees that the index
            // already matches cur_select_type and returns, so the content is built once by the
            // explicit SetContent call.
            tabControl.SelectionChanged += new SelectionChangedEventHandler(tabControl_SelectionChanged);
            tabControl.SelectedIndex = ConvertEx(cur_select_type);
            SetContent();
        }

        void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            #region 增加判断，增加处理效率

            // Returns when the tab already matches the stored type. This absorbs events from
            // programmatic index changes. It also ignores SelectionChanged bubbling up from
            // selectors inside the tab content, since SelectedIndex is then unchanged.
            int index = tabControl.SelectedIndex;
            if (index == 0 && cur_select_type == eMonitorSysType.CPU)
            {
                return;
            }
            if (index == 1 && cur_select_type == eMonitorSysType.Memory)
            {
                return;
            }
            if (index == 2 && cur_select_type == eMonitorSysType.Disk)
            {
                return;
            }
            if (index == 3 && cur_select_type == eMonitorSysType.Network)
            {
                return;
            }

            #endregion

            switch (tabControl.SelectedIndex)
            {
                case 0:
                    cur_select_type = eMonitorSysType.CPU;
                    break;
                case 1:
                    cur_select_type = eMonitorSysType.Memory;
                    break;
                case 2:
                    cur_select_type = eMonitorSysType.Disk;
                    break;
                case 3:
                    cur_select_type = eMonitorSysType.Network;
                    break;
                // An index of -1 (no selection) or above 3 falls back to CPU.
                default:
                    cur_select_type = eMonitorSysType.CPU;
                    break;
            }

            SetContent();
        }

        private void SetContent()
        {
            if (tmp_dic == null)
            {
                tmp_dic = new Dictionary<eMonitorSysType, UIElement>();
            }

            UIElement cur = null;
            // A cached view is reattached instead of rebuilt, so it keeps its state between
            // switches.
            if (tmp_dic.ContainsKey(cur_select_type))
            {
                cur = tmp_dic[cur_select_type];
                panelContent.Children.Clear();
                panelContent.Children.Add(cur);

                return;
            }

            switch (cur_select_type)
            {
                case eMonitorSysType.CPU:
                    cur = new MonitorCPUUI(machineId);
                    break;
                case eMonitorSysType.Memory:
                    cur = new MonitorMemoryUI(machineId);
                    break;
                case eMonitorSysType.Disk:
                    cur = new MonitorDiskUI(machineId);
                    break;
                case eMonitorSysType.Network:
                    cur = new MonitorNetworkUI(machineId);
                    break;
                // Only reached by an integer cast to an undefined enum value. The gray message is
                // cached under that value like any other view.
                default:
                    cur = new TextBlock() { Text = "参数错误", HorizontalAlignment = System.Windows.HorizontalAlignment.Center
                        , VerticalAlignment = System.Windows.VerticalAlignment.Center, FontSize = 16, Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray) };
                    break;
            }

            if (cur == null) return;

            // Reached only when the key was absent, so Add cannot hit a duplicate.
            tmp_dic.Add(cur_select_type, cur);
            panelContent.Children.Clear();
            panelContent.Children.Add(cur);
        }

        /// <summary>
        /// 以代码方式切换
        /// </summary>
        /// <param name="type"></param>
        public void ShowContentUI(eMonitorSysType type)
        {
            if (cur_select_type == type) return;

            cur_select_type = type;
            // Before Loaded, the handler is not yet attached, so only the stored type changes and
            // Loaded applies it later. After Loaded, the handler returns early and SetContent
            // swaps the view.
            tabControl.SelectedIndex = ConvertEx(cur_select_type);
            if (isInit) SetContent();
        }

        /// <summary>
        /// Mirrors the switch in tabControl_SelectionChanged. Unknown values map to tab 0.
        /// </summary>
        private int ConvertEx(eMonitorSysType type)
        {
            switch (type)
            {
                case eMonitorSysType.CPU:
                    return 0;
                case eMonitorSysType.Memory:
                    return 1;
                case eMonitorSysType.Disk:
                    return 2;
                case eMonitorSysType.Network:
                    return 3;
                default:
                    return 0;
            }
        }

    }

}
