/*
 * The code-behind for a view that shows and edits HTTP header entries. The view creates an
 * HttpHeadVM for the given machine and uses it as its DataContext. On Loaded it runs the view
 * model's LoadCommand, after a short delay and on the UI thread. A double-click on a grid row runs
 * EditCommand.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using PC.Common;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    #endregion Using Directives

    public partial class HttpHeadUI : UserControl
    {
        private HttpHeadVM tmp_vm;

        /// <summary>
        /// The parameterless constructor uses a fixed machine id string, so the view can be built
        /// without a real machine.
        /// </summary>
        public HttpHeadUI()
        {
            HttpHeaderProtectUIEx("SYVIZA-DORMEDOR-2015");
        }

        public HttpHeadUI(String machineId)
        {
            HttpHeaderProtectUIEx(machineId);
        }

        private void HttpHeaderProtectUIEx(String machineId)
        {
            this.InitializeComponent();
            // If CreateViewModel returns something that is not an HttpHeadVM, the "as" cast gives
            // null, and the Loaded handler would then throw.
            this.tmp_vm = PC.Common.DialogViewModel.CreateViewModel(machineId, typeof(HttpHeadVM)) as HttpHeadVM;
            this.DataContext = this.tmp_vm;
            this.Loaded += HttpHeaderProtectUI_Loaded;
            
        }

        private void HttpHeaderProtectUI_Loaded(object sender, RoutedEventArgs e)
        {
            // The load is run through Resource.ThreadSleep with 100, then sent back to the
            // dispatcher, because LoadCommand must run on the UI thread.
            PC.Common.Resource.ThreadSleep(100, () =>
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.tmp_vm.LoadCommand.Execute(e);
                }));
            });

        }

        #region mouse_eventhandlers
        private void DataGridRowItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the second click of a double-click opens the editor; single clicks are ignored.
            if (e.ClickCount != 2)
            {
                return;
            }
            var tmp_instance = this.DataContext as HttpHeadVM;
            if (tmp_instance == null)
            {
                return;
            }

            tmp_instance.EditCommand.Execute(null);
        }
        #endregion
    }
}
