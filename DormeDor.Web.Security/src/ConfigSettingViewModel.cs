/*
 * Keeps an editable grid of list cells for one security rule's string list: data cells, one add
 * cell and blank filler cells. setItems builds the grid from item and has to run before the add or
 * delete commands, because both look up cells in items. Adding and deleting send the change to the
 * remote XML config through tmp_xml_vm and show the mask while waiting. The callbacks change
 * item.item and items only when the request succeeds, and they do it on the dispatcher. Filler
 * cells keep the grid at no fewer than DefaultCount cells, and beyond that usually pad it to a
 * multiple of five.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using PC.Common;
using System.Collections.ObjectModel;

namespace DormeDor.Web.Security
{
    public class ConfigSettingViewModel : DialogViewModel
    {
        private const int UnitCount = 5;
        /// <summary>
        /// Fewest cells the grid is padded to when it has fewer cells than this.
        /// </summary>
        private const int DefaultCount = 40;

        private SecurityConfigVO _item;
        /// <summary>
        /// The rule being edited; its id picks the XML node to change, and its item list holds the
        /// rule's strings.
        /// </summary>
        internal SecurityConfigVO item
        {
            get { return _item; }
            set
            {
                if (_item != value)
                {
                    _item = value;
                    this.RaisePropertyChanged("item");
                }
            }
        }

        private ObservableCollection<ListBoxItemExVO> _items;
        /// <summary>
        /// Cells bound to the view, in order: data cells, then the add cell, then filler cells.
        /// </summary>
        public ObservableCollection<ListBoxItemExVO> items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    this.RaisePropertyChanged("items");
                }
            }
        }

        /// <summary>
        /// Created per machine in the constructor; it carries the asynchronous config requests for
        /// the add and delete commands.
        /// </summary>
        private XmlDocumentViewModel tmp_xml_vm;

        public ConfigSettingViewModel(string machieId)
            : base(machieId)
        {
            tmp_xml_vm = XmlDocumentViewModel.CreateInstance(machieId);
        }
        /// <summary>
        /// 重写添加到缓存中
        /// </summary>
        protected override void AddToCacheList()
        {

        }

        protected override void execute_AddExec(object param)
        {
            // The add cell holds the text the user typed; setItems always appends one, so it is
            // found once setItems has run.
            ListBoxItemExVO tmp_item = items.FirstOrDefault(A => A.type == eColumnType.Add);
            // Blank or whitespace-only input returns at once and leaves the typed text untouched.
            if (tmp_item.item == null || string.IsNullOrEmpty(tmp_item.item.Trim()))
            {
                return;
            }
            tmp_item.item = tmp_item.item.Trim();


            if (item == null)
            {
                tmp_item.item = string.Empty;
                return;
            }

            string pattern = string.Empty;
            // Only these two rules pass "." as the extra pattern to the XML character check; every
            // other rule passes an empty string.
            if (item.id == SecurityRuleType.anti_download_filter_on
                || item.id == SecurityRuleType.active_defense_on)
            {
                pattern = ".";
            }

            //检测XML字符
            if (XmlDocumentHelper.ExistXmlResChar(tmp_item.item, pattern))
            {
                string tmp_str = XmlDocumentHelper.getXmlResDesc();
                MessageBox.Show(this.ViewBaseWin, tmp_str);
                tmp_item.item = string.Empty;
                return;
            }

            //过滤重复值
            if (items.FirstOrDefault(A => A.type == eColumnType.Data && A.item.ToLower().Trim() == tmp_item.item.ToLower()) != null)
            {
                tmp_item.item = string.Empty;
                return;
            }

            // The new data cell is built before the request, so it still holds the text after the
            // add cell is cleared in the callback.
            ListBoxItemExVO tmp_item_copy = new ListBoxItemExVO()
            {
                item = tmp_item.item,
                type = eColumnType.Data
            };

            ShowMask = true;

            // The node path is "//" followed by the converted rule id; the value is the entry
            // wrapped as JSON.
            string path = "//" + Helper.ConvertEx(item.id);
            string value = JsonHelper.ToJsonString(new XmlJsonItemVO()
            {
                item = tmp_item.item
            });
            tmp_xml_vm.add_webfilter_config_async(
                eFuncType.Web_Security,
                path,
                value,
                delegate(JResult tmp_result)
                {
                    // The result may arrive on another thread, so every change to the bound
                    // collection is sent through the dispatcher.
                    Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                ShowMask = false;
                                if (!tmp_result.Result)
                                {
                                    tmp_item.item = string.Empty; //恢复最初值
                                    return;
                                }
                                item.item.Add(tmp_item.item);

                                //先插入值到指定的位置，再设置tmp_item.item为空
                                int tmp_index = items.IndexOf(tmp_item);
                                // Inserting at the add cell's index keeps the add cell directly
                                // after the data cells.
                                items.Insert(tmp_index, tmp_item_copy);

                                tmp_item.item = string.Empty;
                                // If a filler cell remains, the last cell is removed so the total
                                // stays the same: 40 cells become 41 after the insert, then 40
                                // again. With no filler left, the grid is padded up to a multiple
                                // of five: 43 cells gain 2 and become 45.
                                tmp_item_copy = items.FirstOrDefault(A => A.type == eColumnType.Nomal);
                                if (tmp_item_copy != null)
                                {
                                    items.RemoveAt(items.Count - 1);
                                }
                                else
                                {
                                    int tmp_count = items.Count % 5;
                                    if (tmp_count != 0)
                                    {
                                        AddNomalItem(5 - tmp_count);
                                    }
                                }
                            }
                        )
                    );
                }
            );
        }

        protected override void execute_DeleteExec(object param)
        {
            // Anything other than a list cell is ignored.
            if (param == null || !(param is ListBoxItemExVO))
                return;
            ListBoxItemExVO tmp_item_vo = (param as ListBoxItemExVO);

            //当是访问控制规则时，get和post操作不能删除
            if (item.id == SecurityRuleType.anti_method_filter_on)
            {
                // The match ignores case, so "get" and "Post" are also kept.
                if (tmp_item_vo.item.ToUpper() == "GET" || tmp_item_vo.item.ToUpper() == "POST")
                {
                    MessageBox.Show(this.ViewBaseWin, "GET和POST为默认规则，无法删除。");
                    return;
                }
            }

            ShowMask = true;
            // XPath that selects the item element whose text equals the cell's text after XML
            // characters are replaced.
            string path = string.Format("//{0}/item[text()={1}]", Helper.ConvertEx(item.id), XmlDocumentHelper.ReplaceXmlResChar(tmp_item_vo.item));

            tmp_xml_vm.del_webfilter_config_by_xpath_async(
                eFuncType.Web_Security,
                path,
                delegate(bool tmp_result)
                {
                    Dispatcher.BeginInvoke(
                        new Action(
                            () =>
                            {
                                ShowMask = false;
                                if (!tmp_result)
                                {
                                    return;
                                }
                                // The model list and the grid change only after the server
                                // confirms the delete.
                                item.item.Remove(tmp_item_vo.item);
                                items.Remove(tmp_item_vo);
                                //填充到最少列数
                                if (items.Count < DefaultCount)
                                {
                                    // Below the minimum, the grid is refilled: 39 cells gain one
                                    // filler and become 40.
                                    AddNomalItem(DefaultCount - items.Count);
                                }
                                else
                                {

                                    // Counts data cells plus the add cell, leaving out the
                                    // fillers.
                                    int tmp_count = items.Where(A => A.type != eColumnType.Nomal).Count();
                                    if (tmp_count % 5 == 0)
                                    {
                                        int tmp_remove_count = items.Count - 5;
                                        // Removes the cells whose index is above Count - 5, so
                                        // four cells from the end: 45 cells leave 41.
                                        for (int i = items.Count - 1; i > tmp_remove_count; i--)
                                        {
                                            items.RemoveAt(i);
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise one filler replaces the removed data cell, so
                                        // the cell count does not change.
                                        AddNomalItem(1);
                                    }
                                }
                            }
                        )
                    );
                }
            );
        }

        /// <summary>
        /// Rebuilds the grid from scratch, so it is called again whenever item changes.
        /// </summary>
        internal void setItems()
        {
            if (items == null)
                items = new ObservableCollection<ListBoxItemExVO>();
            items.Clear();

            // With no rule or no strings, the grid holds only the add cell and gets no filler.
            if (item == null || item.item == null || item.item.Count == 0)
            {
                items.Add(new ListBoxItemExVO()
                {
                    type = eColumnType.Add
                });
                return;
            }
            else
            {
                item.item.ToList().ForEach(A => items.Add(
                            new ListBoxItemExVO()
                            {
                                item = A,
                                type = eColumnType.Data
                            }
                        )
                    );
                items.Add(new ListBoxItemExVO()
                {
                    type = eColumnType.Add
                });
            }
            if (items.Count == DefaultCount)
                return;
            // For example, 12 data cells plus the add cell make 13, so 27 fillers are added to
            // reach 40.
            if (items.Count < DefaultCount)
            {
                AddNomalItem(DefaultCount - items.Count);
            }
            else
            {
                // Above the minimum, the grid is padded to the next multiple of five: 42 cells
                // gain 3 and become 45.
                int tmp_count = items.Count % 5;
                if (tmp_count == 0)
                    return;
                AddNomalItem(5 - tmp_count);
            }
        }

        /// <summary>
        /// 添加指定的方块
        /// </summary>
        /// <param name="count"></param>
        private void AddNomalItem(int count)
        {
            // A count of zero or less adds nothing.
            for (int i = 0; i < count; i++)
            {
                items.Add(new ListBoxItemExVO()
                {
                    item = string.Empty,
                    type = eColumnType.Nomal
                });
            }
        }
    }
}
