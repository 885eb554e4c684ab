/*
 * Enables three action buttons only while at least one checked item in ItemSource is online.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PC.Common;

namespace DormeDor
{
    /// <summary>
    ///     MultiManage.xaml 的交互逻辑
    /// </summary>
    public partial class MultiManage : UserControl
    {
        private void SetOtherBtnEnable()
        {
            // Counts items that are both checked and Online; zero disables the buttons.
            var selectAndOnline = ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online).Count();
            btnResetServer.IsEnabled = btnResetWEB.IsEnabled = btnCommonSet.IsEnabled=selectAndOnline>0;
        }
    }
}
