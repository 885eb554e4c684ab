/*
 * Hosts the log grid of one machine, with a SingleLogViewModel as its DataContext. On the first
 * Loaded it finds the grid's inner ScrollViewer and hooks the search and paging buttons so each
 * one resets the view. Ctrl+C or a right-click menu formats the selected row into CopyString, and
 * CopyData then puts that text on the clipboard. A button queries the temporary IP blacklist and
 * opens it in an IPListUI sub dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PC.Common;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;
using MessageBox = PC.Common.MessageBox;

namespace DormeDor.Log
{
    public partial class SingleLog : UserControl
    {
        /// <summary>
        /// Last formatted row; set by the key and right-click handlers and read by CopyData, so the
        /// menu item copies the row that was selected when the menu opened.
        /// </summary>
        private string CopyString = string.Empty;
        private SingleLogViewModel singleLogVM;

        public SingleLog(string machineId)
        {
            InitializeComponent();

            this.singleLogVM = DialogViewModel.CreateViewModel(machineId, typeof(SingleLogViewModel)) as SingleLogViewModel;
            this.DataContext = this.singleLogVM;
            this.LayoutRoot.PreviewKeyDown += new KeyEventHandler(LayoutRoot_PreviewKeyDown);
            this.Loaded += new RoutedEventHandler(MultiLog_Loaded);

        }



        /// <summary>
        /// Loaded can fire more than once for a WPF control, for example on re-entering the visual
        /// tree; this flag keeps the handlers from being attached twice.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Owner window for message boxes and dialogs; null until Loaded runs.
        /// </summary>
        private Window baseWin;
        private ScrollViewer DG_ScrollViewer;
        void MultiLog_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
                return;
            this.isInit = true;
            baseWin = Resource.GetWindow(this);

            DG_ScrollViewer = VisualTreeTool.GetChildObjects<ScrollViewer>(this.dataGridLog, typeof(ScrollViewer), "DG_ScrollViewer");
            this.txtSearch.KeyDown += new KeyEventHandler(txtSearch_KeyDown);
            // These handlers only reset column width and scroll position; they do not run a query
            // themselves.
            this.btnSearch.Click += new RoutedEventHandler((a, b) => { this.ScrollToHome(); });
            this.btnFirst.Click += new RoutedEventHandler((a, b) => { this.ScrollToHome(); });
            this.btnPrevious.Click += new RoutedEventHandler((a, b) => { this.ScrollToHome(); });
            this.btnNext.Click += new RoutedEventHandler((a, b) => { this.ScrollToHome(); });
            this.btnLast.Click += new RoutedEventHandler((a, b) => { this.ScrollToHome(); });

        }

        void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
                return;
            ScrollToHome();
            // Enter scrolls first and then runs the query with a null command parameter.
            this.singleLogVM.QueryCommand.Execute(null);

        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.txtSearch.Text = string.Empty;
        }

        private void DataGridRowItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reacts only to double-clicks; the row's log entry is read from the sender's Tag.
            if (e.ClickCount != 2)
                return;
            
            QueryLogInfoEx rowObj = (sender as FrameworkElement).Tag as QueryLogInfoEx;

        }







        void LayoutRoot_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // The mask test accepts Ctrl together with other modifiers, so Ctrl+Shift+C also
                // copies.
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                    return;
                if (e.Key != Key.C)
                    return;
                // Copies only when the event came from a DataGrid with a selected row. As a
                // preview handler on LayoutRoot, it sees the key before the grid does.
                if (e.Source == null || !(e.Source is DataGrid) || (e.Source as DataGrid).SelectedItem == null)
                    return;
                QueryLogInfoEx info = (e.Source as DataGrid).SelectedItem as QueryLogInfoEx;
                // Row text is time, type and desc joined by two spaces, e.g. "t  T  d".
                CopyString = string.Format("{0}  {1}  {2}", info.time, info.type, info.desc);

                CopyData();
            }
            catch { }

        }


        void Log_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

            try
            {

                if (baseWin == null || e.Source == null || !(e.Source is DataGrid) || (e.Source as DataGrid).SelectedItem == null)
                    return;
                QueryLogInfoEx info = (e.Source as DataGrid).SelectedItem as QueryLogInfoEx;
                CopyString = string.Format("{0}  {1}  {2}", info.time, info.type, info.desc);


                // A new one-item menu is built on each right-click and opened at once.
                ContextMenuEx m = new ContextMenuEx();
                MenuItemEx m1 = new MenuItemEx { Header = "复  制" };
                m1.Click += new RoutedEventHandler((a, b) => { CopyData(); });
                m.Items.Add(m1);
                m.IsOpen = true;

            }
            catch { }
        }

        private void CopyData()
        {
            if (string.IsNullOrEmpty(CopyString))
                return;

            // The clipboard write is queued through Resource.ThreadSleep and then sent back to the
            // dispatcher, because the WPF Clipboard must be used on the UI thread; passing true
            // keeps the data after the application exits.
            Resource.ThreadSleep(5, new Action(() =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Clipboard.Clear();
                        Clipboard.SetDataObject(CopyString, true);
                    }
                    catch { }
                }));

            }));
        }

        private void btnBlackIP_Click(object sender, RoutedEventArgs e)
        {
            PC.Common.IPBlackWhiteListViewModel.CreateInstance(this.singleLogVM.MachineId).call_query_ip_temp_blacklist_async((s,l) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // An empty result only shows a message; the list dialog opens only when there
                    // are entries.
                    if(l.Count==0)
                    {
                        MessageBox.Show(this.baseWin, "临时黑名单IP列表为空！");
                        return;
                    }

                    IPListUI ip_ui = new IPListUI(l,this.singleLogVM.MachineId);
                    DialogHelper.ShowSubDialog(ip_ui, "查看临时黑名单IP列表",this.baseWin,false);
                }));
            });

        }

        void ScrollToHome()
        {

            // Setting column 2 to 0 and then back to Auto makes WPF measure it again, so it fits
            // the new rows instead of keeping a wider width from an earlier page.
            this.dataGridLog.Columns[2].Width = 0;
            this.dataGridLog.Columns[2].Width = DataGridLength.Auto;


            // DG_ScrollViewer stays null if the lookup in Loaded found no ScrollViewer by that
            // name.
            if (this.DG_ScrollViewer != null)
                this.DG_ScrollViewer.ScrollToHome();
        }


    }
}
