/*
 * Code-behind for the main login protection view: it builds a MainViewModel for a machine id, uses
 * it as DataContext, and forwards port edits and rule double-clicks to that view model's commands.
 * Port text is committed only when a port box loses focus, so Enter and clicks on the layout root
 * move focus to lst1 to force that commit.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PC.Common;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DormeDor.LoginProtect
{
    public partial class MainUI : UserControl
    {
        MainViewModel tmp_vm;

        public MainUI()
        {
            MainUIEx("SYVIZA-DORMEDOR-2015");
        }

        public MainUI(string machineId)
        {
            MainUIEx(machineId);
        }

        private void MainUIEx(string machineId)
        {
            InitializeComponent();

            // CreateViewModel must return a MainViewModel here; the as cast otherwise gives null,
            // which the handlers below dereference.
            tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel)) as MainViewModel;
            this.DataContext = tmp_vm;

            this.LayoutRoot.MouseLeftButtonDown += (e, v) =>
                {
                    this.lst1.Focus();
                };

            this.txtPort.KeyDown += this.txtPort_KeyDown;
            this.txtPort.LostFocus += this.txtPort_LostFocus;
            this.txtSSHPort.KeyDown += this.txtSSHPort_KeyDown;
            this.txtSSHPort.LostFocus += this.txtSSHPort_LostFocus;
        }

        private void txtPort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            this.lst1.Focus();
        }

        private void txtPort_LostFocus(object sender, RoutedEventArgs e)
        {
            // Passes the raw text of the box; the command receives a string, not a number.
            this.tmp_vm.SetRemotePortCommand.Execute(this.txtPort.Text);
        }

        private void txtSSHPort_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            this.lst1.Focus();
        }

        private void txtSSHPort_LostFocus(object sender, RoutedEventArgs e)
        {
            this.tmp_vm.SetSSHPortCommand.Execute(this.txtSSHPort.Text);
        }

        private void RuleItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click opens the editor; the clicked element's Tag is passed as the
            // command parameter.
            if (e.ClickCount != 2)
                return;
            this.tmp_vm.EditRuleItemCommand.Execute((sender as FrameworkElement).Tag);
        }
    }
}
