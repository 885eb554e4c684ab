/*
 * Backs a dialog that lists ignored vulnerabilities from Source.IgnoreLeak and lets the user tick
 * items and cancel their ignored status. Checkbox clicks go through CheckItemCommand, which keeps
 * the tri-state select-all flag in step with the item ticks and re-evaluates whether cancel-ignore
 * is enabled. Cancel-ignore first asks for the engine state, then sends the checked ids through an
 * asynchronous Vulfix call. On success it removes those rows, resets the counts and raises
 * OnSourceChange. ShowMask covers the dialog while the call is pending.
 */
using GalaSoft.MvvmLight.Command;
using JRpc.Vulfix;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DormeDor.ToolBox.OptLeak
{
	public class LeakManageViewModel : DialogViewModel
	{
		private SysLeakVO source;

		public event EventHandlerEx OnSourceChange;

		public SysLeakVO Source
		{
			get
			{
				return this.source;
			}
			set
			{
				if (this.source != value)
				{
					this.source = value;
					base.RaisePropertyChanged("Source");
				}
			}
		}

		public RelayCommand<object> CheckItemCommand
		{
			get;
			private set;
		}

		public RelayCommand<object> CancelIgnoreCommand
		{
			get;
			private set;
		}

		public RelayCommand<object> NgvateWebPageCommand
		{
			get;
			private set;
		}

		public LeakManageViewModel(string machineId) : base(machineId)
		{
			// The command does not requery by itself, so a tick asks the cancel-ignore button again.
			this.CheckItemCommand = new RelayCommand<object>(delegate(object param)
			{
				this.setCheckItem(param);
				this.CancelIgnoreCommand.RaiseCanExecuteChanged();
			});
			Action<object> execute = new Action<object>(this.exec_CancelIgnore);
			// Enabled only while at least one item is ticked; this reads Source.IgnoreLeak, so
			// Source must be assigned before the command is evaluated.
			Func<object, bool> canExecute = canExecuteParam => this.Source.IgnoreLeak.SubItems.Where(A => A.IsChecked).Count<SysVulVO>() != 0;
			this.CancelIgnoreCommand = new RelayCommand<object>(execute, canExecute);
			this.NgvateWebPageCommand = new RelayCommand<object>(new Action<object>(this.exec_Navgate_WebPage));
		}

		protected override void AddToCacheList()
		{
		}

		private void setCheckItem(object param)
		{
			// Parameter "0" comes from the select-all box: its true or false value is copied to
			// every item, while null (indeterminate) changes nothing.
			if (param != null && param.ToString() == "0")
			{
				if (this.Source.IgnoreLeak.IsAllChecked == null)
				{
					return;
				}
				if (this.Source.IgnoreLeak.SubItems.Count == 0)
				{
					return;
				}
				this.Source.IgnoreLeak.SubItems.ToList().ForEach(delegate(SysVulVO A)
				{
					A.IsChecked = this.Source.IgnoreLeak.IsAllChecked.Value;
				});
				return;
			}
			else
			{
				// An item tick recomputes the header flag: none ticked gives false, all ticked
				// gives true, and anything between gives null, so 2 of 5 leaves it indeterminate.
				if (param == null || !(param is SysVulVO))
				{
					return;
				}
				if (this.Source.IgnoreLeak.SubItems.Where(A => A.IsChecked).Count<SysVulVO>() == 0)
				{
					this.Source.IgnoreLeak.IsAllChecked = false;
					return;
				}
				if (this.Source.IgnoreLeak.SubItems.Where(A => A.IsChecked).Count<SysVulVO>() == this.Source.IgnoreLeak.SubItems.Count)
				{
					this.Source.IgnoreLeak.IsAllChecked = true;
					return;
				}
				this.Source.IgnoreLeak.IsAllChecked = null;
				return;
			}
		}

		private void exec_CancelIgnore(object param)
		{
			if (this.Source.IgnoreLeak == null || this.Source.IgnoreLeak.SubItems == null || this.Source.IgnoreLeak.SubItems.Count == 0 || this.Source.IgnoreLeak.SubItems.Where(A => A.IsChecked).Count<SysVulVO>() == 0)
			{
				return;
			}
			base.ShowMask = true;
			List<SysVulVO> sub_lst_Checked = (
				from A in this.Source.IgnoreLeak.SubItems
				where A.IsChecked
				select A).ToList();
			// The same id list is passed as the ids to un-ignore and as the user parameter, so the
			// completion handler knows which rows to drop.
			List<uint> tmp_lst_sys_vul_Ids = (
				from A in sub_lst_Checked
				select A.nID).ToList<uint>();
			Helper.getCurrentState(base.hids, delegate(eVulEngineState tmp_state)
			{
				if (tmp_state == eVulEngineState.ENUM_NO_RUNNING)
				{
					base.ShowMask = false;
					PC.Common.MessageBox.Show(base.ViewBaseWin, "服务器漏洞信息异常，请重新扫描后进行操作。");
					return;
				}
				Vulfix vulfix = new Vulfix();
				vulfix.ignoreVuls_end += delegate(ECR ec, object user_param)
				{
					// The mask is lowered on both success and failure, before the result is
					// checked.
					base.ShowMask = false;
					if (!(bool)ec)
					{
						return;
					}
					// Collection changes are queued on the Dispatcher instead of being made inside
					// the completion callback.
					base.Dispatcher.BeginInvoke(new Action(delegate()
					{
						List<uint> o_tmp_lst_sys_vul_Ids = user_param as List<uint>;
						// Walks backwards so that RemoveAt does not shift rows that have not been
						// visited yet.
						for (int i = this.Source.IgnoreLeak.SubItems.Count - 1; i >= 0; i--)
						{
							if (o_tmp_lst_sys_vul_Ids.Contains(this.Source.IgnoreLeak.SubItems[i].nID))
							{
								this.Source.IgnoreLeak.SubItems.RemoveAt(i);
							}
						}
						Helper.ResetCount(this.Source.IgnoreLeak);
						if (this.OnSourceChange != null)
						{
							this.OnSourceChange(null);
						}
					}), new object[0]);
				};
				vulfix.call_ignoreVuls_async(base.hids, tmp_lst_sys_vul_Ids.ToArray<uint>(), false, tmp_lst_sys_vul_Ids);
			});
		}

		private void exec_Navgate_WebPage(object param)
		{
			if (param == null)
			{
				return;
			}
			string strUrl = param.ToString();
			if (string.IsNullOrEmpty(strUrl))
			{
				return;
			}
			Resource.OpenBrower(strUrl);
		}

		protected override void execute_Closed(object param)
		{
			// Closing always reports false as the dialog result.
			base.DialogResult = false;
		}
	}
}
