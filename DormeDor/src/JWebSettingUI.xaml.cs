/*
 * Hosts a settings panel for one of several web functions, chosen by WebFuncType, and a whitelist
 * editor bound to lstWhiteList's ObservableCollection of CheckKeyValue. On the first Loaded event
 * it wires the buttons, rejects unsupported function types with a gray message, builds a matching
 * view model through setViewModel, binds it as DataContext and runs its LoadCommand. Later Loaded
 * events rerun LoadCommand, and Unloaded runs UnLoadCommand. The Save, Close and ResetFile buttons
 * branch on WebFuncType into typed helpers that cast tmp_content_vm and call SaveConfigEx,
 * ResetConfigEx or ResetDefaultCommand. Whitelist entries come from a file-select dialog and can
 * be removed in an edit mode with per-item checkboxes, a tri-state select-all and bulk delete.
 */
#pragma warning disable 1591

namespace DormeDor {
    using PC.Common;
    using PC.Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    
    
    /// <summary>
    /// JWebSettingUI
    /// </summary>
    public partial class JWebSettingUI : UserControl {
        /// <summary>
        /// Defaults to Web_Security. The setter only stores the value. The view model and the
        /// layout are chosen once, on the first Loaded, so a caller must set this before the
        /// control loads; a later change does not rebuild the view model, although the save, close
        /// and reset dispatch will then look for a different view model type.
        /// </summary>
        private eFuncType webFuncType = eFuncType.Web_Security;
        public eFuncType WebFuncType {
            get { return this.webFuncType; }
            set {
                if (this.webFuncType != value) {
                    this.webFuncType = value;
                
                }
            }
        }

        /// <summary>
        /// Set on the first Loaded so that button handlers are attached once; without it a reloaded
        /// control would add duplicate Click handlers and create a second view model.
        /// </summary>
        private bool isInit = false;
        private BaseWindow baseWin;
        /// <summary>
        /// The single view model created by setViewModel and used as DataContext. It stays null
        /// when WebFuncType is rejected, and every save and reset helper casts it to its own
        /// concrete type and does nothing when the cast fails.
        /// </summary>
        private DialogViewModel tmp_content_vm;
        public JWebSettingUI() {
            InitializeComponent();

            this.Loaded += JWebSettingUI_Loaded;
            // Lets the view model release whatever it set up in LoadCommand whenever the control
            // leaves the visual tree. This does nothing if no view model was ever created.
            this.Unloaded += (sender, e) => {
                if (this.tmp_content_vm == null) {
                    return;
                }
                this.tmp_content_vm.UnLoadCommand.Execute(e);
            };
        }

        private void JWebSettingUI_Loaded(object sender, RoutedEventArgs e) {
            // Re-entry after an unload: setup is skipped, but LoadCommand runs again so the view
            // model restores the state it lost on UnLoadCommand.
            if (isInit) {
                if (tmp_content_vm != null) {
                    //重置后，会丢失状态，所以重新加载下即可
                    tmp_content_vm.LoadCommand.Execute(e);
                }
                return;
            }
            isInit = true;
            // baseWin supplies the machineId passed to every view model and dialog, and it owns
            // the sub-dialogs and message boxes.
            baseWin = Resource.GetBaseWindow(this);

            btnAdd.Click += btnAdd_Click;
            btnEdit.Click += btnEdit_Click;

            btnCancel.Click += btnCancel_Click;

            btnClose.Click += btnClose_Click;
            btnSave.Click += btnSave_Click;
            btnResetFile.Click += btnResetFile_Click;

            // Only these five function types get a working panel. Any other type clears
            // LayoutRoot, shows a centered gray error text and returns before a view model or
            // DataContext is set.
            if (WebFuncType != eFuncType.Web_Security
                && WebFuncType != eFuncType.Web_WordFilter
                && WebFuncType != eFuncType.Web_Flow_CC
                && WebFuncType != eFuncType.Web_Flow_MultiDown
                && WebFuncType != eFuncType.Web_Flow_Leech
                ) {
                this.LayoutRoot.Children.Clear();
                this.LayoutRoot.Children.Add(new TextBlock {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Text = "参数错误",
                    Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray)
                });
                return;
            }

            // For these three types gridHoldMsg is collapsed, so only Web_Security and
            // Web_Flow_Leech keep it visible.
            if (WebFuncType == eFuncType.Web_WordFilter
                || WebFuncType == eFuncType.Web_Flow_MultiDown
                || WebFuncType == eFuncType.Web_Flow_CC
                ) {
                this.gridHoldMsg.Visibility = Visibility.Collapsed;
            }

            // DataContext is assigned before LoadCommand runs, so bindings are attached to the
            // view model when it fills its properties.
            tmp_content_vm = setViewModel();
            this.DataContext = tmp_content_vm;

            if (tmp_content_vm != null) {
                tmp_content_vm.LoadCommand.Execute(e);
            }
        }

        /// <summary>
        /// Maps WebFuncType to a concrete view model created with DialogViewModel.CreateViewModel
        /// for baseWin.machineId, and returns null for any unmatched type. The Web_Flow_CC branch
        /// also makes gridJumpType visible as a side effect, so this must run after
        /// InitializeComponent.
        /// </summary>
        private DialogViewModel setViewModel() {
            if (WebFuncType == eFuncType.Web_Security) {
                return DialogViewModel.CreateViewModel(baseWin.machineId, typeof(Web.Security.MainViewModel)) as Web.Security.MainViewModel;
            }
            if (WebFuncType == eFuncType.Web_Redirect) {
                return DialogViewModel.CreateViewModel(baseWin.machineId, typeof(Web.Redirect.MainViewModel)) as Web.Redirect.MainViewModel;
            }            
            if (WebFuncType == eFuncType.Web_WordFilter) {
                return DialogViewModel.CreateViewModel(baseWin.machineId, typeof(ToolBox.WordFilter.MainViewModel)) as ToolBox.WordFilter.MainViewModel;
            }
            if (WebFuncType == eFuncType.Web_Flow_CC) {
                this.gridJumpType.Visibility = Visibility.Visible;
                return DialogViewModel.CreateViewModel(baseWin.machineId, typeof(Flow.Collapsar.MainViewModel)) as Flow.Collapsar.MainViewModel;
            }
            if (WebFuncType == eFuncType.Web_Flow_Leech) {
                return DialogViewModel.CreateViewModel(baseWin.machineId, typeof(ToolBox.Leech.MainViewModel)) as ToolBox.Leech.MainViewModel;
            }
            if (WebFuncType == eFuncType.Web_Flow_MultiDown) {
                return DialogViewModel.CreateViewModel(baseWin.machineId, typeof(ToolBox.MultiDown.MainViewModel)) as ToolBox.MultiDown.MainViewModel;
            }
            return null;
        }

        /// <summary>
        /// Opens JWebSiteFileSelect as a modal sub-dialog for the current machine and acts only
        /// when it returns true. Advanced-mode selections are merged as they are; common-mode
        /// selections have their port-80 wildcard normalized first.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e) {
            JWebSiteFileSelect tmp_view = new JWebSiteFileSelect { machineId = baseWin.machineId };
            if (DialogHelper.ShowSubDialog(tmp_view, "选择目录(或文件)", baseWin, false) == true) {
                if (!tmp_view.IsCommonMode) {
                    setAdvancedItem(tmp_view.AdvancedItemSource.ToList());
                    return;
                }
                var tmp_list = tmp_view.CommonItemSource.ToList();
                tmp_list.ForEach(kv => {
                    if (kv.Value.StartsWith("*:80") && (kv.Value.Length == 4 || !char.IsDigit(kv.Value[4]))) {
                        kv.Key = kv.Key.Replace("*:80", "*");
                        kv.Value = kv.Value.Replace("*:80", "*");
                    }
                });
                setCommonItem(tmp_list);
            }
        }

        /// <summary>
        /// Merges dialog entries into the whitelist one distinct Value at a time. A Value already
        /// present with an empty Tag (compared ignoring case) is skipped. If the incoming set has
        /// that Value with an empty Tag, every existing entry with that Value is removed and
        /// replaced by one entry with Key = Value = item and an empty Tag. Otherwise each incoming
        /// entry is added unless its Key is already listed. Tag must be non-null on both sides
        /// because ToString is called on it.
        /// </summary>
        private void setAdvancedItem(List<CheckKeyValue> tmp_AdvancedItemSource) {
            var white_list = this.lstWhiteList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>;

            var tmp_valueList = tmp_AdvancedItemSource.Select(A => A.Value).Distinct().ToList();
            foreach (var item in tmp_valueList) {
                List<CheckKeyValue> find_item = null;
                // An existing entry with an empty Tag already covers the whole Value, so nothing
                // narrower needs adding. Example: whitelist {Key "a", Value "a", Tag ""} and
                // incoming Value "A" leads to a skip.
                var tmp_item = white_list.FirstOrDefault(A => A.Value.ToLower() == item.ToLower() && string.IsNullOrEmpty(A.Tag.ToString()));
                if (tmp_item == null) {
                    // The incoming check compares Value exactly, while the whitelist lookups
                    // ignore case. find_item stays null when no incoming entry for this Value has
                    // an empty Tag.
                    find_item = tmp_AdvancedItemSource.FirstOrDefault(A => A.Value == item && string.IsNullOrEmpty(A.Tag.ToString()))/*匹配项有值了*/ != null ?
                        white_list.Where(A => A.Value.ToLower() == item.ToLower()).ToList() :
                        null;

                    // Example: the whitelist holds {Key "a/x", Value "a", Tag "x"} and the
                    // incoming set has {Value "a", Tag ""}. The "a/x" entry is removed and {a, a,
                    // ""} is added in its place.
                    if (find_item != null) {
                        find_item.ForEach(A => white_list.Remove(A));
                        white_list.Add(new CheckKeyValue { Key = item, Value = item, Tag = string.Empty });
                        continue;
                    }

                    var tmp_list = tmp_AdvancedItemSource.Where(A => A.Value.ToLower() == item.ToLower()).ToList();
                    foreach (var tmp_item2 in tmp_list) {
                        // Key is the uniqueness test here, ignoring case, so two incoming entries
                        // with the same Value but different Keys are both added.
                        if (white_list.FirstOrDefault(A => A.Key.ToLower() == tmp_item2.Key.ToLower()) == null) {
                            white_list.Add(new CheckKeyValue { Key = tmp_item2.Key, Value = tmp_item2.Value, Tag = tmp_item2.Tag });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same merge rules as setAdvancedItem, applied to the common-mode list after its "*:80"
        /// normalization.
        /// </summary>
        private void setCommonItem(List<CheckKeyValue> tmp_CommonItemSource) {
            var white_list = this.lstWhiteList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>;

            var tmp_valueList = tmp_CommonItemSource.Select(A => A.Value).Distinct().ToList();
            foreach (var item in tmp_valueList) {
                List<CheckKeyValue> find_item = null;
                var tmp_item = white_list.FirstOrDefault(A => A.Value.ToLower() == item.ToLower() && string.IsNullOrEmpty(A.Tag.ToString()));
                if (tmp_item == null) {
                    find_item = tmp_CommonItemSource.FirstOrDefault(A => A.Value == item && string.IsNullOrEmpty(A.Tag.ToString()))/*匹配项有值了*/ != null ?
                        white_list.Where(A => A.Value.ToLower() == item.ToLower()).ToList() :
                        null;

                    if (find_item != null) {//普通模式中删除之前的添加
                        find_item.ForEach(A => white_list.Remove(A));
                        white_list.Add(new CheckKeyValue { Key = item, Value = item, Tag = string.Empty });
                        continue;
                    }

                    var tmp_list = tmp_CommonItemSource.Where(A => A.Value.ToLower() == item.ToLower()).ToList();

                    foreach (var tmp_item2 in tmp_list) {
                        if (white_list.FirstOrDefault(A => A.Key.ToLower() == tmp_item2.Key.ToLower()) == null) {
                            white_list.Add(new CheckKeyValue { Key = tmp_item2.Key, Value = tmp_item2.Value, Tag = tmp_item2.Tag });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches to edit mode: it hides add and edit, shows the select-all controls, bulk delete
        /// and cancel, and swaps in the list template from resource WhiteListListTemplate2.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e) {
            this.btnAdd.Visibility = Visibility.Collapsed;
            this.btnEdit.Visibility = Visibility.Collapsed;

            this.chkAll.Visibility = Visibility.Visible;
            this.txtChkMsg.Visibility = Visibility.Visible;
            this.btnDelAll.Visibility = Visibility.Visible;
            this.btnCancel.Visibility = Visibility.Visible;

            this.lstWhiteList.ItemTemplate = this.Resources["WhiteListListTemplate2"] as DataTemplate;
        }
        /// <summary>
        /// Leaves edit mode by reversing btnEdit_Click and restoring WhiteListListTemplate1. It
        /// only changes visibility, so item IsChecked flags are kept. btnDelAll_Click also calls it
        /// to close edit mode after a bulk delete.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.chkAll.Visibility = Visibility.Collapsed;
            this.txtChkMsg.Visibility = Visibility.Collapsed;
            this.btnDelAll.Visibility = Visibility.Collapsed;
            this.btnCancel.Visibility = Visibility.Collapsed;

            this.btnAdd.Visibility = Visibility.Visible;
            this.btnEdit.Visibility = Visibility.Visible;
            this.lstWhiteList.ItemTemplate = this.Resources["WhiteListListTemplate1"] as DataTemplate;
        }

        /// <summary>
        /// After one item's checkbox changes, recomputes the tri-state select-all and whether bulk
        /// delete is enabled.
        /// </summary>
        private void chkItem_Click(object sender, RoutedEventArgs e) {
            setCheckAllValue();
            setAllDelButtonState();
        }

        private void chkAll_Click(object sender, RoutedEventArgs e) {
            // An indeterminate select-all (null) is ignored, so only a definite checked or
            // unchecked state is pushed to the items.
            if (!chkAll.IsChecked.HasValue) {
                return;
            }
            var white_list = this.lstWhiteList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>;
            if (white_list == null || white_list.Count == 0) {
                return;
            }
            // ToList takes a snapshot so every item's IsChecked is set from the same chkAll value;
            // the collection itself is not modified.
            white_list.ToList().ForEach(A => A.IsChecked = chkAll.IsChecked.Value);
            setAllDelButtonState();
            if (chkAll.IsChecked.Value) {
                txtChkMsg.Text = string.Format("当前选中{0}项", white_list.Count);
            } else {
                txtChkMsg.Text = string.Empty;
            }
        }

        /// <summary>
        /// Deletes the single entry carried in the sender's Tag. The sender must be a
        /// FrameworkElement; a missing or non-CheckKeyValue Tag is ignored. Afterwards the
        /// select-all state is refreshed, but the bulk-delete button state is not.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e) {
            var white_list = this.lstWhiteList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>;
            if (white_list == null || white_list.Count == 0) {
                return;
            }

            var val = (sender as FrameworkElement).Tag as CheckKeyValue;
            if (val == null) {
                return;
            }
            white_list.Remove(val);
            setCheckAllValue();
        }

        /// <summary>
        /// Removes every checked entry after the user confirms with a message box that shows the
        /// count. It returns early on an empty list, when nothing is checked, or on Cancel.
        /// </summary>
        private void btnDelAll_Click(object sender, RoutedEventArgs e) {
            var white_list = this.lstWhiteList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>;
            if (white_list == null || white_list.Count == 0) {
                return;
            }

            var count = white_list.Where(A => A.IsChecked).Count();
            if (count <= 0) {
                return;
            }
            if (PC.Common.MessageBox.Show(baseWin, string.Format("当前选中{0}项，是否确认删除？", count), MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) {
                return;
            }

            // The loop walks backward so that RemoveAt does not shift the indices still to be
            // visited. A forward loop would skip the entry after each removal.
            for (int i = white_list.Count - 1; i >= 0; i--) {
                if (white_list[i].IsChecked) {
                    white_list.RemoveAt(i);
                }
            }
            setCheckAllValue();
            btnCancel_Click(btnCancel, e);
        }

        /// <summary>
        /// Restores the default configuration through the view model's ResetDefaultCommand, chosen
        /// by WebFuncType. The save and close handlers below dispatch the same way.
        /// </summary>
        private void btnResetFile_Click(object sender, RoutedEventArgs e) {
            if (WebFuncType == eFuncType.Web_Security) {
                resetWebSecurityFile();
            }
            if (WebFuncType == eFuncType.Web_Redirect) {
                resetWebRedirectFile();
            }
            if (WebFuncType == eFuncType.Web_WordFilter) {
                resetToolboxWordFilterFile();
            }
            if (WebFuncType == eFuncType.Web_Flow_CC) {
                resetFlowCCFile();
            }
            if (WebFuncType == eFuncType.Web_Flow_Leech) {
                resetToolboxLeenchFile();
            }
            if (WebFuncType == eFuncType.Web_Flow_MultiDown) {
                resetToolboxMultiDownFile();
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
            if (WebFuncType == eFuncType.Web_Security) {
                saveWebSecurity();
            }
            if (WebFuncType == eFuncType.Web_Redirect) {
                saveWebRedirect();
            }
            if (WebFuncType == eFuncType.Web_WordFilter) {
                saveToolboxWordFilter();
            }
            if (WebFuncType == eFuncType.Web_Flow_CC) {
                saveFlowCC();
            }
            if (WebFuncType == eFuncType.Web_Flow_Leech) {
                saveToolboxLeench();
            }
            if (WebFuncType == eFuncType.Web_Flow_MultiDown) {
                saveToolboxMultiDown();
            }
        }
        /// <summary>
        /// Reverts unsaved edits through ResetConfigEx for the current function type, then closes
        /// the hosting element through JElementHelper.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e) {
            if (WebFuncType == eFuncType.Web_Security) {
                resetWebSecurity();
            }
            if (WebFuncType == eFuncType.Web_Redirect) {
                resetWebRedirect();
            }
            if (WebFuncType == eFuncType.Web_WordFilter) {
                resetToolboxWordFilter();
            }
            if (WebFuncType == eFuncType.Web_Flow_CC) {
                resetFlowCC();
            }
            if (WebFuncType == eFuncType.Web_Flow_Leech) {
                resetToolboxLeench();
            }
            if (WebFuncType == eFuncType.Web_Flow_MultiDown) {
                resetToolboxMultiDown();
            }

            JElementHelper.Close(this, null);
        }

        private void saveWebSecurity() {
            // The limit is in bytes of the system default ANSI encoding, not characters. 76 bytes
            // matches the 38 in the message when each character takes two bytes, as CJK text does
            // in a double-byte code page. With single-byte text, up to 76 characters pass.
            if (Encoding.Default.GetBytes(this.txtMsg.Text).Length > 76) {
                PC.Common.MessageBox.Show(Resource.GetWindow(this), "目前最大支持38个字符！");
                return;
            }

            // This check runs after the length check, so an over-long message is reported even
            // when no Security view model exists.
            var tmp_vm = this.tmp_content_vm as Web.Security.MainViewModel;
            if (tmp_vm == null) {
                return;
            }

            tmp_vm.SaveConfigEx();
        }

        /// <summary>
        /// Discards unsaved edits, used by btnClose_Click before closing. Each of the reset helpers
        /// below follows this cast-then-call pattern for its own view model type.
        /// </summary>
        private void resetWebSecurity() {
            var tmp_vm = this.tmp_content_vm as Web.Security.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetConfigEx();
        }

        /// <summary>
        /// Restores defaults for Web_Security through ResetDefaultCommand with no parameter. The
        /// other ...File helpers do the same for their own types.
        /// </summary>
        private void resetWebSecurityFile() {
            var tmp_vm = this.tmp_content_vm as Web.Security.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetDefaultCommand.Execute(null);
        }

        private void saveWebRedirect() {
            var tmp_vm = this.tmp_content_vm as Web.Redirect.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.SaveConfigEx();
        }

        private void resetWebRedirect() {
            var tmp_vm = this.tmp_content_vm as Web.Redirect.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetConfigEx();
        }

        private void resetWebRedirectFile() {
            var tmp_vm = this.tmp_content_vm as Web.Redirect.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetDefaultCommand.Execute(null);
        }

        private void saveToolboxWordFilter() {
            var tmp_vm = this.tmp_content_vm as ToolBox.WordFilter.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.SaveConfigEx();
        }

        private void resetToolboxWordFilter() {
            var tmp_vm = this.tmp_content_vm as ToolBox.WordFilter.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetConfigEx();
        }

        private void resetToolboxWordFilterFile() {
            var tmp_vm = this.tmp_content_vm as ToolBox.WordFilter.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetDefaultCommand.Execute(null);
        }

        private void saveFlowCC() {
            var tmp_vm = this.tmp_content_vm as Flow.Collapsar.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.SaveConfigEx();
        }

        private void resetFlowCC() {
            var tmp_vm = this.tmp_content_vm as Flow.Collapsar.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetConfigEx();
        }

        private void resetFlowCCFile() {
            var tmp_vm = this.tmp_content_vm as Flow.Collapsar.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetDefaultCommand.Execute(null);
        }

        private void saveToolboxLeench() {
            var tmp_vm = this.tmp_content_vm as ToolBox.Leech.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.SaveConfigEx();
        }

        private void resetToolboxLeench() {
            var tmp_vm = this.tmp_content_vm as ToolBox.Leech.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetConfigEx();
        }

        private void resetToolboxLeenchFile() {
            var tmp_vm = this.tmp_content_vm as ToolBox.Leech.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetDefaultCommand.Execute(null);
        }

        private void saveToolboxMultiDown() {
            var tmp_vm = this.tmp_content_vm as ToolBox.MultiDown.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.SaveConfigEx();
        }

        private void resetToolboxMultiDown() {
            var tmp_vm = this.tmp_content_vm as ToolBox.MultiDown.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetConfigEx();
        }

        private void resetToolboxMultiDownFile() {
            var tmp_vm = this.tmp_content_vm as ToolBox.MultiDown.MainViewModel;
            if (tmp_vm == null) {
                return;
            }
            tmp_vm.ResetDefaultCommand.Execute(null);
        }

        /// <summary>
        /// Derives the tri-state select-all from the item flags. No items or none checked gives
        /// false and an empty counter; all checked gives true; some checked gives null
        /// (indeterminate). Example: 2 of 5 checked sets null and shows a count of 2.
        /// </summary>
        private void setCheckAllValue() {
            var white_list = this.lstWhiteList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>;
            if (white_list == null || white_list.Count == 0) {
                this.chkAll.IsChecked = false;
                this.txtChkMsg.Text = string.Empty;
                return;
            }

            var count = white_list.Where(A => A.IsChecked == true).Count();
            if (count == 0) {
                this.chkAll.IsChecked = false;
                this.txtChkMsg.Text = string.Empty;
                return;
            }
            if (count == white_list.Count) {
                this.chkAll.IsChecked = true;
                this.txtChkMsg.Text = string.Format("当前选中{0}项", count);
                return;
            }

            this.chkAll.IsChecked = null;
            this.txtChkMsg.Text = string.Format("当前选中{0}项", count);
        }

        /// <summary>
        /// Enables bulk delete only while at least one item is checked. An empty or missing list
        /// disables it.
        /// </summary>
        private void setAllDelButtonState() {
            var white_list = this.lstWhiteList.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>;
            if (white_list == null || white_list.Count == 0) {
                this.btnDelAll.IsEnabled = false;
                return;
            }

            this.btnDelAll.IsEnabled = white_list.Where(A => A.IsChecked == true).Count() > 0;
        }
    }
}
