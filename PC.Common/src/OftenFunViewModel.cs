/*
 * Builds the shortcut list for a machine's frequently-used function panel. CreateInstance returns
 * a view model the base class already holds for the machine, or constructs a new one, and
 * construction fills FuncMenus once through setFuncByOften. That method first collects candidate
 * function types. Four of them are added only when the server filter view model reports an
 * initialized drive. Each candidate is filtered against YSClient.HiddenModule, or for USB against
 * YSClient.JudgeIsShowUsb, then matched to the full menu list from FuncMeunViewModel, and its
 * name, description and type are copied into a ShortcutMeunVM with per-type flags.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.Collections.Generic;

namespace PC.Common
{
    public class OftenFunViewModel : DialogViewModel
    {
        private ObservableCollection<ShortcutMeunVM> _FuncMenus;

        /// <summary>
        /// The setter raises change notification only when a different collection instance is
        /// assigned; items added to the current collection are reported by the ObservableCollection
        /// itself.
        /// </summary>
        public ObservableCollection<ShortcutMeunVM> FuncMenus 
        {
            get { return _FuncMenus; }
            set 
            {
                if (_FuncMenus != value)
                {
                    _FuncMenus = value;
                    this.RaisePropertyChanged("FuncMenus");
                }
            }
        }

        /// <summary>
        /// Private, so instances come from CreateInstance; the list is built once here and is not
        /// rebuilt when CreateInstance hands back an existing instance.
        /// </summary>
        private OftenFunViewModel(string machineId) : base(machineId)
        {
            setFuncByOften();
        }

        public static OftenFunViewModel CreateInstance(string machineId) 
        {
            // The lookup is keyed by machine id and this type; the as-cast gives null both when
            // nothing is held and when the held object is of another type, and either case builds
            // a new view model.
            OftenFunViewModel viewmodel = DialogViewModel.GetViewModel(machineId, typeof(OftenFunViewModel)) as OftenFunViewModel;
            if (viewmodel == null)
            {
                viewmodel = new OftenFunViewModel(machineId);
            }
            return viewmodel;
        }

        private void setFuncByOften() 
        {
            List<OftenFunVO> tmp_lst_often_func = new List<OftenFunVO>();
            // When the filter view model is null or its drive is not initialized, the first four
            // entries are left out and the remaining ones are still considered.
            var serverFilterViewModel = ServerFilterViewModel.CreateInstance(MachineId);
            if (serverFilterViewModel != null)
            {
                if (serverFilterViewModel.IsInitDrive)
                {
                    // HiddenModule.Contains is a substring test on one string, so an entry is
                    // dropped whenever its enum name appears anywhere in that string.
                    if (!YSClient.HiddenModule.Contains(eFuncType.System_Preotect_OS.ToString()))
                    {
                        // VisitCount values descend in the order items are added, from MaxValue-10
                        // down to MaxValue-82; this method keeps insertion order and never sorts
                        // by them.
                        tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.System_Preotect_OS, VisitCount = int.MaxValue - 10 });
                    }
                    if (!YSClient.HiddenModule.Contains(eFuncType.System_Protect_DormeDor.ToString()))
                    {
                        tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.System_Protect_DormeDor, VisitCount = int.MaxValue - 20 });
                    }
                    if (!YSClient.HiddenModule.Contains(eFuncType.Web_Fileup.ToString()))
                    {
                        tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.Web_Fileup, VisitCount = int.MaxValue - 40 });
                    }
                    if (!YSClient.HiddenModule.Contains(eFuncType.Web_AntiTamper.ToString()))
                    {
                        tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.Web_AntiTamper, VisitCount = int.MaxValue - 50 });
                    }
                }
            }
            if (!YSClient.HiddenModule.Contains(eFuncType.Web_Security.ToString()))
            {
                tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.Web_Security, VisitCount = int.MaxValue - 70 });
            }
            if (!YSClient.HiddenModule.Contains(eFuncType.Web_Flow_CC.ToString()))
            {
                tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.Web_Flow_CC, VisitCount = int.MaxValue - 72 });
            }
            if (!YSClient.HiddenModule.Contains(eFuncType.Web_Redirect.ToString()))
            {
                tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.Web_Redirect, VisitCount = int.MaxValue - 74 });
            }
            if (!YSClient.HiddenModule.Contains(eFuncType.System_Protect_Login.ToString()))
            {
                tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.System_Protect_Login, VisitCount = int.MaxValue - 76 });
            }
            if (!YSClient.HiddenModule.Contains(eFuncType.ToolBox_ip_white_black_list.ToString()))
            {
                tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.ToolBox_ip_white_black_list, VisitCount = int.MaxValue - 80 });
            }
            // USB is gated by a flag in other_config.xml instead of HiddenModule; the check
            // re-reads that file and yields false on any read error.
            if (YSClient.JudgeIsShowUsb())
            {
                tmp_lst_often_func.Add(new OftenFunVO() { FuncType = eFuncType.System_Protect_USB, VisitCount = int.MaxValue - 82 });
            }

            // A new collection replaces any previous one, so bindings see a property change rather
            // than a reset.
            FuncMenus = new ObservableCollection<ShortcutMeunVM>();
            var lst_func_menu = FuncMeunViewModel.CreateInstance(MachineId).getAllMenus();

            for (int i=0;i < tmp_lst_often_func.Count;i ++)
            {
                // Candidates with no menu of the same FType are skipped, so FuncMenus can hold
                // fewer items than the candidate list.
                var menu = lst_func_menu.FirstOrDefault(A => A.FType == tmp_lst_often_func[i].FuncType);
                if (menu != null)
                {
                    ShortcutMeunVM vm = new ShortcutMeunVM()
                    {
                        FuncName = menu.FuncName,
                        FuncDesc = menu.FuncDesc,
                        FuncType = menu.FType
                    };
                    // Only the OS entry sets IsShowExcept; every other entry keeps the
                    // ShortcutMeunVM default.
                    if (menu.FType == eFuncType.System_Preotect_OS)
                    {
                        vm.IsShowExcept = true;
                    }
                    // OS, dormedor and USB shortcuts show no settings entry; every other
                    // shortcut does.
                    if (menu.FType == eFuncType.System_Preotect_OS ||
                        menu.FType == eFuncType.System_Protect_DormeDor ||
                        menu.FType == eFuncType.System_Protect_USB)
                    {
                        vm.IsHasSet = false;
                    }
                    else
                    {
                        vm.IsHasSet = true;
                    }
                    // IsPower is cleared for the IP list entry only; every other entry keeps its
                    // default.
                    if (menu.FType == eFuncType.ToolBox_ip_white_black_list)
                    {
                        vm.IsPower = false;
                    }
                    FuncMenus.Add(vm);
                }
            }
        }
    }
}
