/*
 * Code-behind for the dialog view that edits one HTTP header protection rule. It only builds the
 * XAML, and HttpHeadVM pairs it with an HttpHeadEditVM.
 */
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

        public HttpHeadEditUI()
        {
            InitializeComponent();     
        }

        #endregion
    }
}
