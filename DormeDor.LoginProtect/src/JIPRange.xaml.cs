/*
 * Loads the IP range entry control's XAML layout and adds no behaviour beyond it.
 */
using PC.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// IP地址录入控件
    /// </summary>
    public partial class JIPRange : UserControl
    {
        public JIPRange()
        {
            InitializeComponent();
        }
    }
}
