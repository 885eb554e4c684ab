using System.Windows;
using System.Windows.Controls;
using PC.Common;
using System.Timers;
using PC.Controls;
using GalaSoft.MvvmLight.Command;

namespace DormeDor.Web.Security
{
    /// <summary>
    /// HttpHeadEditUI.xaml 的交互逻辑
    /// </summary>
    public partial class HttpHeadEditUI : UserControl
    {
        #region 初始化---------------------------------------------------------------

        /// <summary>
        /// Code-behind only builds the view; the behaviour lives in HttpHeadEditVM.
        /// </summary>
        public HttpHeadEditUI()
        {
            InitializeComponent();     
            // The save button follows the typed header, rule and length.
            this.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new TextChangedEventHandler((sender, e) =>
            {
                var tmp_vm = this.DataContext as HttpHeadEditVM;
                if (tmp_vm != null)
                {
                    tmp_vm.SaveCommand.RaiseCanExecuteChanged();
                }
            }));
        }

        #endregion
    }
}
