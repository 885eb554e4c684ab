/*
 * Handles the events of a server grid in a multi-machine management view. Row hover, row buttons
 * and double-click make one machine the only checked item and then dispatch an operation through
 * execMenuFunc. Check boxes and column-header toggles change the IsChecked flags on ItemSource or
 * the shared SortColumn/SortDesc state. Each selection or sort change ends with
 * SetDataGridServerCheckedItem so the grid reflects the new flags. A window-size notification
 * calls SetDataGridColumns, which recomputes column widths from the available width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Security.Cryptography;
using System.Windows.Media.Effects;
using System.Data;

using GalaSoft.MvvmLight.Messaging;

using PC.Common;
using static PC.Common.YSClient;

namespace DormeDor
{
	/// <summary>
	/// MultiManage.xaml 的交互逻辑
	/// </summary>
	public partial class MultiManage : UserControl
	{
		/// <summary>
		/// State 99 shows only item 0 and hides items 1–4. Any other state hides item 0, shows
		/// items 1–4 and disables the item at index state+1, so state 2 disables item 3; states
		/// above 3 disable nothing. The menu needs at least five MenuItemEx items. This method only
		/// ever sets IsEnabled to false, so enabled flags from earlier calls carry over.
		/// </summary>
		private void ProtectMenuSetG01(uint state, MenuItemEx menu)
		{
			if (state == 99)
			{
				(menu.Items[0] as MenuItemEx).Visibility = Visibility.Visible;
				(menu.Items[1] as MenuItemEx).Visibility = Visibility.Collapsed;
				(menu.Items[2] as MenuItemEx).Visibility = Visibility.Collapsed;
				(menu.Items[3] as MenuItemEx).Visibility = Visibility.Collapsed;
				(menu.Items[4] as MenuItemEx).Visibility = Visibility.Collapsed;
			}
			else
			{
				(menu.Items[0] as MenuItemEx).Visibility = Visibility.Collapsed;
				(menu.Items[1] as MenuItemEx).Visibility = Visibility.Visible;
				(menu.Items[2] as MenuItemEx).Visibility = Visibility.Visible;
				(menu.Items[3] as MenuItemEx).Visibility = Visibility.Visible;
				(menu.Items[4] as MenuItemEx).Visibility = Visibility.Visible;

				if (state == 0)
				{
					(menu.Items[1] as MenuItemEx).IsEnabled = false;
				}
				else if (state == 1)
				{
					(menu.Items[2] as MenuItemEx).IsEnabled = false;
				}
				else if (state == 2)
				{
					(menu.Items[3] as MenuItemEx).IsEnabled = false;
				}
				else if (state == 3)
				{
					(menu.Items[4] as MenuItemEx).IsEnabled = false;
				}

			}
		}

		/// <summary>
		/// The button's Tag picks the menu: "0" opens the web filter menu for the selected
		/// machines, "1" opens the server operations menu, and any other Tag does nothing.
		/// </summary>
		private void btnMore_Click(object sender, RoutedEventArgs e)
		{
			Button tmp_btn = sender as Button;
			if (tmp_btn == null)
			{
				return;
			}
			if (tmp_btn.Tag == null)
			{
				return;
			}
			if (tmp_btn.Tag.ToString() != "0" && tmp_btn.Tag.ToString() != "1")
			{
				return;
			}

			// The offsets are relative to the mouse point, so subtracting the cursor position
			// anchors the menu 1px below the button's bottom-left corner. Example: a click at (12,
			// 8) on a 30px-high button gives offsets (-12, 23).
			var pt = Mouse.GetPosition(tmp_btn);
			pt = new Point(pt.X, pt.Y);
			pt.X = 0 - pt.X;
			pt.Y = tmp_btn.ActualHeight - pt.Y;
			pt.Y = pt.Y + 1d;
			if (tmp_btn.Tag.ToString() == "0")
			{
				List<string> tmp_ids = getSelectMachineIds();
				// Items clicked in this menu are routed to MenuItemEx_Click.
				Right_Context_Menus = new WebFilterContextMenu(tmp_ids);
				Right_Context_Menus.HorizontalOffset = pt.X;
				Right_Context_Menus.VerticalOffset = pt.Y;
				((Right_Context_Menus as WebFilterContextMenu)).OnMeunItemClick += MenuItemEx_Click;
				Right_Context_Menus.IsOpen = true;
			}
			else if (tmp_btn.Tag.ToString() == "1")
			{
				Right_Context_Menus = new ContextMenuEx();
				Right_Context_Menus.HorizontalOffset = pt.X;
				Right_Context_Menus.VerticalOffset = pt.Y;

				// Operations are added only when at least one checked machine is online; otherwise
				// an empty menu opens.
				if (ItemSource.Where(A => A.IsChecked && A.onlineStatus == (Int32)eOnLineStatus.Online).Count() > 0)
				{
					Right_Context_Menus.Items.Add(getRightMenus(eMultiOperateType.Server_CommonSet));
					Right_Context_Menus.Items.Add(getRightMenus(eMultiOperateType.Server_Scan));
					Right_Context_Menus.Items.Add(getRightMenus(eMultiOperateType.Server_Update));
					Right_Context_Menus.Items.Add(getRightMenus(eMultiOperateType.Server_Delete));
				}
				Right_Context_Menus.IsOpen = true;
			}
		}

		private void DataGridRowItem_MouseEnter(object sender, MouseEventArgs e)
		{
			this.Set_DataGridRow_ButtonVisibility(sender as FrameworkElement, true);
		}

		private void DataGridRowItem_MouseLeave(object sender, MouseEventArgs e)
		{
			this.Set_DataGridRow_ButtonVisibility(sender as FrameworkElement, false);
		}

		/// <summary>
		/// Finds the rename, remote and setting buttons inside the row's named cells presenter and
		/// shows or hides them with the hover state. If the presenter or a button is not found,
		/// that part is skipped.
		/// </summary>
		private void Set_DataGridRow_ButtonVisibility(FrameworkElement parent, bool visable)
		{
			if (parent == null)
			{
				return;
			}
			DataGridCellsPresenter tmp_presenter = parent.FindName("DataGridCellsPresenter1") as DataGridCellsPresenter;
			if (tmp_presenter == null)
			{
				return;
			}
			Button tmp_btn = VisualTreeTool.GetChildObjects<Button>(tmp_presenter, typeof(Button), "btnRename");
			if (tmp_btn != null)
			{
				tmp_btn.Visibility = visable ? Visibility.Visible : Visibility.Collapsed;
			}
			tmp_btn = VisualTreeTool.GetChildObjects<Button>(tmp_presenter, typeof(Button), "btnRemote");
			if (tmp_btn != null)
			{
				tmp_btn.Visibility = visable ? Visibility.Visible : Visibility.Collapsed;
			}
			tmp_btn = VisualTreeTool.GetChildObjects<Button>(tmp_presenter, typeof(Button), "btnSetting");
			if (tmp_btn != null)
			{
				MachineInfo tmp_item = tmp_btn.Tag as MachineInfo;
				// The setting button stays hidden on hover unless its machine is online.
				if (tmp_item == null || tmp_item.onlineStatus != (Int32)eOnLineStatus.Online)
				{
					visable = false;
				}
				tmp_btn.Visibility = visable ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		//两次双击按钮
		private void DataGridRowItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Only a double-click (ClickCount 2) opens the machine; single clicks fall through.
			if (e.ClickCount != 2)
			{
				return;
			}
			MachineInfo tmp_server = (sender as FrameworkElement).Tag as MachineInfo;
			if (tmp_server == null)
			{
				return;
			}
			// Makes the clicked machine the only checked item, matched by newMachineId, so the
			// operation below acts on exactly that machine.
			ItemSource.ToList().ForEach(A =>
			{
				if (A.newMachineId == tmp_server.newMachineId)
				{
					A.IsChecked = true;
				}
				else
				{
					A.IsChecked = false;
				}
			});
			SetDataGridServerCheckedItem();
			execMenuFunc(eMultiOperateType.Server_Manage);
		}
		//重命名
		private void btnRename_Click(object sender, RoutedEventArgs e)
		{
			// Uses the same single-selection pattern as the double-click handler, then requests a
			// rename.
			MachineInfo tmp_server = (sender as FrameworkElement).Tag as MachineInfo;
			if (tmp_server == null)
			{
				return;
			}
			ItemSource.ToList().ForEach(A =>
			{
				if (A.newMachineId == tmp_server.newMachineId)
				{
					A.IsChecked = true;
				}
				else
				{
					A.IsChecked = false;
				}
			});
			SetDataGridServerCheckedItem();
			execMenuFunc(eMultiOperateType.Server_Rename);
		}

		//设置
		private void btnSetting_Click(object sender, RoutedEventArgs e)
		{
			// Runs Server_Manage, the same operation as a row double-click.
			MachineInfo tmp_server = (sender as FrameworkElement).Tag as MachineInfo;
			if (tmp_server == null)
			{
				return;
			}
			ItemSource.ToList().ForEach(A =>
			{
				if (A.newMachineId == tmp_server.newMachineId)
				{
					A.IsChecked = true;
				}
				else
				{
					A.IsChecked = false;
				}
			});
			SetDataGridServerCheckedItem();
			execMenuFunc(eMultiOperateType.Server_Manage);
		}

		//远控
		private void btnRemote_Click(object sender, RoutedEventArgs e)
		{
			// Selects only this machine, then starts remote control for it.
			MachineInfo tmp_server = (sender as FrameworkElement).Tag as MachineInfo;
			if (tmp_server == null)
			{
				return;
			}
			ItemSource.ToList().ForEach(A =>
			{
				if (A.newMachineId == tmp_server.newMachineId)
				{
					A.IsChecked = true;
				}
				else
				{
					A.IsChecked = false;
				}
			});
			SetDataGridServerCheckedItem();
			execMenuFunc(eMultiOperateType.Server_Remote);
		}

		//勾选单个服务器
		private void chkServer_Click(object sender, RoutedEventArgs e)
		{
			var tmp_chk = sender as CheckBox;
			if (tmp_chk == null)
			{
				return;
			}
			tmp_chk.IsChecked = !tmp_chk.IsChecked.Value;
			var tmp_item = tmp_chk.Tag as MachineInfo;
			if (tmp_item == null)
			{
				return;
			}
			// The model's flag is copied from the check box, then the grid selection is refreshed.
			tmp_item.IsChecked = tmp_chk.IsChecked.Value;
			SetDataGridServerCheckedItem();
			// Marks the click handled so the row does not also process it.
			e.Handled = true;
		}

		//全选
		private void chkAllServer_Click(object sender, RoutedEventArgs e)
		{
			var tmp_chk = sender as CheckBox;
			if (tmp_chk == null)
			{
				return;
			}
			// An indeterminate state changes nothing; otherwise every item takes the header box's
			// value.
			if (tmp_chk.IsChecked == null)
			{
				return;
			}
			foreach (var item in ItemSource)
			{
				item.IsChecked = tmp_chk.IsChecked.Value;
			}
			SetDataGridServerCheckedItem();
		}

		#region 界面显示/隐藏 执行过程

		//显示
		private void ShowOperateMsg()
		{
			// A zero height means the panel is closed, so this returns early when the panel is
			// already open. The toggle is hidden during the animation and shown again when the
			// storyboard completes.
			if (borderSplit.Height != 0)
			{
				return;
			}
			if (chkSplit.IsChecked == null)
			{
				chkSplit.IsChecked = true;
			}
			else if (!chkSplit.IsChecked.Value)
			{
				chkSplit.IsChecked = true;
			}
			chkSplit.Visibility = System.Windows.Visibility.Collapsed;
			Storyboard tmp_stoaryboard = this.Resources["Storyboard_OpenSplit"] as Storyboard;
			tmp_stoaryboard.Completed += (o, e) =>
			{
				// Once the panel is open, the grid gets a bottom border as well as a top border.
				dataGridServer.BorderThickness = new Thickness(0d, 1, 0, 1);
				this.chkSplit.Visibility = Visibility.Visible;
			};
			tmp_stoaryboard.Begin();
		}
		//隐藏
		private void HideOperateMsg()
		{
			// Mirror of ShowOperateMsg: returns if the panel is already closed, and leaves only
			// the top border after closing.
			if (borderSplit.Height == 0)
			{
				return;
			}
			if (chkSplit.IsChecked == null)
			{
				chkSplit.IsChecked = false;
			}
			else if (chkSplit.IsChecked.Value)
			{
				chkSplit.IsChecked = false;
			}
			chkSplit.Visibility = System.Windows.Visibility.Collapsed;
			Storyboard tmp_stoaryboard = this.Resources["Storyboard_CloseSplit"] as Storyboard;
			tmp_stoaryboard.Completed += (o, e) =>
			{
				dataGridServer.BorderThickness = new Thickness(0, 1, 0, 0);
				this.chkSplit.Visibility = Visibility.Visible;
			};
			tmp_stoaryboard.Begin();
		}

		#endregion

		//设置服务器名显示长度
		private void Bd_ServerName_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			TextBlock tmp_name = VisualTreeTool.GetChildObjects<TextBlock>(sender as FrameworkElement, typeof(TextBlock), "txtServerName");
			if (tmp_name == null)
			{
				return;
			}
			// Keeps 75px of the column for the other content in the cell; a 230px column gives a
			// 155px name limit.
			tmp_name.MaxWidth = colName.Width.Value - 75;
		}

		//设置DataGrid的表头
		private void SetDataGridColumns()
		{
			CheckBox tmp_chk = VisualTreeTool.GetChildObjects<CheckBox>(dataGridServer, typeof(CheckBox), "chkAllServer");
			if (tmp_chk != null)
			{
				tmp_chk.Margin = new Thickness(Resource.ConvertDPI(10d), 0, 0, 0);
			}

			// The available width is the main window width minus the first column of gridParent.
			double tmp_width = App.Current.MainWindow.Width - gridParent.ColumnDefinitions[0].Width.Value;


			//窗体大于最小宽度
			if (tmp_width >= 1230)
			{
				txtSearch.Width = 330;

				//服务器名
				colName.Width = new DataGridLength(230d, DataGridLengthUnitType.Pixel);
				//服务器组
				colGroup.Width = new DataGridLength(150d, DataGridLengthUnitType.Pixel);
				//外网IP
				colMIp.Width = new DataGridLength(150d, DataGridLengthUnitType.Pixel);
				//内网IP
				colIp.Width = new DataGridLength(150d, DataGridLengthUnitType.Pixel);
				//操作系统
				colOS.Width = new DataGridLength(360d, DataGridLengthUnitType.Pixel);
				//客户端版本
				colVerison.Width = new DataGridLength(130d, DataGridLengthUnitType.Pixel);
			}
			else
			{
				txtSearch.Width = 200;

				double tmp_minwidth = 0d;

				DataGridColumn tmp_column = null;
				// Narrow mode starts every column at its MinWidth and totals the widths. Each
				// column below is then grown to its target in order, and growth stops at the first
				// one that no longer fits.
				for (int i = 0; i < dataGridServer.Columns.Count; i++)
				{
					tmp_column = dataGridServer.Columns[i];
					if (tmp_column == null)
					{
						continue;
					}
					tmp_column.Width = tmp_column.MinWidth;
					tmp_minwidth += tmp_column.Width.Value;
				}
				if (tmp_width <= tmp_minwidth)
				{
					return;
				}
				double tmp_itemwidth = 230d;
				// The running total swaps the column's current width for its target. Example:
				// minimums totaling 800 with colName at 100 give 800 + 230 - 100 = 930; the name
				// column widens only if the available width is at least 930.
				tmp_minwidth = tmp_minwidth + tmp_itemwidth - colName.Width.Value;
				if (tmp_width < tmp_minwidth)
				{
					return;
				}
				colName.Width = new DataGridLength(tmp_itemwidth, DataGridLengthUnitType.Pixel);

				tmp_itemwidth = 150d;
				tmp_minwidth = tmp_minwidth + tmp_itemwidth - colGroup.Width.Value;
				if (tmp_width < tmp_minwidth)
				{
					return;
				}
				colGroup.Width = new DataGridLength(tmp_itemwidth, DataGridLengthUnitType.Pixel);

				tmp_itemwidth = 150d;
				tmp_minwidth = tmp_minwidth + tmp_itemwidth - colMIp.Width.Value;
				if (tmp_width < tmp_minwidth)
				{
					return;
				}
				colMIp.Width = new DataGridLength(tmp_itemwidth, DataGridLengthUnitType.Pixel);

				tmp_itemwidth = 150d;
				tmp_minwidth = tmp_minwidth + tmp_itemwidth - colIp.Width.Value;
				if (tmp_width < tmp_minwidth)
				{
					return;
				}
				colIp.Width = new DataGridLength(tmp_itemwidth, DataGridLengthUnitType.Pixel);

				//客户端版本
				tmp_itemwidth = 130d;
				tmp_minwidth = tmp_minwidth + tmp_itemwidth - colVerison.Width.Value;
				if (tmp_width < tmp_minwidth)
				{
					return;
				}
				colVerison.Width = new DataGridLength(tmp_itemwidth, DataGridLengthUnitType.Pixel);

				// The OS column gets its minimum plus whatever width is left, capped at 360.
				tmp_itemwidth = tmp_width - tmp_minwidth;
				tmp_itemwidth = tmp_itemwidth + colOS.Width.Value;
				tmp_itemwidth = tmp_itemwidth >= 360 ? 360 : tmp_itemwidth;
				colOS.Width = new DataGridLength(tmp_itemwidth, DataGridLengthUnitType.Pixel);
			}

		}

		private void btnColumnSort_Loaded(object sender, RoutedEventArgs e)
		{
			if (dic_sortColumn == null)
			{
				dic_sortColumn = new Dictionary<eDataGridColumnSort, ToggleButton>();
			}

			ToggleButton tmp_btn = sender as ToggleButton;
			// The header Tag holds the integer value of the column's sort enum.
			eDataGridColumnSort tmp_enum = (eDataGridColumnSort)Convert.ToInt32(tmp_btn.Tag.ToString());
			// Removing before adding lets a reloaded header replace its stale button without a
			// duplicate-key exception.
			dic_sortColumn.Remove(tmp_enum);
			dic_sortColumn.Add(tmp_enum, tmp_btn);
			// The active column shows the direction (false ascending, true descending); the other
			// columns show null for unsorted.
			if (SortColumn == tmp_enum)
			{
				tmp_btn.IsChecked = SortDesc;
			}
			else
			{
				tmp_btn.IsChecked = null;
			}
		}

		private void btnColumnSort_Click(object sender, RoutedEventArgs e)
		{
			// Clicks that come from the select-all check box inside the header are ignored.
			if (e.Source == null || e.Source.GetType().FullName == typeof(CheckBox).FullName)
			{
				return;
			}
			if (tmp_scrollViewer != null)
			{
				tmp_scrollViewer.ScrollToHome();
			}
			ToggleButton tmp_btn = sender as ToggleButton;
			eDataGridColumnSort tmp_enum = (eDataGridColumnSort)(Convert.ToInt32(tmp_btn.Tag.ToString()));
			// Clicking the active column again reads the toggled state as the direction, with null
			// treated as ascending; switching to another column always starts ascending.
			if (SortColumn == tmp_enum)
			{
				SortDesc = tmp_btn.IsChecked == null ? false : tmp_btn.IsChecked.Value;
			}
			else
			{
				SortColumn = tmp_enum;
				SortDesc = false;
			}
			foreach (var item in dic_sortColumn)
			{
				if (item.Key != SortColumn)
				{
					item.Value.IsChecked = null;
				}
			}
			// Clears every server's check mark, then rebinds the sorted items and refreshes the
			// selection display.
			tmp_cloud_main_vm.getAllServers().ForEach(A => A.IsChecked = false);
			this.resetBindItems();
			SetDataGridServerCheckedItem();
		}

		private void OnWindowSizeChangeNotify(NotificationMessage notify)
		{
			// Notifications with no Target are ignored.
			if ((notify == null) || (notify.Target == null))
			{
				return;
			}
			SetDataGridColumns();
		}
		private void getCommonUseServer()
		{
			// A null result counts as an empty list. UseItemSource is cleared and refilled in
			// place rather than replaced.
			List<MachineInfo> Servers = JCommonUseServer.GetCommonUseServer();
			if (Servers == null)
				Servers = new List<MachineInfo>() { };
			UseItemSource.Clear();
			Servers.ForEach(A =>
			{
				UseItemSource.Add(A);
			});

		}
		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			txtSearch.Clear();
			// Moves focus to btnReferCloud after clearing the search box.
			btnReferCloud.Focus();
		}

	}
}
