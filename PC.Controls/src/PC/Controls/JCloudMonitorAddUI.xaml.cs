/*
 * Dialog content for choosing servers and monitor types, which it turns into CloudMonitorVO items.
 * On the first Loaded it fills the type list from CloudMonitorViewModel. The server button opens a
 * selection sub-dialog and rebuilds ItemServers from its result. Each change in servers or checked
 * types decides again whether submit is enabled. Submit builds one item per server for each
 * checked type into MonitorItems and closes with true; cancel closes with false and leaves
 * MonitorItems as it was.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PC.Controls
{
	/// <summary>
	/// 云监控添加界面
	/// 20160424
	/// </summary>
	public partial class JCloudMonitorAddUI : UserControl
	{
		bool isInit = false;
		Window baseWin;
		List<CheckIntKeyValue> ItemTypes { get; set; }
		List<ListBoxItemExVO> ItemServers { get; set; }
		public List<CloudMonitorVO> MonitorItems { get; private set; }

		/// <summary>
		/// 云监控添加界面
		/// 20160424
		/// </summary>
		public JCloudMonitorAddUI()
		{
			this.InitializeComponent();
			this.Loaded += JCloudMonitorAddUI_Loaded;
		}

		private void JCloudMonitorAddUI_Loaded(object sender, RoutedEventArgs e)
		{
			if (isInit)
				return;
			isInit = true;

			// baseWin is the owner window passed to the server selection sub-dialog.
			this.baseWin = Resource.GetWindow(this);

			CloudMonitorViewModel monitor_vm = CloudMonitorViewModel.CreateInstance();
			this.ItemTypes = monitor_vm.GetTypes();
			lstMonitorType.ItemsSource = null;
			lstMonitorType.ItemsSource = ItemTypes;
		}

		private void btnSelectServer_Click(object sender, RoutedEventArgs e)
		{
			if (this.ItemServers == null)
				ItemServers = new List<ListBoxItemExVO>();
			// The machines already chosen are passed to the dialog; before the first selection
			// this list is empty.
			JOnLineServerSelect ctl = new JOnLineServerSelect(this.ItemServers.Select(A => { return A.tag as MachineInfo; }).ToList());
			bool? result = DialogHelper.ShowSubDialog(ctl, "服务器选择", this.baseWin, false);
			// A null or false dialog result keeps the previous selection untouched.
			if (result == null || result.Value == false)
				return;

			ItemServers.Clear();
			// Only dialog entries whose IsExpanded is true count as chosen. Their Tag holds the
			// MachineInfo.
			List<MachineInfo> machines = ctl.ItemSource.Where(A => { return A.IsExpanded; }).Select(A => { return A.Tag as MachineInfo; }).ToList();
			machines.ForEach(A =>
				{
					ItemServers.Add(new ListBoxItemExVO { item = A.name, type = eColumnType.MainText, tag = A });
				});
			// With three servers chosen the label reads "已选择3台"; with none it is cleared and
			// collapsed.
			if (ItemServers.Count == 0)
			{
				txtDesc.Text = string.Empty;
				txtDesc.Visibility = Visibility.Collapsed;
			}
			else
			{
				txtDesc.Text = string.Format("已选择{0}台", ItemServers.Count);
				txtDesc.Visibility = Visibility.Visible;
			}

			// ItemsSource is set to null first because the same list instance is assigned back,
			// and the list must rebind to show the new contents.
			lstServer.ItemsSource = null;
			lstServer.ItemsSource = ItemServers;
			setSaveButtonEnable();
		}

		private void chkTypeItem_Click(object sender, RoutedEventArgs e)
		{
			setSaveButtonEnable();
		}

		private void btnSubmit_Click(object sender, RoutedEventArgs e)
		{
			this.MonitorItems = new List<CloudMonitorVO>();
			// Tags that are not MachineInfo become null and are removed. For example, 2 servers
			// with 3 checked types give 6 items, each holding a JsonHelper.JsonCopy of its machine
			// as Server.
			List<MachineInfo> Machines = this.ItemServers.Select(A => { return A.tag as MachineInfo; }).ToList();
			Machines.RemoveAll(A => { return A == null; });
			foreach (MachineInfo machine in Machines)
			{
				foreach (CheckIntKeyValue type in this.ItemTypes)
				{
					if (type.IsChecked)
					{
						this.MonitorItems.Add(new CloudMonitorVO
						{
							MachineId = machine.newMachineId,
							Server = JsonHelper.JsonCopy<MachineInfo>(machine),
							MonitorType = (eCloudMonitorType)((IntKeyValue)type).Value
						});
					}
				}
			}
			JElementHelper.Close(this, true);
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			JElementHelper.Close(this, false);
		}

		#region ===========方法==============

		/// <summary>
		/// 设定保存按钮状态
		/// </summary>
		void setSaveButtonEnable()
		{
			// Submit is enabled only when at least one server is chosen and at least one type is
			// checked. For example, 2 servers with no checked type leaves it disabled.
			if (ItemTypes == null || ItemServers == null || ItemServers.Count == 0)
			{
				btnSubmit.IsEnabled = false;
				return;
			}
			if (this.ItemTypes.Where(A => { return A.IsChecked; }).Count() == 0)
			{
				btnSubmit.IsEnabled = false;
				return;
			}
			btnSubmit.IsEnabled = true;
			return;
		}
		#endregion
	}
}
