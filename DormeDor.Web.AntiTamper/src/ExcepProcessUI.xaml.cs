/*
 * Code-behind for a list editor that adds plain text entries and switches into a checkbox delete
 * mode. On the first Loaded it takes the ExcepProcessViewModel from DataContext, hooks two of its
 * notifications and runs its LoadCommand. Typed text goes to AddCommand after a character check.
 * btnEdit_Click and btnCancel_Click switch between the add and delete layouts by swapping lst1's
 * item template and panel visibility, and the model's exit-edit notice reuses the cancel path. If
 * DataContext is not that view model, the buttons still switch layouts but nothing is loaded or
 * added.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PC.Common;
namespace DormeDor.Web.AntiTamper
{
    public partial class ExcepProcessUI : UserControl
    {
        #region 变量
        /// <summary>
        /// Loaded can fire again when the control is re-added to a visual tree; this flag limits
        /// the hooks and LoadCommand to the first time.
        /// </summary>
        private bool isInit = false;
        private ExcepProcessViewModel tmp_vm = null;
        #endregion 变量

        #region 构造函数
        public ExcepProcessUI()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(ExcepProcessUI_Loaded);
        }
        #endregion 构造函数

        #region 事件
        private void ExcepProcessUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            // Assigned at most once. When DataContext is not an ExcepProcessViewModel, the
            // handlers below stay unhooked and tmp_vm stays null for later clicks.
            tmp_vm = this.DataContext as ExcepProcessViewModel;
            if (tmp_vm == null)
            {
                return;
            }
            tmp_vm.OnAddItemSuccessNotify += (@as) =>
            {
                // Only a success notice clears the box; otherwise the typed text stays.
                this.txt.Text = string.Empty;
            };
            tmp_vm.OnExitEditModeNotify += (by) =>
            {
                // Delete mode is left only when it is showing; calling cancel otherwise would
                // still reset every item's check state.
                if (panelDel.Visibility != Visibility.Visible)
                {
                    return;
                }
                btnCancel_Click(null, new RoutedEventArgs());
            };
            tmp_vm.LoadCommand.Execute(e);
        }

        #endregion 事件

        #region btnEdit_Click

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Delete mode puts the delete template and panelDel in place of the add controls;
            // btnCancel_Click restores them with the mirror values.
            lst1.ItemTemplate = this.Resources["ListTemplate_Delete"] as DataTemplate;
            btnEdit.Visibility = Visibility.Collapsed;
            btnCancel.Visibility = Visibility.Visible;
            panelAdd.Visibility = Visibility.Collapsed;
            panelDel.Visibility = Visibility.Visible;
            panelOpt.BorderThickness = new Thickness(0, 1, 0, 0);
            panelOpt.Padding = new Thickness(0, 0, 0, 0);
        }

        #endregion btnEdit_Click

        #region btnCancel_Click

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            lst1.ItemTemplate = this.Resources["ListTemplate_Add"] as DataTemplate;
            btnEdit.Visibility = Visibility.Visible;
            btnCancel.Visibility = Visibility.Collapsed;
            panelAdd.Visibility = Visibility.Visible;
            panelDel.Visibility = Visibility.Collapsed;
            panelOpt.BorderThickness = new Thickness(0, 0, 0, 0);
            panelOpt.Padding = new Thickness(0, 0, 0, 5);

            // The layout is restored even without a view model; only the check reset needs one.
            if (tmp_vm == null)
            {
                return;
            }
            // A null list is replaced by an empty collection so the loop below has something to
            // walk.
            if (tmp_vm.ItemsSource == null)
            {
                tmp_vm.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<CheckKeyValue>();
            }
            foreach (var cur in tmp_vm.ItemsSource)
            {
                cur.IsChecked = false;
            }
            tmp_vm.IsCheckedAll = false;
        }

        #endregion btnCancel_Click

        #region txt_KeyDown

        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            // Enter submits the same way as the add button.
            btnAdd_Click(null, e);
        }

        #endregion txt_KeyDown

        #region btnAdd_Click

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            //检测是否含有特殊字符
            if (string.IsNullOrEmpty(txt.Text.Trim()))
            {
                return;
            }
            else
            {
                // Every character of the trimmed text is checked against
                // Path.GetInvalidFileNameChars, except backslash, slash, colon and asterisk, which
                // pass. So "C:\site\*" is accepted, while text containing a pipe or a question
                // mark shows the warning and is not added.
                for (int i = 0; i < txt.Text.Trim().Length; i++)
                {
                    char tempChar = txt.Text.Trim()[i];
                    foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                    {
                        if (tempChar == c && tempChar != '\\' && tempChar != '/' && tempChar != ':' && tempChar != '*')
                        {
                            PC.Common.MessageBox.Show(PC.Common.Resource.GetWindow(this), "不允许输入特殊字符");
                            return;
                        }
                    }
                }
            }
            if (tmp_vm == null)
            {
                return;
            }
            // The trimmed text is what reaches AddCommand; the box itself is cleared only by
            // OnAddItemSuccessNotify.
            tmp_vm.AddCommand.Execute(txt.Text.Trim());
        }

        #endregion btnAdd_Click
    }
}
