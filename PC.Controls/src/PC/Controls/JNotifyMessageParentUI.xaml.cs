/*
 * Groups one notification's sub-items by their type into WarningWindowEx3 rows and binds them to
 * `lstParent` once, on first load. Items in each group are ordered newest first. When there is
 * only one group, its row gets `status` set to true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PC.Common;
using GalaSoft.MvvmLight.Messaging;

namespace PC.Controls
{
    public partial class JNotifyMessageParentUI : UserControl
    {
        /// <summary>
        /// Notification passed in by the constructor; its machineId and subItems feed the grouping.
        /// </summary>
        WarningWindowEx2 cache_notify_message = null;

        public JNotifyMessageParentUI(WarningWindowEx2 param_notify_message)
        {
            InitializeComponent();
            this.cache_notify_message = param_notify_message;
            this.Loaded += new RoutedEventHandler(JNotifyMessageParentUI_Loaded);
        }

        bool isInit = false;
        /// <summary>
        /// The isInit flag keeps a second Loaded from rebuilding the list.
        /// </summary>
        void JNotifyMessageParentUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isInit)
                return;
            this.isInit = true;

            List<WarningWindowEx3> tmp_item_source = new List<WarningWindowEx3>();
            // Distinct keeps the order in which each type first appears, so for types A, B, A
            // there are two rows, A first with two items.
            var tmp_type_list=this.cache_notify_message.subItems.Select(A => A.type).Distinct().ToList();
            foreach (var item_type in tmp_type_list)
            {
                var tmp_sub_items = this.cache_notify_message.subItems.Where(A => A.type == item_type).OrderByDescending(A=>A.time).ToList();
                var tmp_item = new WarningWindowEx3()
                {
                    machineId = this.cache_notify_message.machineId,
                    type = item_type,
                    subItems = new List<WarningWindowEx>(),
                    noRemind = false,
                    status = false,
                    subCount = 0
                };

                tmp_item.subItems.AddRange(tmp_sub_items);

                tmp_item.subCount = tmp_item.subItems.Count;
                tmp_item_source.Add(tmp_item);
            }

            // Only a single group gets status true; with two or more groups, all stay false.
            if (tmp_item_source.Count == 1)
            {
                tmp_item_source[0].status = true;
            }

            this.lstParent.ItemsSource = tmp_item_source;
        }
    }
}
