/*
 * Scans a remote machine for missing system patches through JRpc Vulfix calls, sorts the results
 * into six groups inside Source, and lets the user ignore or repair the checked items. A scan is a
 * chain of asynchronous stages: scanVul, then getSysVuls, whose batches are split into the
 * high-risk and optional groups, then installed, ignored, replaced and expired lists. Each end
 * callback posts its work to the Dispatcher and then starts the next stage. A repair copies the
 * checked items into FixedSource and repairs them one at a time, with each end callback starting
 * the next item until the queue is empty or UIState is Canceing. UIState drives the view, and the
 * stages share the tmp_lst_vuls buffer and the tmp_getSysVuls_count counter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;

using PC.Common;

using JRpc;
using JRpc.Vulfix;

namespace DormeDor.ToolBox.OptLeak
{
    public class MainViewModel : DialogViewModel
    {
        /// <summary>
        /// Passes machineId to the base dialog, then builds the commands and the empty Source
        /// groups before any command can run.
        /// </summary>
        public MainViewModel(string machineId)
            : base(machineId)
        {
            SystemLeakViewModelEx(machineId);
        }

        /// <summary>
        /// Raised after a real change of UIState. It is queued on the Dispatcher, so handlers run
        /// after the setter has returned.
        /// </summary>
        public event EventHandlerEx OnUIStateChange;

        private eUIState uiState;

        /// <summary>
        /// The setter returns early on an unchanged value, so neither PropertyChanged nor
        /// OnUIStateChange fires twice for the same state. The queued lambda reads the uiState
        /// field when it runs, not when it is queued. If the state goes Fixing then FixedCompleted
        /// before the Dispatcher runs both actions, both handler calls see FixedCompleted.
        /// </summary>
        public eUIState UIState
        {
            get { return uiState; }
            set
            {
                if (uiState == value)
                {
                    return;
                }
                uiState = value;
                RaisePropertyChanged("UIState");

                // The subscriber check happens at set time. A handler added after this point does
                // not receive the change.
                if (OnUIStateChange != null)
                {
                    Dispatcher.BeginInvoke(new Action(() => { OnUIStateChange(uiState); }));
                }
            }
        }

        private SysLeakVO source;

        /// <summary>
        /// Root object that every scan stage writes into. OpenLeakManage hands the same instance to
        /// the manager dialog, so changes made there show up here.
        /// </summary>
        public SysLeakVO Source
        {
            get { return source; }
            set
            {
                if (source == value)
                {
                    return;
                }
                source = value;
                RaisePropertyChanged("Source");
            }
        }

        private FixedSysLeakVO fixedSource;

        /// <summary>
        /// Created lazily by the first repair and reused by later repairs. Its collections are
        /// cleared at the start of each run rather than replaced.
        /// </summary>
        public FixedSysLeakVO FixedSource
        {
            get { return fixedSource; }
            set
            {
                if (fixedSource == value)
                {
                    return;
                }
                fixedSource = value;
                RaisePropertyChanged("FixedSource");
            }
        }

        public RelayCommand BeginScanCommand { get; private set; }

        public RelayCommand ResetServerCommand { get; private set; }

        /// <summary>
        /// The parameterised commands take either a group selector string ("0" high-risk, "1"
        /// optional, "2" both or recount, depending on the handler) or a single SysVulVO.
        /// </summary>
        public RelayCommand<object> OpenLeakManageCommand { get; private set; }

        public RelayCommand<object> ShowDetailCommand { get; private set; }

        public RelayCommand<object> CheckItemCommand { get; private set; }

        public RelayCommand<object> FixedItemCommand { get; private set; }

        public RelayCommand<object> CancelFixedCommand { get; private set; }

        public RelayCommand<object> IgnoreItemCommand { get; private set; }

        /// <summary>
        /// Called from the constructor. Calling it again would replace every command and the whole
        /// Source object. Only the high-risk and optional groups get a Display text and IsExpand
        /// here. SetLeakCount gives the installed, ignored and timeout groups their Display text
        /// later, and ExpiredLeak gets none here.
        /// </summary>
        public void SystemLeakViewModelEx(string machineId)
        {
            BeginScanCommand = new RelayCommand(BeginScan);
            ResetServerCommand = new RelayCommand(ResetServer);
            OpenLeakManageCommand = new RelayCommand<object>(OpenLeakManage);
            ShowDetailCommand = new RelayCommand<object>(ShowDetailView);
            CheckItemCommand = new RelayCommand<object>(setCheckItem);
            FixedItemCommand = new RelayCommand<object>(Exec_FixedItem);
            IgnoreItemCommand = new RelayCommand<object>(Exec_IgnoreItem);
            CancelFixedCommand = new RelayCommand<object>(Exec_CancelFixed);

            Source = new SysLeakVO();
            Source.HighRiskLeak = new LeakItemVO();
            Source.HighRiskLeak.Display = "高危漏洞补丁";
            Source.HighRiskLeak.IsExpand = true;
            Source.HighRiskLeak.SubItems = new ObservableCollection<SysVulVO>();
            Source.OptionalLeak = new LeakItemVO();
            Source.OptionalLeak.Display = "可选漏洞补丁";
            Source.OptionalLeak.IsExpand = true;
            Source.OptionalLeak.SubItems = new ObservableCollection<SysVulVO>();
            Source.ExpiredLeak = new LeakItemVO();
            Source.ExpiredLeak.SubItems = new ObservableCollection<SysVulVO>();
            Source.IgnoreLeak = new LeakItemVO();
            Source.IgnoreLeak.SubItems = new ObservableCollection<SysVulVO>();
            Source.InstalledLeak = new LeakItemVO();
            Source.InstalledLeak.SubItems = new ObservableCollection<SysVulVO>();
            Source.TimeoutLeak = new LeakItemVO();
            Source.TimeoutLeak.SubItems = new ObservableCollection<SysVulVO>();

            // 获取系统漏洞补丁描述
            var tmp_func_model = FuncMeunViewModel.CreateInstance(machineId);
            // The menu description for eFuncType.Opt_ServerLeak becomes the initial Source.Message
            // shown before any scan.
            var tmp_func_meun = tmp_func_model.GetMeunByType(eFuncType.Opt_ServerLeak);
            Source.Message = tmp_func_meun.FuncDesc;
        }

        /// <summary>
        /// Ignores every checked high-risk item. It returns without showing the mask when the list
        /// is null, empty or has nothing checked.
        /// </summary>
        private void IgnAllHighRiskLeak()
        {
            if (Source.HighRiskLeak.SubItems == null)
            {
                return;
            }
            if (Source.HighRiskLeak.SubItems.Count == 0)
            {
                return;
            }
            if (Source.HighRiskLeak.SubItems.Where(A => A.IsChecked).Count() == 0)
            {
                return;
            }
            ShowMask = true;

            // The IDs are captured before the asynchronous calls, so the request carries the
            // selection as it stood when the command ran.
            var tmp_lst_ids = Source.HighRiskLeak.SubItems.Where(A => A.IsChecked).Select(A => A.nID).ToList();

            // The engine state callback is posted to the Dispatcher because the code inside
            // touches bound collections and shows a message box.
            Helper.getCurrentState(this.hids, (tmp_state) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // With the engine stopped, nothing is sent. The mask is dropped and the user
                    // is asked whether to run a full rescan.
                    if (tmp_state == eVulEngineState.EVulEng_Stoped)
                    {
                        ShowMask = false;

                        ResetScan();

                        return;
                    }

                    Vulfix tmp_func = new Vulfix();
                    // The end handler is attached before the call is issued, so the completion
                    // cannot arrive before anything listens to it.
                    tmp_func.ignoreVuls_end += (ecr, user_param) =>
                    {
                        // The mask is cleared on both success and failure, before the result is
                        // checked.
                        ShowMask = false;

                        // A failed ECR leaves the list untouched, so the items stay visible and
                        // checked.
                        if (!ecr)
                        {
                            return;
                        }

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Walks backwards so that RemoveAt does not shift entries that are
                            // still to be visited. With [a✓, b, c✓], i=2 removes c, i=1 skips b,
                            // and i=0 removes a. The removal uses each item's IsChecked value at
                            // this moment, not the ID list that was sent.
                            for (int i = Source.HighRiskLeak.SubItems.Count - 1; i >= 0; i--)
                            {
                                if (Source.HighRiskLeak.SubItems[i].IsChecked)
                                {
                                    // The item is added to the ignored group before it leaves the
                                    // high-risk list, and ResetCount refreshes the group's
                                    // counters after each removal.
                                    AddIgnItem(Source.HighRiskLeak.SubItems[i]);
                                    Source.HighRiskLeak.SubItems.RemoveAt(i);
                                    Helper.ResetCount(Source.HighRiskLeak);
                                }
                            }
                        }));

                    };

                    tmp_func.call_ignoreVuls_async(this.hids, tmp_lst_ids.ToArray(), true, null);

                }));
            });
        }

        /// <summary>
        /// Same flow as IgnAllHighRiskLeak, applied to the optional group.
        /// </summary>
        private void IgnAllOptionalLeak()
        {
            if (Source.OptionalLeak.SubItems == null)
            {
                return;
            }
            if (Source.OptionalLeak.SubItems.Count == 0)
            {
                return;
            }
            if (Source.OptionalLeak.SubItems.Where(A => A.IsChecked).Count() == 0)
            {
                return;
            }
            ShowMask = true;

            // The checked optional IDs are captured before the server round-trip.
            var tmp_lst_ids = Source.OptionalLeak.SubItems.Where(A => A.IsChecked).Select(A => A.nID).ToList();

            Helper.getCurrentState(this.hids, (tmp_state) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (tmp_state == eVulEngineState.EVulEng_Stoped)
                    {
                        ShowMask = false;

                        ResetScan();

                        return;
                    }

                    Vulfix tmp_func = new Vulfix();
                    tmp_func.ignoreVuls_end += (ecr, user_param) =>
                    {
                        ShowMask = false;

                        if (!ecr)
                        {
                            return;
                        }

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Iterates backwards so that the in-place RemoveAt calls keep the
                            // remaining indices valid.
                            for (int i = Source.OptionalLeak.SubItems.Count - 1; i >= 0; i--)
                            {
                                if (Source.OptionalLeak.SubItems[i].IsChecked)
                                {
                                    AddIgnItem(Source.OptionalLeak.SubItems[i]);
                                    Source.OptionalLeak.SubItems.RemoveAt(i);
                                    Helper.ResetCount(Source.OptionalLeak);
                                }
                            }
                        }));

                    };

                    tmp_func.call_ignoreVuls_async(this.hids, tmp_lst_ids.ToArray(), true, null);

                }));
            });
        }


        /// <summary>
        /// Ignores one item with no emptiness guard. The item's nID is sent as the only ID and also
        /// as user_param, which the end handler does not use.
        /// </summary>
        private void IgnItem(SysVulVO tmp_vo)
        {
            ShowMask = true;

            Helper.getCurrentState(this.hids, (tmp_state) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (tmp_state == eVulEngineState.EVulEng_Stoped)
                    {
                        ShowMask = false;

                        ResetScan();

                        return;
                    }

                    Vulfix tmp_func = new Vulfix();
                    tmp_func.ignoreVuls_end += (ecr, user_param) =>
                    {
                        ShowMask = false;

                        if (!ecr)
                        {
                            return;
                        }

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // Searches high-risk first and returns on a match, so an nID found
                            // there is never looked up in the optional group.
                            var tmp_leakVO_h = Source.HighRiskLeak.SubItems.Where(A => A.nID == tmp_vo.nID).FirstOrDefault();

                            if (tmp_leakVO_h != null)
                            {
                                AddIgnItem(tmp_leakVO_h);

                                Source.HighRiskLeak.SubItems.Remove(tmp_leakVO_h);

                                Helper.ResetCount(Source.HighRiskLeak);

                                return;
                            }

                            // Reached only when the nID is not in the high-risk list. If it is in
                            // neither group, the server call has succeeded but nothing changes
                            // locally.
                            var tmp_leakVO_o = Source.OptionalLeak.SubItems.Where(A => A.nID == tmp_vo.nID).FirstOrDefault();

                            if (tmp_leakVO_o != null)
                            {
                                AddIgnItem(tmp_leakVO_o);

                                Source.OptionalLeak.SubItems.Remove(tmp_leakVO_o);

                                Helper.ResetCount(Source.OptionalLeak);
                            }
                        }));



                    };

                    tmp_func.call_ignoreVuls_async(this.hids, new uint[] { tmp_vo.nID }, true, tmp_vo.nID);
                }));
            });
        }

        /// <summary>
        /// The param selects the source groups: "0" takes both, "2" takes high-risk only and "1"
        /// takes optional only. Any other value copies nothing, so FixedItems ends up empty and the
        /// method returns before UIState changes.
        /// </summary>
        private void FixedAllLeak(string param)
        {
            if (FixedSource == null)
            {
                FixedSource = new FixedSysLeakVO();
            }
            if (FixedSource.FixedIds == null)
            {
                FixedSource.FixedIds = new List<UInt32>();
            }
            // Cleared on every run, so FixedSuccessCount later counts only the installs reported
            // in this run.
            FixedSource.FixedIds.Clear();
            if (FixedSource.HighRiskLeak == null)
            {
                FixedSource.HighRiskLeak = new LeakItemVO();
                // Display is copied only when the group is first created, so later changes to
                // Source's labels do not reach FixedSource.
                FixedSource.HighRiskLeak.Display = Source.HighRiskLeak.Display;
            }
            if (FixedSource.HighRiskLeak.SubItems == null)
            {
                FixedSource.HighRiskLeak.SubItems = new ObservableCollection<SysVulVO>();
            }
            FixedSource.HighRiskLeak.SubItems.Clear();
            if (FixedSource.OptionalLeak == null)
            {
                FixedSource.OptionalLeak = new LeakItemVO();
                FixedSource.OptionalLeak.Display = Source.OptionalLeak.Display;
            }
            if (FixedSource.OptionalLeak.SubItems == null)
            {
                FixedSource.OptionalLeak.SubItems = new ObservableCollection<SysVulVO>();
            }
            FixedSource.OptionalLeak.SubItems.Clear();

            if (param == "0" || param == "2")
            {
                var tmp_lst_h = Source.HighRiskLeak.SubItems.Where(A => A.IsChecked).ToList();
                // The entries are passed through Helper.CloneEx before being added. Progress
                // handlers look items up in FixedSource, so status text goes onto these entries
                // and not onto the Source list.
                tmp_lst_h.ForEach(A => FixedSource.HighRiskLeak.SubItems.Add(Helper.CloneEx(A)));
            }
            if (param == "0" || param == "1")
            {
                var tmp_lst_o = Source.OptionalLeak.SubItems.Where(A => A.IsChecked).ToList();
                tmp_lst_o.ForEach(A => FixedSource.OptionalLeak.SubItems.Add(Helper.CloneEx(A)));
            }
            if (FixedSource.FixedItems == null)
            {
                FixedSource.FixedItems = new List<SysVulVO>();
            }
            FixedSource.FixedItems.Clear();
            // FixedItems becomes the work queue, ordered by ascending LeakTimeEx, and
            // repairVuls_async consumes it from index 0. ToList replaces the list instance, so the
            // List allocated above is discarded.
            FixedSource.FixedItems.AddRange(FixedSource.HighRiskLeak.SubItems);
            FixedSource.FixedItems.AddRange(FixedSource.OptionalLeak.SubItems);
            FixedSource.FixedItems = FixedSource.FixedItems.OrderBy(A => A.LeakTimeEx).ToList();
            // With nothing checked in the chosen groups, the view stays in its current state.
            if (FixedSource.FixedItems.Count == 0)
            {
                return;
            }

            FixedAllLeakExt();
        }

        /// <summary>
        /// Starts the repair run after FixedAllLeak has filled the queue. The progress maximum is
        /// 2n+1: one step for the server check plus two per item, from the download end-or-error
        /// event and the install end-or-error event. With three items the maximum is 7, and it
        /// reaches 1 once the engine check passes.
        /// </summary>
        private void FixedAllLeakExt()
        {
            UIState = eUIState.Fixing;

            FixedSource.HighRiskLeak.IsExpand = true;
            FixedSource.OptionalLeak.IsExpand = true;
            FixedSource.Message = "正在检测服务器状态，请稍候...";
            FixedSource.FixedIndex = 0;
            // FixedCount is fixed here, while FixedItems shrinks as items start. That is why the
            // count is copied and not read from the queue later.
            FixedSource.FixedCount = FixedSource.FixedItems.Count;
            FixedSource.ProgressValue = 0;
            FixedSource.ProgressMaxValue = (FixedSource.FixedItems.Count * 2) + 1;

            Helper.getCurrentState(this.hids, (tmp_state) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // A stopped engine ends the run in the Abnormal state without a rescan prompt.
                    // The messages cleared here are Source's, not FixedSource's.
                    if (tmp_state == eVulEngineState.EVulEng_Stoped)
                    {
                        Source.Message = string.Empty;
                        Source.Message2 = string.Empty;

                        UIState = eUIState.Abnormal;

                        return;
                    }

                    // This accounts for the one extra step in ProgressMaxValue.
                    FixedSource.ProgressValue += 1;

                    repairVuls_async();
                }));
            });
        }

        /// <summary>
        /// Starts the repair of the item at the head of the queue and removes that item from the
        /// queue. When the queue is already empty, it jumps to FixedCompleted without running
        /// tmp_vulfix_repairVuls_completed.
        /// </summary>
        private void repairVuls_async()
        {
            if (FixedSource.FixedItems.Count == 0)
            {
                UIState = eUIState.FixedCompleted;

                return;
            }

            // Shows the item's position in the run. For the first of three items, FixedIndex is 0
            // and the text reads (1/3).
            FixedSource.Message = string.Format("正在修复服务器系统漏洞，请稍候({0}/{1})..."
                , (FixedSource.FixedIndex + 1).ToString()
                , FixedSource.FixedCount.ToString());

            FixedSource.Message2 = string.Format("正在修复：{0}", FixedSource.FixedItems[0].Name);

            var tmp_lst_path = new uint[] { FixedSource.FixedItems[0].nID };

            Vulfix tmp_func = new Vulfix();
            tmp_func.repairVuls += tmp_vulfix_repairVuls;
            tmp_func.repairVuls_end += tmp_vulfix_repairVuls_end;
            // The nID goes into both ID arrays and is also the user_param. tmp_setv_valfix_msg
            // parses it back from user_param to mark a failed item.
            tmp_func.call_repairVuls_async(this.hids, tmp_lst_path, tmp_lst_path, tmp_lst_path[0]);

            // The head is removed right after the call is issued. The end handler treats the
            // remaining Count as the number of items still to repair.
            FixedSource.FixedItems.RemoveAt(0);
        }

        /// <summary>
        /// Progress callback for one repair. It finds the item in FixedSource by kbid and updates
        /// its status text. Each end or error event for download and for install adds one progress
        /// step.
        /// </summary>
        private void tmp_vulfix_repairVuls(ProcessState state, ECR ec, object user_param)
        {
            if (state == null)
            {
                return;
            }

            // Find Vulfix Item
            SysVulVO tmp_vulfix = this.getVoByFixedId(state.kbid);
            if (tmp_vulfix == null)
            {
                return;
            }

            // Update vulfix state
            eVulFixStateType tmp_e = (eVulFixStateType)state.statusType;

            switch (tmp_e)
            {
                case eVulFixStateType.EVulfix_DownloadBegin:
                    {
                        tmp_vulfix.StateDesc = "正在下载";
                        break;
                    }
                case eVulFixStateType.EVulfix_DownloadProcess:
                    {
                        // Download percent is param1 divided by the patch's nPatchSize, times 100,
                        // rounded by Convert.ToInt32, which rounds halves to even. For param1=512
                        // and nPatchSize=2048 the text shows 25%. A value of 12.5 shows as 12. The
                        // size is read from the item's Tag as a SysVul.
                        tmp_vulfix.StateDesc = string.Format("正在下载 {0}%"
                            , Convert.ToInt32(Convert.ToDouble(state.param1) / Convert.ToDouble((tmp_vulfix.Tag as JRpc.Vulfix.SysVul).nPatchSize) * 100).ToString());
                        break;
                    }
                case eVulFixStateType.EVulfix_DownloadEnd:
                    {
                        tmp_vulfix.StateDesc = "正在修复";

                        FixedSource.ProgressValue += 1;
                        break;
                    }
                case eVulFixStateType.EVulfix_DownloadError:
                    {
                        tmp_vulfix.StateDesc = "下载失败";

                        FixedSource.ProgressValue += 1;
                        break;
                    }
                case eVulFixStateType.EVulfix_InstallBegin:
                    {
                        tmp_vulfix.StateDesc = "正在修复";
                        break;
                    }
                case eVulFixStateType.EVulfix_InstallEnd:
                    {
                        tmp_vulfix.StateDesc = "修复完成";

                        FixedSource.ProgressValue += 1;

                        // Only InstallEnd records success. The Contains check keeps a repeated
                        // InstallEnd from counting the same kbid twice.
                        if (!FixedSource.FixedIds.Contains((state.kbid)))
                        {
                            FixedSource.FixedIds.Add(state.kbid);
                        }
                        break;
                    }
                case eVulFixStateType.EVulfix_InstallError:
                    {
                        tmp_vulfix.StateDesc = "修复失败";

                        FixedSource.ProgressValue += 1;
                        break;
                    }
                // A user-initiated install start does not change the status text or the progress.
                case eVulFixStateType.EVulfix_InstallBeginUser:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Runs when one item's repair finishes. A failure marks that item through its user_param.
        /// Cancellation is checked only here, so the item in progress always runs to its end and
        /// cancelling takes effect between items.
        /// </summary>
        private void tmp_vulfix_repairVuls_end(ECR ecr, object user_param)
        {
            if (!ecr)
            {
                this.tmp_setv_valfix_msg(user_param);
            }

            if (UIState == eUIState.Canceing)
            {
                this.Dispatcher.BeginInvoke(new Action(() => { tmp_vulfix_repairVuls_completed(); }));
                return;
            }

            // Items remain, so the index advances before the next start and the message numbering
            // follows the item being repaired.
            if (FixedSource.FixedItems.Count > 0)
            {
                FixedSource.FixedIndex += 1;

                repairVuls_async();

                return;
            }

            // The bar is forced to full on normal completion because skipped events, such as a
            // download error followed by no install event, can leave it short.
            FixedSource.ProgressValue = FixedSource.ProgressMaxValue;

            this.Dispatcher.BeginInvoke(new Action(() => { tmp_vulfix_repairVuls_completed(); }));
        }

        /// <summary>
        /// Marks an item as failed, using the user_param from the repair call. Null, empty or
        /// non-numeric values, and IDs not found in FixedSource, do nothing. FixedIds is not
        /// touched, so the item already counts as failed in the totals.
        /// </summary>
        private void tmp_setv_valfix_msg(object param)
        {
            if (param == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            var tmp_str = param.ToString();

            if (string.IsNullOrEmpty(tmp_str))
            {
                return;
            }

            UInt32 kbid = 0;
            if (!UInt32.TryParse(tmp_str, out kbid))
            {
                return;
            }

            var tmp_vulfix = this.getVoByFixedId(kbid);
            if (tmp_vulfix == null)
            {
                return;
            }

            tmp_vulfix.StateDesc = "修复失败";
        }

        /// <summary>
        /// Finishes a repair run on the Dispatcher. FixedFailedCount is FixedCount minus the number
        /// of installed IDs, so items never started after a cancel count as failed. With five
        /// queued, three installed and a cancel, it shows 3 succeeded and 2 failed.
        /// </summary>
        private void tmp_vulfix_repairVuls_completed()
        {
            FixedSource.ProgressValue = FixedSource.ProgressMaxValue;

            FixedSource.FixedSuccessCount = FixedSource.FixedIds.Count;
            FixedSource.FixedFailedCount = FixedSource.FixedCount - FixedSource.FixedSuccessCount;

            if (FixedSource.FixedIds.Count > 0)
            {
                SysVulVO tmp_ins = null;

                // Walks high-risk backwards, removing each repaired item and adding a converted
                // copy of its Tag to the installed group. Removing in place is why the loop runs
                // from the end.
                for (int i = Source.HighRiskLeak.SubItems.Count - 1; i >= 0; i--)
                {
                    tmp_ins = null;

                    if (FixedSource.FixedIds.Contains(Source.HighRiskLeak.SubItems[i].nID))
                    {
                        tmp_ins = Helper.ConvertEx(Source.HighRiskLeak.SubItems[i].Tag as JRpc.Vulfix.SysVul);

                        Source.HighRiskLeak.SubItems.RemoveAt(i);
                    }

                    if (tmp_ins != null)
                    {
                        Source.InstalledLeak.SubItems.Add(tmp_ins);

                        Helper.ResetCount(Source.InstalledLeak);
                    }
                }

                tmp_ins = null;

                // Same move for the optional group, so items repaired from either group end up in
                // InstalledLeak.
                for (int i = Source.OptionalLeak.SubItems.Count - 1; i >= 0; i--)
                {
                    tmp_ins = null;

                    if (FixedSource.FixedIds.Contains(Source.OptionalLeak.SubItems[i].nID))
                    {
                        tmp_ins = Helper.ConvertEx(Source.OptionalLeak.SubItems[i].Tag as JRpc.Vulfix.SysVul);

                        Source.OptionalLeak.SubItems.RemoveAt(i);
                    }

                    if (tmp_ins != null)
                    {
                        Source.InstalledLeak.SubItems.Add(tmp_ins);

                        Helper.ResetCount(Source.InstalledLeak);
                    }
                }
            }

            // After a run, all remaining high-risk items are checked and expanded, and all
            // optional items are unchecked and collapsed, matching the defaults after a scan.
            Source.HighRiskLeak.IsExpand = true;
            Source.HighRiskLeak.IsAllChecked = true;
            Source.HighRiskLeak.SubItems.ToList().ForEach(A => A.IsChecked = true);
            Helper.ResetCount(Source.HighRiskLeak);

            Source.OptionalLeak.IsExpand = false;
            Source.OptionalLeak.IsAllChecked = false;
            Source.OptionalLeak.SubItems.ToList().ForEach(A => A.IsChecked = false);
            Helper.ResetCount(Source.OptionalLeak);

            SetLeakCount();

            // UIState still holds Canceing here, so the final state shows whether the run was
            // cancelled or completed.
            if (UIState == eUIState.Canceing)
            {
                Source.Message = "";

                UIState = eUIState.CanceCompleted;
            }
            else
            {
                UIState = eUIState.FixedCompleted;
            }
        }

        /// <summary>
        /// First stage of the scan chain. On success its end handler starts call_getSysVuls_async.
        /// A null user_param is passed.
        /// </summary>
        private void call_scanVul_async()
        {
            Source.Message = "正在扫描系统漏洞，请稍候...";
            Source.Message2 = "正在扫描：服务器状态...";

            var tmp_func = new JRpc.Vulfix.Vulfix();
            tmp_func.scanVul_end += tmp_vulfix_scanVul_end;
            tmp_func.call_scanVul_async(this.hids, null);
        }

        /// <summary>
        /// A failed scan shows the error description in both message lines, sets Abnormal and stops
        /// the chain, so later stages never run.
        /// </summary>
        private void tmp_vulfix_scanVul_end(ECR ec, object user_param)
        {
            if (!ec)
            {
                Source.Message = ec.Desc();
                Source.Message2 = ec.Desc();

                UIState = eUIState.Abnormal;

                return;
            }

            call_getSysVuls_async();
        }

        // 获取系统补丁列表
        int tmp_getSysVuls_count = 0;

        /// <summary>
        /// Resets the counter that tracks queued display calls, then requests the patch list. Each
        /// batch adds 2, one for each of the two posted display calls, and each display call
        /// subtracts 1 on every path, so the count returns to 0 once every posted batch has been
        /// shown.
        /// </summary>
        private void call_getSysVuls_async()
        {
            tmp_getSysVuls_count = 0;

            Source.Message = "正在扫描：系统补丁列表...";
            Source.Message2 = string.Empty;

            var tmp_func = new JRpc.Vulfix.Vulfix();
            tmp_func.getSysVuls += tmp_vulfix_getSysVuls;
            tmp_func.getSysVuls_end += tmp_vulfix_getSysVuls_end;
            tmp_func.call_getSysVuls_async(this.hids, null);
        }

        /// <summary>
        /// Batch callback for the patch list. Null or empty batches are ignored and leave the
        /// counter untouched. Message2 shows each name in turn, so the last name in the batch stays
        /// visible.
        /// </summary>
        private void tmp_vulfix_getSysVuls(JRpc.Vulfix.SysVul[] sysVuls, ECR ec, object user_param)
        {
            if (sysVuls == null)
            {
                return;
            }

            if (sysVuls.Length == 0)
            {
                return;
            }

            var tmp_lst_vos = new List<SysVulVO>();

            sysVuls.ToList().ForEach(A =>
            {
                Source.Message2 = string.Format("正在扫描：{0}...", A.strName);

                tmp_lst_vos.Add(Helper.ConvertEx(A));
            });

            // The counter is raised before either display call is posted, so it cannot drop to
            // zero while a batch is still queued.
            tmp_getSysVuls_count += 2;

            // 显示需要修复的补丁
            this.Dispatcher.BeginInvoke(
                new SysVulDelegate(tmp_vulfix_showSysVuls),
                new object[] { tmp_lst_vos.Where(A => A.IsChecked).ToList() });

            // 显示不需要修复的补丁
            this.Dispatcher.BeginInvoke(new SysVulDelegate(tmp_vulfix_showSysVuls2),
                new object[] { tmp_lst_vos.Where(A => !A.IsChecked).ToList() });
        }

        /// <summary>
        /// Inserts each item before the first existing entry with a greater LeakTimeEx, or at the
        /// front when none is greater. With times [1,3,5], a new 4 goes to index 2, giving
        /// [1,3,4,5], and a new 6 goes to index 0, giving [6,1,3,5]. The final sort in the expired
        /// stage reorders the list anyway.
        /// </summary>
        private void tmp_vulfix_showSysVuls(List<SysVulVO> para)
        {
            // Every exit path decrements the counter once, balancing the +2 in the batch handler.
            if (para == null)
            {
                tmp_getSysVuls_count--;
                return;
            }

            if (para.Count == 0)
            {
                tmp_getSysVuls_count--;
                return;
            }

            para.ToList().ForEach(A =>
            {
                if (Source.HighRiskLeak.SubItems.Count == 0)
                {
                    Source.HighRiskLeak.SubItems.Add(A);
                }
                else
                {
                    // 按漏洞时间排序
                    int tmp_index = Source.HighRiskLeak.SubItems.ToList().FindIndex(U => U.LeakTimeEx > A.LeakTimeEx);
                    tmp_index = tmp_index < 0 ? 0 : tmp_index;

                    Source.HighRiskLeak.SubItems.Insert(tmp_index, A);
                }

                Helper.ResetCount(Source.HighRiskLeak);
            });

            tmp_getSysVuls_count--;
        }

        /// <summary>
        /// Same insertion and counting for the optional group.
        /// </summary>
        private void tmp_vulfix_showSysVuls2(List<SysVulVO> para)
        {
            if (para == null)
            {
                tmp_getSysVuls_count--;
                return;
            }

            if (para.Count == 0)
            {
                tmp_getSysVuls_count--;
                return;
            }

            para.ToList().ForEach(A =>
            {
                if (Source.OptionalLeak.SubItems.Count == 0)
                {
                    Source.OptionalLeak.SubItems.Add(A);
                }
                else
                {
                    // 按漏洞时间排序
                    int tmp_index = Source.OptionalLeak.SubItems.ToList().FindIndex(U => U.LeakTimeEx > A.LeakTimeEx);
                    tmp_index = tmp_index < 0 ? 0 : tmp_index;

                    Source.OptionalLeak.SubItems.Insert(tmp_index, A);
                }

                Helper.ResetCount(Source.OptionalLeak);
            });

            tmp_getSysVuls_count--;
        }

        /// <summary>
        /// Runs whatever the ec result is. It hands Resource.RunWorkerAsync a polling action that
        /// sleeps one second at a time until the counter is at or below zero, and a follow-up
        /// action that posts the installed-patch stage onto the Dispatcher.
        /// </summary>
        private void tmp_vulfix_getSysVuls_end(ECR ec, object user_param)
        {
            var tmp_action = new Action(() =>
            {
                while (true)
                {
                    if (tmp_getSysVuls_count <= 0)
                    {
                        return;
                    }

                    System.Threading.Thread.Sleep(1000);
                }
            });

            var tmp_action1 = new Action(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    call_getInstalledVuls_async();
                }));
            });

            Resource.RunWorkerAsync(tmp_action, tmp_action1);
        }

        // 获取 已安装补丁
        private List<SysVulVO> tmp_lst_vuls = null;

        /// <summary>
        /// Starts the installed-patch stage. tmp_lst_vuls is one buffer shared by four stages in
        /// turn: each start replaces it, the batch handler appends to it, and the end handler
        /// copies it into its group. Each end handler copies the buffer before starting the next
        /// stage, which replaces it.
        /// </summary>
        private void call_getInstalledVuls_async()
        {
            tmp_lst_vuls = new List<SysVulVO>();

            Source.Message2 = "正在扫描：已安装补丁...";

            var tmp_func = new Vulfix();
            tmp_func.getInstalledVuls += tmp_vulfix_getInstalledVuls;
            tmp_func.getInstalledVuls_end += tmp_vulfix_getInstalledVuls_end;
            tmp_func.call_getInstalledVuls_async(this.hids, null);
        }

        /// <summary>
        /// Null or empty batches add nothing, so an empty result ends with an empty installed
        /// group.
        /// </summary>
        private void tmp_vulfix_getInstalledVuls(JRpc.Vulfix.InstalledVul[] sysVuls, ECR ec, object user_param)
        {
            if (sysVuls == null)
            {
                return;
            }
            if (sysVuls.Length == 0)
            {
                return;
            }

            sysVuls.ToList().ForEach(A =>
            {
                tmp_lst_vuls.Add(Helper.ConvertEx(A));
            });
        }

        /// <summary>
        /// Sorts by LeakTime newest first and appends to InstalledLeak. BeginScan cleared that
        /// group, so items from an earlier scan are not repeated. The ignored-patch stage starts
        /// only after this copy.
        /// </summary>
        private void tmp_vulfix_getInstalledVuls_end(ECR ec, object user_param)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tmp_lst_vuls = tmp_lst_vuls.OrderByDescending(A => A.LeakTime).ToList();
                tmp_lst_vuls.ForEach(A =>
                {
                    Source.InstalledLeak.SubItems.Add(A);
                });
                Helper.ResetCount(Source.InstalledLeak);

                SetLeakCount();

                call_getIgnoredVuls_async();
            }));
        }

        // 获取 已忽略
        private void call_getIgnoredVuls_async()
        {
            // Starts the ignored-patch stage. Replacing the buffer here discards the installed
            // items, which were already copied.
            tmp_lst_vuls = new List<SysVulVO>();

            Source.Message2 = "正在扫描：已忽略补丁...";

            var tmp_func = new Vulfix();
            tmp_func.getIgnoredVuls += tmp_vulfix_getIgnoredVuls;
            tmp_func.getIgnoredVuls_end += tmp_vulfix_getIgnoredVuls_end;
            tmp_func.call_getIgnoredVuls_async(this.hids, null);
        }

        private void tmp_vulfix_getIgnoredVuls(JRpc.Vulfix.SysVul[] sysVuls, ECR ec, object user_param)
        {
            if (sysVuls == null)
            {
                return;
            }
            if (sysVuls.Length == 0)
            {
                return;
            }

            sysVuls.ToList().ForEach(A =>
            {
                tmp_lst_vuls.Add(Helper.ConvertEx(A));
            });
        }

        /// <summary>
        /// Ignored items are shown unchecked with the group header unchecked, then the
        /// replaced-patch stage starts.
        /// </summary>
        private void tmp_vulfix_getIgnoredVuls_end(ECR ec, object user_param)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tmp_lst_vuls = tmp_lst_vuls.OrderByDescending(A => A.LeakTime).ToList();
                tmp_lst_vuls.ForEach(A =>
                {
                    A.IsChecked = false;
                    
                    Source.IgnoreLeak.SubItems.Add(A);
                });
                Source.IgnoreLeak.IsAllChecked = false;
                Helper.ResetCount(Source.IgnoreLeak);

                SetLeakCount();

                call_getReplacedVuls_async();
            }));
        }

        private void call_getReplacedVuls_async()
        {
            // The replaced-patch results fill TimeoutLeak, not ExpiredLeak.
            tmp_lst_vuls = new List<SysVulVO>();

            Source.Message2 = "正在扫描：已过期补丁...";

            var tmp_func = new Vulfix();
            tmp_func.getReplacedVuls += tmp_vulfix_getReplacedVuls;
            tmp_func.getReplacedVuls_end += tmp_vulfix_getReplacedVuls_end;
            tmp_func.call_getReplacedVuls_async(this.hids, null);
        }

        private void tmp_vulfix_getReplacedVuls(JRpc.Vulfix.ReplacedVul[] sysVuls, ECR ec, object user_param)
        {
            if (sysVuls == null)
            {
                return;
            }
            if (sysVuls.Length == 0)
            {
                return;
            }

            sysVuls.ToList().ForEach(A =>
            {
                tmp_lst_vuls.Add(Helper.ConvertEx(A));
            });
        }

        /// <summary>
        /// Sorts the replaced patches newest first into TimeoutLeak, refreshes the counts, then
        /// starts the last stage.
        /// </summary>
        private void tmp_vulfix_getReplacedVuls_end(ECR ec, object user_param)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tmp_lst_vuls = tmp_lst_vuls.OrderByDescending(A => A.LeakTime).ToList();
                tmp_lst_vuls.ForEach(A =>
                {
                    Source.TimeoutLeak.SubItems.Add(A);
                });
                Helper.ResetCount(Source.TimeoutLeak);

                SetLeakCount();

                call_getExpiredVuls_async();
            }));
        }

        private void call_getExpiredVuls_async()
        {
            // Last list stage. Its results go to ExpiredLeak.
            tmp_lst_vuls = new List<SysVulVO>();

            Source.Message2 = "正在扫描：已屏蔽补丁...";

            var tmp_func = new Vulfix();
            tmp_func.getExpiredVuls += tmp_vulfix_getExpiredVuls;
            tmp_func.getExpiredVuls_end += tmp_vulfix_getExpiredVuls_end;
            tmp_func.call_getExpiredVuls_async(this.hids, null);
        }

        private void tmp_vulfix_getExpiredVuls(JRpc.Vulfix.SysVul[] sysVuls, ECR ec, object user_param)
        {
            if (sysVuls == null)
            {
                return;
            }
            if (sysVuls.Length == 0)
            {
                return;
            }

            sysVuls.ToList().ForEach(A =>
            {
                tmp_lst_vuls.Add(Helper.ConvertEx(A));
            });
        }

        /// <summary>
        /// Fills ExpiredLeak, then rebuilds the high-risk and optional lists sorted by LeakTime
        /// newest first, replacing the insertion order built during the scan. Only after that does
        /// the state become ScanCompleted.
        /// </summary>
        private void tmp_vulfix_getExpiredVuls_end(ECR ec, object user_param)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tmp_lst_vuls = tmp_lst_vuls.OrderByDescending(A => A.LeakTime).ToList();
                tmp_lst_vuls.ForEach(A =>
                {
                    Source.ExpiredLeak.SubItems.Add(A);
                });
                Helper.ResetCount(Source.ExpiredLeak);

                // SetLeakCount relabels the installed, ignored and timeout groups. ExpiredLeak's
                // Display is not set by it.
                SetLeakCount();

                // Sort
                var tmp_lst_h = Source.HighRiskLeak.SubItems.ToList();
                tmp_lst_h = tmp_lst_h.OrderByDescending(A => A.LeakTime).ToList();
                Source.HighRiskLeak.IsExpand = true;
                Source.HighRiskLeak.SubItems.Clear();
                tmp_lst_h.ForEach(A =>
                {
                    Source.HighRiskLeak.SubItems.Add(A);
                });

                var tmp_lst_o = Source.OptionalLeak.SubItems.ToList();
                tmp_lst_o = tmp_lst_o.OrderByDescending(A => A.LeakTime).ToList();
                Source.OptionalLeak.SubItems.Clear();
                tmp_lst_o.ForEach(A =>
                {
                    Source.OptionalLeak.SubItems.Add(A);
                });
                Source.OptionalLeak.IsExpand = false;

                UIState = eUIState.ScanCompleted;
            }));
        }

        /// <summary>
        /// Clears all six groups, so a rescan never mixes in old results, and sets Scaning before
        /// the chain starts. Only the two main groups are recounted here. The others are recounted
        /// as their stages finish.
        /// </summary>
        private void BeginScan()
        {
            Source.HighRiskLeak.SubItems.Clear();
            Helper.ResetCount(Source.HighRiskLeak);

            Source.OptionalLeak.SubItems.Clear();
            Helper.ResetCount(Source.OptionalLeak);

            Source.ExpiredLeak.SubItems.Clear();
            Source.IgnoreLeak.SubItems.Clear();
            Source.InstalledLeak.SubItems.Clear();
            Source.TimeoutLeak.SubItems.Clear();

            UIState = eUIState.Scaning;

            call_scanVul_async();
        }

        #region 事件处理

        /// <summary>
        /// A numeric param picks the manager's tab, and null, empty or non-numeric values open tab
        /// 0. The manager gets this same Source instance. Its OnSourceChange event refreshes the
        /// group labels here on the Dispatcher.
        /// </summary>
        private void OpenLeakManage(object param)
        {
            // 如果为NULL，打开默认标签
            int tmp_TabIndex = 0;

            // 如果不为NULL，选择打开的标签
            if (param != null && !string.IsNullOrEmpty(param.ToString()))
            {
                if (!int.TryParse(param.ToString(), out tmp_TabIndex))
                {
                    tmp_TabIndex = 0;
                }
            }

            // 打开漏洞管理器(同时向管理器传递集合)
            LeakManageViewModel tmp_view_mod = new LeakManageViewModel(base.MachineId);
            tmp_view_mod.Source = this.Source;
            tmp_view_mod.OnSourceChange += new EventHandlerEx((object e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    SetLeakCount();
                }));
            }); // 数据变更通知

            LeakManageUI tmp_view = new LeakManageUI();
            tmp_view.ControlIndex = tmp_TabIndex;
            DialogHelper.ShowSubDialog(tmp_view, "补丁管理器", tmp_view_mod, base.ViewBaseWin, false);
        }

        /// <summary>
        /// "0" and "1" push the header's tri-state value down to every item of the high-risk or
        /// optional group. A null (mixed) header changes nothing. "2" recomputes both headers from
        /// their items.
        /// </summary>
        private void setCheckItem(object param)
        {
            if (param != null && param.ToString() == "0")
            {
                if (!Source.HighRiskLeak.IsAllChecked.HasValue)
                {
                    return;
                }

                var tmp_lst = Source.HighRiskLeak.SubItems.ToList();
                tmp_lst.ForEach(A => A.IsChecked = Source.HighRiskLeak.IsAllChecked.Value);

                Helper.ResetCount(Source.HighRiskLeak);

                return;
            }
            if (param != null && param.ToString() == "1")
            {
                if (!Source.OptionalLeak.IsAllChecked.HasValue)
                {
                    return;
                }

                var tmp_lst = Source.OptionalLeak.SubItems.ToList();
                tmp_lst.ForEach(A => A.IsChecked = Source.OptionalLeak.IsAllChecked.Value);

                Helper.ResetCount(Source.OptionalLeak);

                return;
            }
            if (param != null && param.ToString() == "2")
            {
                // No items checked gives false, all items checked gives true, and some gives null.
                // With 2 of 5 checked the header becomes null. An empty list matches the first
                // branch and gives false.
                if (Source.HighRiskLeak.SubItems.Where(A => A.IsChecked).Count() == 0)
                {
                    Source.HighRiskLeak.IsAllChecked = false;
                }
                else if (Source.HighRiskLeak.SubItems.Where(A => A.IsChecked).Count() == Source.HighRiskLeak.SubItems.Count)
                {
                    Source.HighRiskLeak.IsAllChecked = true;
                }
                else
                {
                    Source.HighRiskLeak.IsAllChecked = null;
                }

                Helper.ResetCount(Source.HighRiskLeak);

                if (Source.OptionalLeak.SubItems.Where(A => A.IsChecked).Count() == 0)
                {
                    Source.OptionalLeak.IsAllChecked = false;
                }
                else if (Source.OptionalLeak.SubItems.Where(A => A.IsChecked).Count() == Source.OptionalLeak.SubItems.Count)
                {
                    Source.OptionalLeak.IsAllChecked = true;
                }
                else
                {
                    Source.OptionalLeak.IsAllChecked = null;
                }

                Helper.ResetCount(Source.OptionalLeak);

                return;
            }
        }

        /// <summary>
        /// Only a SysVulVO opens the detail dialog. The item itself becomes the DataContext, so
        /// edits in the dialog reach the list entry.
        /// </summary>
        private void ShowDetailView(object param)
        {
            if (param == null || !(param is SysVulVO))
            {
                return;
            }

            LeakDetailUI tmp_view = new LeakDetailUI();
            tmp_view.DataContext = param as SysVulVO;
            DialogHelper.ShowSubDialog(tmp_view, "漏洞补丁详情", base.ViewBaseWin, false);
        }

        /// <summary>
        /// Null or empty params are dropped. Any other string goes to FixedAllLeak, which acts only
        /// on "0", "1" or "2".
        /// </summary>
        private void Exec_FixedItem(object param)
        {
            if (param == null || string.IsNullOrEmpty(param.ToString()))
            {
                return;
            }

            FixedAllLeak(param.ToString());
        }

        /// <summary>
        /// The group selectors are checked before the type test, so "0" and "1" ignore a whole
        /// group and a SysVulVO ignores just that item.
        /// </summary>
        private void Exec_IgnoreItem(object param)
        {
            if (param == null)
            {
                return;
            }

            if (param.ToString() == "0")
            {
                IgnAllHighRiskLeak();

                return;
            }

            if (param.ToString() == "1")
            {
                IgnAllOptionalLeak();

                return;
            }

            if (param is SysVulVO)
            {
                IgnItem(param as SysVulVO);
            }
        }

        /// <summary>
        /// Cancel only sets the Canceing state after confirmation. The repair in progress
        /// continues, and repairVuls_end stops the queue when that item finishes.
        /// </summary>
        private void Exec_CancelFixed(object param)
        {
            var tmp_mab = PC.Common.MessageBox.Show(base.ViewBaseWin, "服务器系统漏洞正在修复中，是否确认需要取消？", MessageBoxButton.OKCancel);
            if (tmp_mab == MessageBoxResult.Cancel)
            {
                return;
            }

            UIState = eUIState.Canceing;

            FixedSource.Message = "正在取消漏洞修复...";
            FixedSource.Message2 = string.Empty;
        }

        /// <summary>
        /// Does nothing if no ServerFilterViewModel instance exists for this machine. After
        /// confirmation, the mask stays up until ResetSystem's callback runs, and the callback's
        /// flag is ignored.
        /// </summary>
        private void ResetServer()
        {
            ServerFilterViewModel tmp_server_model = ServerFilterViewModel.CreateInstance(MachineId);
            if (tmp_server_model == null)
            {
                return;
            }

            var tmp_flg = PC.Common.MessageBox.Show(base.ViewBaseWin, "您是否确定需要重启服务器？", MessageBoxButton.OKCancel);
            if (tmp_flg == MessageBoxResult.Cancel)
            {
                return;
            }

            ShowMask = true;

            tmp_server_model.ResetSystem(tmp_flag => { ShowMask = false; });
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// Refreshes the counters and sets the label text of the installed, ignored and timeout
        /// groups from their current item counts.
        /// </summary>
        private void SetLeakCount()
        {
            Helper.ResetCount(Source.InstalledLeak);
            Source.InstalledLeak.Display = string.Format("已安装({0}个)", Source.InstalledLeak.SubItems.Count);

            Helper.ResetCount(Source.IgnoreLeak);
            Source.IgnoreLeak.Display = string.Format("已忽略({0}个)", Source.IgnoreLeak.SubItems.Count);

            Helper.ResetCount(Source.TimeoutLeak);
            Source.TimeoutLeak.Display = string.Format("已过期({0}个)", Source.TimeoutLeak.SubItems.Count);
        }

        /// <summary>
        /// Used when the engine reports it has stopped. Confirming starts a full BeginScan, which
        /// clears every group. Cancelling leaves the lists as they are.
        /// </summary>
        private void ResetScan()
        {
            var tmp_mab = PC.Common.MessageBox.Show(base.ViewBaseWin, "服务器漏洞信息异常，需要重新扫描，是否立即进行扫描？", MessageBoxButton.OKCancel);
            if (tmp_mab == MessageBoxResult.Cancel)
            {
                return;
            }

            BeginScan();
        }

        /// <summary>
        /// The entry goes through Helper.CloneEx, and the result is unchecked before it joins the
        /// ignored group, so the ignored group never starts with a checked item. The labels are
        /// then refreshed.
        /// </summary>
        private void AddIgnItem(SysVulVO tmp_leakVO)
        {
            if (tmp_leakVO == null)
            {
                return;
            }

            tmp_leakVO = Helper.CloneEx(tmp_leakVO);

            tmp_leakVO.IsChecked = false;

            Source.IgnoreLeak.SubItems.Add(tmp_leakVO);

            Helper.ResetCount(Source.IgnoreLeak);

            SetLeakCount();
        }

        /// <summary>
        /// Looks up an item by nID in FixedSource, high-risk first, so progress and failure updates
        /// land on the entries shown during repair. It returns null when the nID is in neither
        /// group.
        /// </summary>
        private SysVulVO getVoByFixedId(UInt32 id)
        {
            var tmp_lstVO_h = FixedSource.HighRiskLeak.SubItems.Where(A => A.nID == id).FirstOrDefault();
            if (tmp_lstVO_h != null)
            {
                return tmp_lstVO_h;
            }

            var tmp_lstVO_o = FixedSource.OptionalLeak.SubItems.Where(A => A.nID == id).FirstOrDefault();
            if (tmp_lstVO_o != null)
            {
                return tmp_lstVO_o;
            }

            return null;
        }

        /// <summary>
        /// Same lookup against Source's high-risk and optional groups. The first match wins.
        /// </summary>
        private SysVulVO getVoById(UInt32 id)
        {
            var tmp_lstVO_h = Source.HighRiskLeak.SubItems.Where(A => A.nID == id).FirstOrDefault();
            if (tmp_lstVO_h != null)
            {
                return tmp_lstVO_h;
            }

            var tmp_lstVO_o = Source.OptionalLeak.SubItems.Where(A => A.nID == id).FirstOrDefault();
            if (tmp_lstVO_o != null)
            {
                return tmp_lstVO_o;
            }

            return null;
        }

        #endregion
    }
}
