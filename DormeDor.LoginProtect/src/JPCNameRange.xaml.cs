/*
 * Code-behind for a computer-name entry control that works like the domain-name control: on load
 * it focuses and selects the name box, and pressing Enter with nonblank text executes SaveCommand
 * on a DialogViewModel data context.
 */
using PC.Common;
using System    ;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// 电脑名称录入控件
    /// </summary>
    public partial class JPCNameRange : UserControl
    {
        public JPCNameRange()
        {
            InitializeComponent();
            this.txtPCName.KeyDown += new KeyEventHandler(txtPCName_KeyDown);
            this.Loaded += new RoutedEventHandler(JPCNameRange_Loaded);
        }

        void JPCNameRange_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtPCName.Focus()    ;
            this.txtPCName.SelectAll();
        }

        void txtPCName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            // Trimming first means an entry made only of spaces does not trigger a save when Enter
            // is pressed.
            if (String.IsNullOrEmpty(this.txtPCName.Text.Trim()))
                return;
            if (this.DataContext == null)
                return;
            if (!(this.DataContext is DialogViewModel))
                return;
            (this.DataContext as DialogViewModel).SaveCommand.Execute(null);
        }
    }
}
