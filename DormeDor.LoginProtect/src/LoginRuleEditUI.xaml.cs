/*
 * Code-behind for the login rule editing view. The constructor loads the XAML, adapts the layout
 * to the target machine's server OS, and disables the domain section when the server lacks the
 * newer RPC support. The checkbox handlers only show or collapse the verification-code panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// LoginRuleEditUI.xaml 的交互逻辑
    /// </summary>
	public partial class LoginRuleEditUI : UserControl
	{
        /// <summary>
        /// construct
        /// </summary>
        /// <param name="machineId"></param>
        /// <param name="supportNewRpc">是否支持新rpc</param>
        public LoginRuleEditUI(string machineId, bool supportNewRpc = false)
        {
            // InitializeComponent runs inside this call, so the named controls exist before adSp
            // and adGrid are touched below.
            LoginRuleEditUIEx(machineId);

            if(!supportNewRpc)
            {
                adSp.IsEnabled = false;
                adGrid.ToolTip = "使用此功能请升级服务器版本！";
            }
        }

        void LoginRuleEditUIEx(string machineId)
        {
			this.InitializeComponent();

            PC.Common.MachineInfo m = PC.Common.Resource.GetMachineInfo(machineId);
            // An unknown machine id gives no info here, and the default layout is kept.
            if (m != null)
            {
                // Linux servers hide the PC-name row and shrink the control to a fixed height of
                // 420.
                if (m.ServerOS == PC.Common.OSType.ePLANTFORM_LINUX)
                {
                    this.gridPCName.Visibility = System.Windows.Visibility.Collapsed;
                    this.Height = 420;
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.spVerificationCode.Visibility = System.Windows.Visibility.Visible;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.spVerificationCode.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Unlike CheckBox_Checked, this handler collapses the panel when its own box is checked.
        /// </summary>
        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            this.spVerificationCode.Visibility = System.Windows.Visibility.Collapsed;
        }
	}
}
