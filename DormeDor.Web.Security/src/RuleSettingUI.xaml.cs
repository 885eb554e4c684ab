using System.Windows.Controls;

namespace DormeDor.Web.Security
{
    /// <summary>
    /// Add/edit dialog of one rule; RuleSettingViewModel is its DataContext.
    /// </summary>
    public partial class RuleSettingUI : UserControl
    {
        public RuleSettingUI()
        {
            InitializeComponent();
        }
    }
}
