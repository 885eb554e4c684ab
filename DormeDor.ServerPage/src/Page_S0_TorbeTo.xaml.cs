/*
 * User control whose code-behind only loads its XAML-defined content through InitializeComponent,
 * in a constructor that takes a machine id string.
 */
namespace DormeDor.ServerPage
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using PC.Common;

    /// <summary>
    /// Server_Page0_TorbeTo.xaml 的交互逻辑
    /// </summary>
    public partial class Page_S0_TorbeTo : UserControl
    {
        public Page_S0_TorbeTo(string machineId)
        {
            InitializeComponent();
        }
    }
}
