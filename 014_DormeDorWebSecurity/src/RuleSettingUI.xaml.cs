using System.Windows.Controls;
using System.Windows.Controls.Primitives;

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
            // The save button follows the typed rule and description.
            this.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((sender, e) =>
            {
                var tmp_vm = this.DataContext as RuleSettingViewModel;
                if (tmp_vm != null)
                {
                    tmp_vm.SaveCommand.RaiseCanExecuteChanged();
                }
            }));
        }
    }
}
