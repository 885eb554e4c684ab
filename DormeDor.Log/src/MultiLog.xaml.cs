/*
 * Code-behind for a user control that shows logs from several servers in a grid, backed by a
 * MultiLogViewModel that it creates and uses as its DataContext. The control keeps its own
 * ServerItems collection and shares it with the view model, so the server combo box, its filter
 * text box and the view model all read one list. That list is refilled in place by
 * getServersByCondition. Handlers are detached and reattached around programmatic focus, text or
 * dropdown changes so that they don't trigger each other. Window-size notifications and the main
 * window width drive the toolbar layout and the column widths. Ctrl+C and a right-click menu copy
 * the selected log row to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using PC.Common;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using Xceed.Wpf.Toolkit;


namespace DormeDor.Log
{
	/// <summary>
	/// MultiLog.xaml 的交互逻辑
	/// </summary>
	public partial class MultiLog : UserControl
	{
        /// <summary>
        /// 多台服务器日志窗口
        /// </summary>

        

        private MultiLogViewModel multiLogVM;

        /// <summary>
        /// Text of the last row picked for copying, formatted as server, time, type and description
        /// separated by two spaces. It stays empty until a row has been picked, and CopyData does
        /// nothing while it is empty.
        /// </summary>
        private string CopyString;
        public MultiLog()
		{
			this.InitializeComponent();

            // The size notification may arrive off the UI thread, so it is posted to this
            // control's Dispatcher before any layout properties are touched.
            IMessengerEx.Register("SYVIZA-DORMEDOR-2015", this, eNotifyType.WindowSizeChangeNotify, A => Dispatcher.BeginInvoke(new Action(() => OnWindowSizeChangeNotify(A))));
            multiLogVM = DialogViewModel.CreateViewModel(typeof(MultiLogViewModel)) as MultiLogViewModel;
            this.DataContext = multiLogVM;

            CopyString = string.Empty;

            ServerItems = new ObservableCollection<MachineInfo>();
            // The view model gets the same collection instance, so later in-place refills are
            // visible to it without reassignment.
            multiLogVM.Servers = ServerItems;

            Binding bind = new Binding();
            bind.Mode = BindingMode.TwoWay;
            bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            bind.Path = new PropertyPath("ServerItems", new object[] { });
            bind.Source = this;
            cmbIP.SetBinding(ItemsControl.ItemsSourceProperty, bind);

            // Lays out the toolbar once from the main window's current width; later sizing comes
            // only through OnWindowSizeChangeNotify.
            ResetLocation();

            this.LayoutRoot.PreviewKeyDown += new KeyEventHandler(LayoutRoot_PreviewKeyDown);

            // Initialisation is deferred through Resource.ThreadSleep and posted back to the
            // Dispatcher, so that the templated parts searched for in MultiLog_Loaded can be found
            // after the first layout pass.
            this.Loaded+= delegate(object sender, RoutedEventArgs e)
            {
                Resource.ThreadSleep(100, delegate()
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MultiLog_Loaded(sender, e);
                    }));
                });
            };
            
		}

        #region "Property"

        /// <summary>
        /// Guards MultiLog_Loaded, because WPF raises Loaded again each time the control re-enters
        /// the visual tree, and the handlers attached there must not be attached twice.
        /// </summary>
        private bool isInit = false;
        private ScrollViewer DG_ScrollViewer = null;
        private WatermarkTextBox txtCmbContent = null;

        /// <summary>
        /// Looks up named template parts inside the grid and the combo box, then wires the events.
        /// Either lookup can return null: a missing scroll viewer is checked in ScrollToHome, and a
        /// missing text box skips its handlers. After the first fill, index 0 is the all-servers
        /// entry whenever any server is online.
        /// </summary>
        private void MultiLog_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            DG_ScrollViewer = VisualTreeTool.GetChildObjects<ScrollViewer>(dataGridLog, typeof(ScrollViewer), "DG_ScrollViewer") as ScrollViewer;
            txtSearch.KeyDown += new KeyEventHandler(txtSearch_KeyDown);
            
            txtCmbContent = VisualTreeTool.GetChildObjects<WatermarkTextBox>(cmbIP, typeof(WatermarkTextBox), "txtCmbContent") as WatermarkTextBox;
            if (txtCmbContent != null)
            {
                txtCmbContent.GotFocus += new RoutedEventHandler(txtCmbContent_GotFocus);
                txtCmbContent.TextChanged += new TextChangedEventHandler(txtCmbContent_TextChanged);
            }
            
            cmbIP.SelectionChanged += new SelectionChangedEventHandler(lstIP_SelectionChanged);
            cmbIP.DropDownOpened += new EventHandler(lstIP_DropDownOpened);

            btnSearch.Click += (s, args) =>
            {
                ScrollToHome();
            };
            btnFirst.Click += (s, args) =>
            {
                ScrollToHome();
            };
            btnPrevious.Click += (s, args) =>
            {
                ScrollToHome();
            };
            btnNext.Click += (s, args) =>
            {
                ScrollToHome();
            };
            btnLast.Click += (s, args) =>
            {
                ScrollToHome();
            };

            getServersByCondition(string.Empty);
            if (ServerItems.Count > 0)
            {
                cmbIP.SelectedIndex = 0;
                cmbIP.Focus();
            }
        }

        /// <summary>
        /// Refreshes the unfiltered list on focus. Opening the dropdown here is done with
        /// lstIP_DropDownOpened detached, so that handler does not refill the list and refocus a
        /// second time. Focus and select-all are then re-applied after a delay, so the text is
        /// selected once the dropdown has opened.
        /// </summary>
        void txtCmbContent_GotFocus(object sender, RoutedEventArgs e)
        {
            getServersByCondition(string.Empty);
            if (ServerItems.Count <= 0)
            {
                cmbIP.IsDropDownOpen = false;
            }
            else
            {
                cmbIP.DropDownOpened -= new EventHandler(lstIP_DropDownOpened);
                cmbIP.IsDropDownOpen = true;
                cmbIP.DropDownOpened += new EventHandler(lstIP_DropDownOpened);
            }
            Resource.ThreadSleep(100, delegate()
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtCmbContent.Focus();
                    txtCmbContent.SelectAll();
                }));
            });
        }

        /// <summary>
        /// Typing filters the list by the trimmed text and drops any chosen server, so free text
        /// never points at a server until an item is picked again.
        /// </summary>
        void txtCmbContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            getServersByCondition(txtCmbContent.Text.Trim());
            cmbIP.SelectedItem = null;
            multiLogVM.SelectServer = null;
        }

        /// <summary>
        /// When the box already holds text, focus returns to it with txtCmbContent_GotFocus
        /// detached; otherwise that handler would refill the list and toggle the dropdown again.
        /// </summary>
        void lstIP_DropDownOpened(object sender, EventArgs e)
        {
            getServersByCondition(string.Empty);
            if (txtCmbContent == null || string.IsNullOrEmpty(txtCmbContent.Text))
            {
                return;
            }
            Resource.ThreadSleep(100, delegate()
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    txtCmbContent.GotFocus -= new RoutedEventHandler(txtCmbContent_GotFocus);
                    txtCmbContent.Focus();
                    txtCmbContent.SelectAll();
                    txtCmbContent.GotFocus += new RoutedEventHandler(txtCmbContent_GotFocus);
                }));
            });
        }

        /// <summary>
        /// Clearing SelectedItem raises SelectionChanged again with null, and the early return
        /// above ends that second call. The chosen server lives only in the view model.
        /// </summary>
        void lstIP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbIP.SelectedItem == null)
            {
                return;
            }
            multiLogVM.SelectServer = cmbIP.SelectedItem as MachineInfo;
            cmbIP.SelectedItem = null;
            
            
            if (txtCmbContent != null)
            {
                // TextChanged is detached while the chosen name is written, because
                // txtCmbContent_TextChanged would refilter the list and reset SelectServer to
                // null.
                txtCmbContent.TextChanged -= new TextChangedEventHandler(txtCmbContent_TextChanged);
                txtCmbContent.Text = multiLogVM.SelectServer.name;
                txtCmbContent.TextChanged += new TextChangedEventHandler(txtCmbContent_TextChanged);
            }
            
        }

        /// <summary>
        /// Only Enter runs the query, after the grid has been scrolled back to the top.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            ScrollToHome();
            multiLogVM.QueryCommand.Execute(null);
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Text = string.Empty;
        }

        
        #endregion

        #region "选择 + 复制"

        private void DataGridRowItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Handles Ctrl+C only when the event comes from a DataGrid with a selected row. A selected
        /// item that is not a QueryLogInfoEx makes log null, and the resulting exception is
        /// swallowed by the empty catch.
        /// </summary>
        private void LayoutRoot_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                {
                    return;
                }
                if (e.Key != Key.C)
                {
                    return;
                }
                if (e.Source == null || !(e.Source is DataGrid) || (e.Source as DataGrid).SelectedItem == null)
                {
                    return;
                }

                QueryLogInfoEx log = (e.Source as DataGrid).SelectedItem as QueryLogInfoEx;

                CopyString = string.Format("{0}  {1}  {2}  {3}", log.server, log.time, log.type, log.desc);

                CopyData();
            }
            catch
            { }
        }

        /// <summary>
        /// Captures the row text at right-click time and opens a one-item menu whose Click calls
        /// CopyData with that captured text.
        /// </summary>
        private void Log_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.Source == null || !(e.Source is DataGrid) || (e.Source as DataGrid).SelectedItem == null)
                {
                    return;
                }

                QueryLogInfoEx log = (e.Source as DataGrid).SelectedItem as QueryLogInfoEx;

                CopyString = string.Format("{0}  {1}  {2}  {3}", log.server, log.time, log.type, log.desc);

                ContextMenuEx cmMenu = new ContextMenuEx();
                MenuItemEx cmCopy = new MenuItemEx()
                {
                    Header = "复  制"
                };

                cmCopy.Click += (s, args) =>
                {
                    CopyData();
                };

                cmMenu.Items.Add(cmCopy);
                cmMenu.IsOpen = true;
            }
            catch
            { }
        }

        /// <summary>
        /// The clipboard write is deferred and posted to the Dispatcher. Passing true to
        /// SetDataObject keeps the data after the application exits, and any clipboard exception is
        /// swallowed.
        /// </summary>
        private void CopyData()
        {
            if (string.IsNullOrEmpty(CopyString))
            {
                return;
            }
            Resource.ThreadSleep(5, delegate()
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Clipboard.Clear();
                        Clipboard.SetDataObject(CopyString, true);
                    }
                    catch
                    { }
                })); 
            });
        }
        #endregion

        #region "windows size changed"

        /// <summary>
        /// colDesc.MinWidth is the window width minus 590; for example, 1600 gives 1010.
        /// </summary>
        private void ResetLocation()
        {
            double windowWidth = Application.Current.Dispatcher.Invoke(() => Application.Current.MainWindow.Width);
            colDesc.MinWidth = windowWidth - 80 - 360 - 150;

            
            if (windowWidth >= 1600)
            {
                panelTop.Height = 90;
                panelTop.Orientation = Orientation.Horizontal;
                panelTop1.VerticalAlignment = VerticalAlignment.Center;
                panelTop1.Margin = new Thickness(0, 0, 0, 0);
                panelTop2.VerticalAlignment = VerticalAlignment.Center;
                panelTop2.Margin = new Thickness(30, 0, 0, 0);

                // Spare width is split between the two boxes. At a width of 1800, (1800 - 1600 -
                // 402) / 2 = -101 is clamped to 0, so cmbIP is 177 and txtSearch is 225. At 2500
                // the remainder is 249, so both hit their caps of 200 and 300.
                double remain = (windowWidth - 1600 - (225 + 177))/ 2.0;
                remain = remain < 0 ? 0 : remain;
                if (remain + 177 >= 200)
                {
                    cmbIP.Width = 200;
                }
                else
                {
                    cmbIP.Width = remain + 177;
                }
                if (remain + 225 >= 300)
                {
                    txtSearch.Width = 300;
                }
                else
                {
                    txtSearch.Width = remain + 225;
                }
            }
            else
            {
                panelTop.Height = 120;
                panelTop.Orientation = Orientation.Vertical;
                panelTop1.VerticalAlignment = VerticalAlignment.Top;
                panelTop1.Margin = new Thickness(0, 15, 0, 0);
                panelTop2.VerticalAlignment = VerticalAlignment.Top;
                panelTop2.Margin = new Thickness(13, 15, 0, 0);
                txtSearch.Width = 300;
                dtBegin.Width = 130;
                dtEnd.Width = 130;
                lstType.Width = 130;

                // The combo width is the window width less the panel margins and 755, clamped to
                // the range 110 to 230. With zero margins, a window width of 900 gives 145, and
                // 1000 gives 245, which is capped at 230.
                double cpWidth = windowWidth - panelTop.Margin.Left - panelTop.Margin.Right - 815 + 60;
                cpWidth = cpWidth < 110 ? 110 : cpWidth;
                cpWidth = cpWidth > 230 ? 230 : cpWidth;
                cmbIP.Width = cpWidth;
            }
        }
        #endregion

        #region "取得 Servers"

        public ObservableCollection<MachineInfo> ServerItems { get; set; }

        /// <summary>
        /// Filters the servers by a case-insensitive substring of the name, keeps only those with
        /// online status and sorts them by ServerOS. The shared collection is cleared and refilled
        /// in place rather than replaced. The synthetic all-servers entry is added only when no
        /// filter text is given and at least one server remains; it is placed at index 0, with its
        /// name, ip and os_version all set to the same label.
        /// </summary>
        private void getServersByCondition(string condition)
        {
            if (ServerItems == null)
            {
                ServerItems = new ObservableCollection<MachineInfo>();
            }
            ServerItems.Clear();

            List<MachineInfo> serverItems = MainCloudViewModel.CreateInstance().getAllServers();
            if (serverItems == null || serverItems.Count == 0)
            {
                return;
            }

            //condition search
            if (!string.IsNullOrEmpty(condition))
            {
                serverItems = serverItems.Where(A => A.name.ToLower().Contains(condition.ToLower())).ToList();
            }
            serverItems = serverItems.Where(A => A.onlineStatus == (Int32)eOnLineStatus.Online).ToList();
            serverItems = serverItems.OrderBy(A => A.ServerOS).ToList();
            serverItems.ForEach(A =>
            {
                ServerItems.Add(A);
            });

            if (ServerItems.Count > 0 && string.IsNullOrEmpty(condition))
            {
                MachineInfo allServer = new MachineInfo();
                allServer.name = allServer.ip = allServer.os_version = "所有服务器";
                ServerItems.Insert(0, allServer);
            }
        }

        #endregion

        #region "ScrollViewer"
        /// <summary>
        /// Columns[3] must exist, or the indexer throws. Its width is set to 0 and then to a
        /// default DataGridLength before the grid is scrolled to its first row.
        /// </summary>
        private void ScrollToHome()
        {
            dataGridLog.Columns[3].Width = 0;
            dataGridLog.Columns[3].Width = new DataGridLength();
            if (DG_ScrollViewer != null)
            {
                DG_ScrollViewer.ScrollToHome();
            }
        }
        #endregion

        #region "SendNotify"

        private void OnWindowSizeChangeNotify(NotificationMessage notify)
        {
            if (notify == null || notify.Target == null)
            {
                return;
            }
            // The target's type name is compared with "size" case-insensitively before the cast to
            // Size, so notifications with other payloads are ignored.
            if (notify.Target.GetType().Name.ToLower() != "Size".ToLower())
            {
                return;
            }
            ResetLocation();

            // Windows wider than Resource.DefaultWindowSize get the wider name, date and type
            // columns: 180, 150 and 180 pixels instead of 150, 130 and 130.
            if (((Size)notify.Target).Width > Resource.DefaultWindowSize.Width)
            {
                colName.Width = new DataGridLength(180, DataGridLengthUnitType.Pixel);
                colDate.Width = new DataGridLength(150, DataGridLengthUnitType.Pixel);
                colType.Width = new DataGridLength(180, DataGridLengthUnitType.Pixel);
            }
            else
            {
                colName.Width = new DataGridLength(150, DataGridLengthUnitType.Pixel);
                colDate.Width = new DataGridLength(130, DataGridLengthUnitType.Pixel);
                colType.Width = new DataGridLength(130, DataGridLengthUnitType.Pixel);
            }
            
        }

        #endregion

	}
}
