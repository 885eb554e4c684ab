/*
 * Code-behind for a settings control that reads its ConfigSettingViewModel from DataContext on
 * first load and calls setItems on it. It then swaps an add button for a text box and back again,
 * and passes add and delete requests on to the view model's commands. The add button and the text
 * box find each other by name ("btnAdd", "txt") through their parent element, so each pair must
 * sit under a parent that can resolve both names.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;

namespace DormeDor.Web.Security
{
    /// <summary>
    /// 页面高级设置
    /// </summary>
    public partial class ConfigSettingUI : UserControl
    {
        /// <summary>
        /// 记录是否已初始化
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Captured on the first Loaded event. The add and delete handlers expect it to be set,
        /// which only happens when DataContext is a ConfigSettingViewModel.
        /// </summary>
        private ConfigSettingViewModel tmp_config_vm;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConfigSettingUI()
        {
            InitializeComponent();

            // Loaded can fire again when the control is re-added to the visual tree, which is why
            // the handler checks isInit first.
            this.Loaded += new RoutedEventHandler(ConfigSettingUI_Loaded);
        }

        /// <summary>
        /// 加载完成后执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfigSettingUI_Loaded(object sender, RoutedEventArgs e)
        {
            #region 判空
            if (isInit)
            {
                return;
            }
            // The flag is set before the DataContext check, so a control that first loads without
            // the expected view model never tries again on later Loaded events.
            isInit = true;            
            tmp_config_vm = this.DataContext as ConfigSettingViewModel;
            if (tmp_config_vm == null) return;
            #endregion

            tmp_config_vm.setItems();
        }

        /// <summary>
        /// 点击“添加”按钮的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) { return; }

            // The text box is looked up through the button's parent. The button is hidden and the
            // box is shown and focused, so the user can type the new entry in the same place.
            TextBox txt = (btn.Parent as FrameworkElement).FindName("txt") as TextBox;
            if (txt == null) { return; }

            btn.Visibility = Visibility.Hidden;
            txt.Visibility = Visibility.Visible;
            txt.Focus();
            return;
        }

        /// <summary>
        /// 输入框丢失焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt == null) { return; }
            
            Button btn = (txt.Parent as FrameworkElement).FindName("btnAdd") as Button;
            if (btn == null) { return; }

            // Restores the add button. The add command that follows gets a null parameter, so the
            // value to add is not passed from this handler.
            txt.Visibility = Visibility.Hidden;
            btn.Visibility = Visibility.Visible;
                        
            //添加操作
            (this.tmp_config_vm.AddCommand as RelayCommand<object>).Execute(null);
        }

        /// <summary>
        /// 输入框当键盘按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Enter is handled here, and it does not run the add itself. Moving focus to the
            // button takes focus off the box, and txt_LostFocus performs the add.
            if (e.Key != System.Windows.Input.Key.Enter) { return; }
            //工具栏添加“添加”项
            TextBox txt = sender as TextBox;
            if (txt == null) { return; }

            Button btn = (txt.Parent as FrameworkElement).FindName("btnAdd") as Button;
            if (btn == null) { return; }

            txt.Visibility = Visibility.Hidden;
            btn.Visibility = Visibility.Visible;

            btn.Focus();            
        }

        /// <summary>
        /// 点击“删除”按钮 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            (this.tmp_config_vm.DeleteCommand as RelayCommand<object>).Execute((sender as FrameworkElement).Tag);
        }
    }
}
