/*
 * Runs a multi-server management panel with a list of server groups, a grid of the chosen group's
 * servers that can be searched, sorted and ticked, and right-click menus of group and server
 * actions. Server data flows from the shared view model's groups through getItemsByCondition,
 * which picks, filters and sorts one group's servers, into resetBindItems, which refills the
 * ItemSource collection shown in the grid. Each server's IsChecked flag is mirrored to the grid's
 * row selection and back. IsServerSelectionChangedEnable stops the two directions from feeding
 * into each other. Setup done in Loaded runs once, and grid work relies on it having run.
 */
using GalaSoft.MvvmLight.Messaging;
using PC.Common;
using PC.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit;
using System.Net.NetworkInformation;

namespace DormeDor
{
	public partial class MultiManage : UserControl
	{
		private const string check_backup_string = "www.vendor.example @2010-2025";

		private int _fortressOperateCount;

		private int _fortressTotalCount;

		private int _serverCount;

		private int _completedCount;

		private int _serverIndexPort;

		private PC.Common.MachineInfo _currentMac;

		private string _currentPort;

		private int _scanOperateCount;

		private int _scanTotalCount;

		private bool _power;

		private uint _time;

		private uint _count;

		private uint _ban_time;

		private int _selfProtectCount;

		private int _selfProtectTotalCount;

		private int _currentMacIndex;

		private int _monitorCount;

		private int _monitorTotalCount;

		private bool isInit;

		private PC.Common.ContextMenuEx Right_Context_Menus;

		private PC.Common.MainCloudViewModel tmp_cloud_main_vm;

		private RoutedEventArgs UIElementEventArgs;

		private ScrollViewer tmp_scrollViewer;

		private ObservableCollection<PC.Common.MachineInfo> useItemSource;

		private ObservableCollection<PC.Common.MachineInfo> itemSource;

		private Dictionary<MultiManage.eDataGridColumnSort, ToggleButton> dic_sortColumn;

		private MultiManage.eDataGridColumnSort SortColumn;

		private bool SortDesc;

		private bool _bach_manage;

		private System.Timers.Timer tmp_timer;

		private const string SCAN_PREVIEW_CALLBACK_GROUP_EX = "SCAN_PREVIEW_CALLBACK_GROUP_EX";

		private readonly object _serverMonitorLock = new object();

		private readonly object _ServerProtectOSLock = new object();

		/// <summary>
		/// Servers of the chosen group as the grid shows them (search and sort applied).
		/// </summary>
		public ObservableCollection<PC.Common.MachineInfo> ItemSource
		{
			get { return itemSource; }
		}

		/// <summary>
		/// 常用服务器: the servers opened most often.
		/// </summary>
		public ObservableCollection<PC.Common.MachineInfo> UseItemSource
		{
			get { return useItemSource; }
		}

		/// <summary>
		/// Held in lower case so getItemsByCondition can match it against lower-cased names.
		/// </summary>
		private string SearchCondition { get; set; }

		/// <summary>
		/// While false, dataGridServer_SelectionChanged does nothing, so code that changes rows or
		/// selection can do so without ticks being rewritten from a half-built selection.
		/// </summary>
		private bool IsServerSelectionChangedEnable { get; set; }

		public MultiManage()
		{
			itemSource = new ObservableCollection<PC.Common.MachineInfo>();
			useItemSource = new ObservableCollection<PC.Common.MachineInfo>();
			SearchCondition = "";
			IsServerSelectionChangedEnable = true;
			tmp_cloud_main_vm = PC.Common.MainCloudViewModel.CreateInstance();
			// InitializeComponent has to run before the next lines, because it creates borderSplit
			// and loads the Resources that hold the storyboards.
			InitializeComponent();
			this.DataContext = tmp_cloud_main_vm;
			// Storyboards kept in Resources are not bound to an element by name, so their first
			// animation is pointed at borderSplit here.
			Storyboard.SetTarget((this.Resources["Storyboard_OpenSplit"] as Storyboard).Children[0], borderSplit);
			Storyboard.SetTarget((this.Resources["Storyboard_CloseSplit"] as Storyboard).Children[0], borderSplit);
			this.Loaded += new RoutedEventHandler(MultiManage_Loaded);
		}

		private void MultiManage_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded fires again each time the control is put back into the visual tree, and
			// without this guard the messenger handlers would be registered twice.
			if (isInit)
			{
				return;
			}
			isInit = true;
			// The grid's ScrollViewer exists only after its template is applied, which is why it
			// is looked up on load rather than in the constructor.
			tmp_scrollViewer = VisualTreeTool.GetChildObjects<ScrollViewer>(dataGridServer, typeof(ScrollViewer)).FirstOrDefault();
			PC.Common.IMessengerEx.Register("SYVIZA-DORMEDOR-2015", this, PC.Common.eNotifyType.WindowSizeChangeNotify, OnWindowSizeChangeNotify);
			// The common-use list names servers of the loaded groups, so it is read again after each load.
			PC.Common.IMessengerEx.Register("SYVIZA-DORMEDOR-2015", this, PC.Common.eNotifyType.CloudGroupChangeNotify, A => getCommonUseServer());
			SetDataGridColumns();
			resetBindItems();
			getCommonUseServer();
		}

		private void lstServerGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The list is emptied while the groups load again; the new selection follows.
			PC.Common.ServerGroup tmp_group = lstServerGroup.SelectedItem as PC.Common.ServerGroup;
			if (tmp_group == null)
			{
				return;
			}
			// SelectGroup must be set before resetBindItems, because getItemsByCondition reads it
			// to choose which group's servers to show.
			tmp_cloud_main_vm.SelectGroup = tmp_group;
			resetBindItems();
			// After the rows are rebuilt, servers already ticked on their MachineInfo are selected
			// again in the grid.
			SetDataGridServerCheckedItem();
		}

		/// <summary>
		/// A row chosen in the grid is a ticked server.
		/// </summary>
		private void dataGridServer_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!IsServerSelectionChangedEnable)
			{
				return;
			}
			// On a user selection, the grid becomes the source of truth: every shown server's tick
			// is set from whether its row is selected.
			foreach (PC.Common.MachineInfo A in ItemSource)
			{
				A.IsChecked = dataGridServer.SelectedItems.Contains(A);
			}
			SetChkAllServerValue();
			SetOtherBtnEnable();
		}

		private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Names are compared in lower case (getItemsByCondition).
			SearchCondition = txtSearch.Text.ToLower();
			resetBindItems();
			SetDataGridServerCheckedItem();
		}

		private void btnReferCloud_Click(object sender, RoutedEventArgs e)
		{
			execMenuFunc(PC.Common.eMultiOperateType.Group_Refer);
		}

		private void btnResetServer_Click(object sender, RoutedEventArgs e)
		{
			execMenuFunc(PC.Common.eMultiOperateType.Server_Reset);
		}

		private void chkSplit_Click(object sender, RoutedEventArgs e)
		{
			if (chkSplit.IsChecked == true)
			{
				ShowOperateMsg();
			}
			else
			{
				HideOperateMsg();
			}
		}

		private void lstServerGroup_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A new menu is built on each click. Adding a group and refreshing are always offered,
			// and renaming or deleting is offered only when a group is selected.
			Right_Context_Menus = new PC.Common.ContextMenuEx();
			Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Group_Add));
			Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Group_Refer));
			if (lstServerGroup.SelectedItem != null)
			{
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Group_Rename));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Group_Delete));
			}
			Right_Context_Menus.IsOpen = true;
		}

		private void dataGridServer_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			Right_Context_Menus = new PC.Common.ContextMenuEx();
			Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Add));
			// Apart from adding a server, the server actions are offered only when at least one
			// shown server is ticked.
			if (ItemSource.Any(A => A.IsChecked))
			{
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Group_Move));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Rename));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Delete));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Update));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Reset));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Manage));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Remote));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_Scan));
				Right_Context_Menus.Items.Add(getRightMenus(PC.Common.eMultiOperateType.Server_CommonSet));
			}
			Right_Context_Menus.IsOpen = true;
		}

		private void btnUseServer_Click(object sender, RoutedEventArgs e)
		{
			// The button's Tag carries the server it stands for, and clicks whose Tag is not a
			// MachineInfo are ignored.
			PC.Common.MachineInfo tmp_server = (sender as FrameworkElement).Tag as PC.Common.MachineInfo;
			if (tmp_server == null)
			{
				return;
			}
			ShowServer(tmp_server);
		}

		private List<string> getSelectMachineIds()
		{
			// Only servers in ItemSource count, so a ticked server that the current search hides
			// gives no id.
			List<string> list = (from A in ItemSource
			where A.IsChecked
			select A.newMachineId).ToList();
			if (list == null)
			{
				list = new List<string>();
			}
			return list;
		}

		private List<PC.Common.MachineInfo> getItemsByCondition()
		{
			List<PC.Common.MachineInfo> list = null;
			// With no group selected, the group id "-2" is looked for instead.
			string tmp_groupid = (tmp_cloud_main_vm.SelectGroup == null) ? "-2" : tmp_cloud_main_vm.SelectGroup.id;
			list = (from A in tmp_cloud_main_vm.ItemSource
			where A.id == tmp_groupid
			select A).FirstOrDefault().promotionMachineList.ToList();
			if (list == null)
			{
				list = new List<PC.Common.MachineInfo>();
			}
			// A condition made only of spaces leaves the list unfiltered.
			if (!string.IsNullOrEmpty(SearchCondition) && !string.IsNullOrEmpty(SearchCondition.Trim()))
			{
				// Names are lower-cased before matching, but ip and mIp are compared as they are.
				// For example, the search "web" finds a server named "Web01".
				list = (from A in list
				where A.name.ToLower().Contains(SearchCondition) || A.ip.Contains(SearchCondition) || A.mIp.Contains(SearchCondition)
				select A).ToList();
				if (list == null)
				{
					list = new List<PC.Common.MachineInfo>();
				}
				if (list.Count == 0)
				{
					return list;
				}
			}
			List<PC.Common.MachineInfo> result;
			// A list of zero or one server is returned without sorting.
			if (list.Count < 2)
			{
				result = list;
			}
			else
			{
				if (SortColumn == MultiManage.eDataGridColumnSort.Name)
				{
					if (SortDesc)
					{
						// Two separate orderby clauses become OrderBy followed by
						// OrderByDescending, and that sort is stable. Online status therefore ends
						// up as the primary key and the chosen column orders servers within each
						// status. For example, names and statuses b/1, a/0, a/1 become a/0, a/1,
						// b/1 after the name pass and a/1, b/1, a/0 after the status pass.
						list = (from A in list
						orderby A.name descending
						orderby A.onlineStatus descending
						select A).ToList();
					}
					else
					{
						list = (from A in list
						orderby A.name
						orderby A.onlineStatus descending
						select A).ToList();
					}
				}
				else
				{
					if (SortColumn == MultiManage.eDataGridColumnSort.Group)
					{
						if (SortDesc)
						{
							list = (from A in list
							orderby A.GroupID descending
							orderby A.onlineStatus descending
							select A).ToList();
						}
						else
						{
							list = (from A in list
							orderby A.GroupID
							orderby A.onlineStatus descending
							select A).ToList();
						}
					}
					else
					{
						if (SortColumn == MultiManage.eDataGridColumnSort.mIp)
						{
							if (SortDesc)
							{
								list = (from A in list
								orderby A.mIp descending
								orderby A.onlineStatus descending
								select A).ToList();
							}
							else
							{
								list = (from A in list
								orderby A.mIp
								orderby A.onlineStatus descending
								select A).ToList();
							}
						}
						else
						{
							if (SortColumn == MultiManage.eDataGridColumnSort.Ip)
							{
								if (SortDesc)
								{
									list = (from A in list
									orderby A.ip descending
									orderby A.onlineStatus descending
									select A).ToList();
								}
								else
								{
									list = (from A in list
									orderby A.ip
									orderby A.onlineStatus descending
									select A).ToList();
								}
							}
							else
							{
								if (SortColumn == MultiManage.eDataGridColumnSort.OS_Version)
								{
									if (SortDesc)
									{
										list = (from A in list
										orderby A.os_version descending
										orderby A.onlineStatus descending
										select A).ToList();
									}
									else
									{
										list = (from A in list
										orderby A.os_version
										orderby A.onlineStatus descending
										select A).ToList();
									}
								}
								else
								{
									if (SortColumn == MultiManage.eDataGridColumnSort.Server_Version)
									{
										if (SortDesc)
										{
											list = (from A in list
											orderby A.softwareVersion descending
											orderby A.onlineStatus descending
											select A).ToList();
										}
										else
										{
											list = (from A in list
											orderby A.softwareVersion
											orderby A.onlineStatus descending
											select A).ToList();
										}
									}
									else
									{
										// With no known sort column, three passes apply: GroupID,
										// then ServerOS, then online status. The result is ordered
										// by status first, then by OS, then by group id, and
										// SortDesc reverses only the group id part.
										if (SortDesc)
										{
											list = (from A in list
											orderby A.GroupID descending
											orderby A.ServerOS
											orderby A.onlineStatus descending
											select A).ToList();
										}
										else
										{
											list = (from A in list
											orderby A.GroupID
											orderby A.ServerOS
											orderby A.onlineStatus descending
											select A).ToList();
										}
									}
								}
							}
						}
					}
				}
				result = list;
			}
			return result;
		}

		private void resetBindItems()
		{
			List<PC.Common.MachineInfo> list = this.getItemsByCondition();
			if (list == null)
			{
				list = new List<PC.Common.MachineInfo>();
			}
			// Rows are replaced inside the guard so that the grid's selection events during Clear
			// and Add cannot overwrite the IsChecked flags that the servers carry.
			IsServerSelectionChangedEnable = false;
			ItemSource.Clear();
			// The same MachineInfo objects are added again, so their ticks survive a change of
			// search or sort.
			list.ForEach(delegate(PC.Common.MachineInfo A)
			{
				ItemSource.Add(A);
			});
			IsServerSelectionChangedEnable = true;
		}

		private void SetDataGridServerCheckedItem()
		{
			// Without the guard, each Add to SelectedItems would fire
			// dataGridServer_SelectionChanged on a partial selection. With three ticked servers,
			// adding the first would untick the other two before they were added.
			IsServerSelectionChangedEnable = false;
			dataGridServer.SelectedItems.Clear();
			List<PC.Common.MachineInfo> selectedMachines = ItemSource.Where(A => A.IsChecked).ToList();
			selectedMachines.ForEach(delegate(PC.Common.MachineInfo A)
			{
				dataGridServer.SelectedItems.Add(A);
			});
			SetChkAllServerValue();
			SetOtherBtnEnable();
			IsServerSelectionChangedEnable = true;
		}

		private void SetChkAllServerValue()
		{
			// The select-all box sits in the grid's header and is found by name in the visual
			// tree. If it is not found, nothing is updated.
			CheckBox CheckBox_chkAllServer = VisualTreeTool.GetChildObjects<CheckBox>(dataGridServer, typeof(CheckBox), "chkAllServer");
			if (CheckBox_chkAllServer != null)
			{
				// The box has three states: unchecked when no server is ticked (including an empty
				// grid), checked when all are ticked, and indeterminate (null) otherwise. For
				// example, 2 ticked out of 5 gives null.
				int SelectedServerNumber = ItemSource.Where(A => A.IsChecked).Count();
				if (SelectedServerNumber == 0)
				{
					CheckBox_chkAllServer.IsChecked = false;
				}
				else
				{
					if (SelectedServerNumber == ItemSource.Count)
					{
						CheckBox_chkAllServer.IsChecked = true;
					}
					else
					{
						CheckBox_chkAllServer.IsChecked = null;
					}
				}
			}
		}
	}
}
