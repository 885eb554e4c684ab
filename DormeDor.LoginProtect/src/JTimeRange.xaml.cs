/*
 * Code-behind for the time-range picker control, which only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// 选择时间
    /// </summary>
    public partial class JTimeRange : UserControl
    {
        public JTimeRange()
        {
            InitializeComponent();
        }
    }
}
