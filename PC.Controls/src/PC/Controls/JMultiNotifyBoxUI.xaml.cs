/*
 * Shows aggregated warnings grouped by machine, with a list of machines beside a content panel. On
 * first load, entries whose machine cannot be found are removed, and the rest get their machine
 * info attached as tag. Selecting an entry records its sub-item ids in ReadNotifys on first view.
 * It then shows a per-machine view that is built once and cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 聚合警告窗口显示页
    /// </summary>
    public partial class JMultiNotifyBoxUI : UserControl
    {
        private bool isInit;
        private List<WarningWindowEx2> post_param { get; set; }
        /// <summary>
        /// Cache of built views keyed by machineId, so switching back keeps a view's state.
        /// </summary>
        private Dictionary<string, UIElement> dic_element;

        /// <summary>
        /// 返回读取过的消息集合
        /// </summary>
        public Dictionary<string,List<string>> ReadNotifys { get; private set; }

        public JMultiNotifyBoxUI(List<WarningWindowEx2> param)
        {
            InitializeComponent();
            post_param = param;
            dic_element = new Dictionary<string, UIElement>();
            ReadNotifys = new Dictionary<string, List<string>>();
            Loaded += new RoutedEventHandler(JMultiNotifyBoxUI_Loaded);
        }

        void JMultiNotifyBoxUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            lstMeun.SelectionChanged += new SelectionChangedEventHandler(lstMeun_SelectionChanged);

            // Walks backwards so RemoveAt never shifts an entry that has not been checked yet;
            // this edits the caller's list in place.
            for (int i = post_param.Count - 1; i >= 0; i--)
            {
                MachineInfo item = Resource.GetMachineInfo(post_param[i].machineId);
                if (item == null)
                {
                    post_param.RemoveAt(i);
                    continue;
                }
                post_param[i].tag = item;
            }

            lstMeun.ItemsSource = post_param;
            // Selecting index 0 raises SelectionChanged and shows the first machine; an empty list
            // leaves nothing selected.
            lstMeun.SelectedIndex = 0;
        }

        void lstMeun_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WarningWindowEx2 item = lstMeun.SelectedItem as WarningWindowEx2;
            if (item == null)
            {
                panelContent.Children.Clear();
                return;
            }


            // Recorded only on the first view of a machine, as distinct ids; later visits do not
            // update the list. Entries sharing a machineId share one record.
            if (!ReadNotifys.ContainsKey(item.machineId))
            {
                List<string> tmp = item.subItems.Select(A => A.id).Distinct().ToList();
                ReadNotifys.Add(item.machineId, tmp);
            }

            

            UIElement content = null;
            // Built only on the first selection of each machine, and reused afterwards from
            // dic_element.
            if (!dic_element.ContainsKey(item.machineId))
            {
                JNotifyMessageParentUI element = new JNotifyMessageParentUI(item);
                element.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                element.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                dic_element.Add(item.machineId, element);
            }

            content = dic_element[item.machineId];
            panelContent.Children.Clear();
            panelContent.Children.Add(content);
        }
    }
}
