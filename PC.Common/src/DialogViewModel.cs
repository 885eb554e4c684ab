/*
 * Base view model for dialog windows. It builds six relay commands that forward to overridable
 * execute_/canExecute_ pairs. It tracks which windows have loaded its views, so Dispatcher and
 * ViewBaseWin follow the current host window. It registers each instance in a static cache keyed
 * by machine id and the instance's full type name. The static GetViewModel, CreateViewModel and
 * ClearViewModel methods read and prune that shared cache under ListVMLOCK, so one instance per
 * machine and type is reused across views. LoadCommand must run before UnLoadCommand, because only
 * loading creates the window list that unloading edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Windows.Markup;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using JRpc;
using PC.Common;


namespace PC.Common
{
    /// <summary>
    /// 对话窗口的基础ViewModel类
    /// </summary>
    public class DialogViewModel : ViewModelBase, IDisposable
    {
        #region 
        /// <summary>
        /// One record per host window that has loaded this view model: the window, the first
        /// element seen from it, its dispatcher, and a hash code of each. setDispatcher matches
        /// records by BaseWinHash only, so later elements from the same window reuse the first
        /// record.
        /// </summary>
        protected class DispatcherVOEx
        {
            public Window BaseWin
            {
                get;
                set;
            }

            public Int32 BaseWinHash
            {
                get;
                set;
            }

            public FrameworkElement BaseUI
            {
                get;
                set;
            }

            public Int32 BaseUIHash
            {
                get;
                set;
            }

            public Dispatcher Dispatcher
            {
                get;
                set;
            }

            public Int32 DispatcherHash
            {
                get;
                set;
            }
        }
        #endregion

        #region 成员变量

        // 获取机器名
        public String MachineId { get; protected set; }

        // 获取对应的hids
        protected String[] hids
        {
            // Recomputed on every read by asking Resource for the hids of MachineId; nothing is
            // cached here.
            get
            {
                return Resource.getHids(MachineId);
            }
        }

        // 服务器端的被保护信息的ID
        protected UInt32 SystemProtectID { get; set; }

        // 是否已经加载Loaded
        protected bool isLoaded { get; set; }

        // 对话框的程序Title
        private String _dlgtitle = YSClient.OEMConfig.Title;
        /// <summary>
        /// Starts from the OEM title. Like the other bindable properties in this class, assigning
        /// the value it already holds raises no PropertyChanged.
        /// </summary>
        public String DlgTitle
        {
            get { return _dlgtitle; }
            set
            {
                if (_dlgtitle == value)
                {
                    return;
                }
                _dlgtitle = value;
                this.RaisePropertyChanged("DlgTitle");
            }
        }

        // 所属父级窗口
        protected Window ViewBaseWin { get; set; }

        // 该Dialog窗口管理的调度器
        private Dispatcher dispatcher;
        /// <summary>
        /// Windows that currently host a loaded view of this view model, in load order. The list is
        /// created on the first LoadCommand run and edited only by setDispatcher and
        /// resetDispatcher.
        /// </summary>
        private List<DispatcherVOEx> tmp_dic_dispatcher;

        // 父级窗口进行调度的Dispatcher
        protected Dispatcher Dispatcher
        {
            get
            {
                // Until a load has recorded a host window, and again after the last host window
                // unloads, callers get the application's main dispatcher instead.
                if (dispatcher == null)
                {
                    return Application.Current.Dispatcher;
                }
                return dispatcher;
            }
        }

        /// <summary>
        /// 当前的对话窗口返回值
        /// </summary>
        private Nullable<Boolean> _dialogResult = null;
        /// <summary>
        /// Stays null until something assigns it; in this class only execute_Closed does, with
        /// false.
        /// </summary>
        public Nullable<Boolean> DialogResult
        {
            get { return _dialogResult; }
            set
            {
                if (_dialogResult == value)
                {
                    return;
                }
                _dialogResult = value;
                this.RaisePropertyChanged("DialogResult");
            }
        }

        /// <summary>
        /// 是否显示遮盖层
        /// </summary>
        private Boolean showMask = false;
        public Boolean ShowMask
        {
            get { return showMask; }
            set
            {
                if (showMask != value)
                {
                    showMask = value;
                    this.RaisePropertyChanged("ShowMask");
                }
            }
        }

        /// <summary>
        /// 遮盖层的文字
        /// </summary>
        private String maskMessage = "正在加载数据...";
        public String MaskMessage
        {
            get { return maskMessage; }
            set
            {
                if (maskMessage != value)
                {
                    maskMessage = value;
                    this.RaisePropertyChanged("MaskMessage");
                }
            }
        }

        private Boolean power = true;
        // 权限控制
        public Boolean Power
        {
            get { return power; }
            set
            {
                if (power == value)
                {
                    return;
                }
                power = value;
                this.RaisePropertyChanged("Power");
            }
        }

        #endregion

        #region 标准命令

        /// <summary>
        /// 对话框窗口显示动作命令
        /// </summary>
        private RelayCommand<Object> loadCommand;
        /// <summary>
        /// Each command property is assigned once by DialogViewModelEx. The setters raise change
        /// notification, so a subclass that replaces a command still reaches bound views.
        /// </summary>
        public RelayCommand<Object> LoadCommand
        {
            get { return loadCommand; }
            set
            {
                if (loadCommand == value)
                {
                    return;
                }
                loadCommand = value;
                this.RaisePropertyChanged("LoadCommand");
            }
        }

        /// <summary>
        /// 对话框窗口暂时不显示动作命令
        /// </summary>
        private RelayCommand<Object> unLoadCommand;
        public RelayCommand<Object> UnLoadCommand
        {
            get { return unLoadCommand; }
            set
            {
                if (unLoadCommand == value)
                {
                    return;
                }
                unLoadCommand = value;
                this.RaisePropertyChanged("UnLoadCommand");
            }
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        private RelayCommand<Object> saveCommand;
        public RelayCommand<Object> SaveCommand
        {
            get { return saveCommand; }
            set
            {
                if (saveCommand == value)
                {
                    return;
                }
                saveCommand = value;
                this.RaisePropertyChanged("SaveCommand");
            }
        }

        /// <summary>
        /// 关闭命令（关闭对话框不生效返回）
        /// </summary>
        private RelayCommand<Object> closeCommand;
        public RelayCommand<Object> CloseCommand
        {
            get { return closeCommand; }
            set
            {
                if (closeCommand == value)
                {
                    return;
                }
                closeCommand = value;
                this.RaisePropertyChanged("CloseCommand");
            }
        }

        /// <summary>
        /// 新增命令
        /// </summary>
        private RelayCommand<Object> addCommand;
        public RelayCommand<Object> AddCommand
        {
            get { return addCommand; }
            set
            {
                if (addCommand == value)
                {
                    return;
                }
                addCommand = value;
                this.RaisePropertyChanged("AddCommand");
            }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        private RelayCommand<Object> deleteCommand;
        public RelayCommand<Object> DeleteCommand
        {
            get { return deleteCommand; }
            set
            {
                if (deleteCommand == value)
                {
                    return;
                }
                deleteCommand = value;
                this.RaisePropertyChanged("DeleteCommand");
            }
        }

        /// <summary>
        /// 用于控制TabItem的IsEnabled.
        /// </summary>
        private Binding powerBinding;
        public Binding PowerBinding
        {
            get { return this.powerBinding; }
            set
            {
                if (this.powerBinding == value)
                    return;
                this.powerBinding = value;
                this.RaisePropertyChanged("PowerBinding");
            }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 基础构造函数
        /// </summary>
        public DialogViewModel()
        {
            // Uses a fixed default machine id, so every instance built this way shares one cache
            // key per type. CreateViewModel(Type) passes the same string.
            DialogViewModelEx("SYVIZA-DORMEDOR-2015");
        }

        /// <summary>
        /// 指定MachineId的构造函数
        /// </summary>
        /// <param name="machineId"></param>
        public DialogViewModel(String machineId)
        {
            DialogViewModelEx(machineId);
        }

        /// <summary>
        /// 带参数的构造函数内部实现
        /// </summary>
        /// <param name="machineId"></param>
        private void DialogViewModelEx(String machineId)
        {
            // The static cache may not exist yet on the first construction, so it is created
            // before AddToCacheList touches it.
            if (cacheListVM == null)
            {
                cacheListVM = new List<ViewModelVO>();
            }
            // MachineId must be set before AddToCacheList, because it is half of the cache key.
            this.MachineId = machineId;
            // AddToCacheList is virtual and runs inside the base constructor, so an override runs
            // before the derived constructor body. GetType() already returns the most derived type
            // here, so the key uses the subclass name.
            AddToCacheList();
            //针对ViewModel的标准事件
            LoadCommand = new RelayCommand<Object>((e) =>
            {
                if (tmp_dic_dispatcher == null)
                {
                    tmp_dic_dispatcher = new List<DispatcherVOEx>();
                }
                setDispatcher(e as RoutedEventArgs);
                execute_ViewModel_Loaded(e);
            }, (e) =>
            {
                return canExecute_ViewModel_Loaded(e);
            });
            // The host window is dropped first, so execute_ViewModel_UnLoaded sees the dispatcher
            // of whichever host window remains, or the application dispatcher when none does.
            UnLoadCommand = new RelayCommand<Object>((e) =>
            {
                resetDispatcher(e as RoutedEventArgs);
                execute_ViewModel_UnLoaded(e);
            }, (e) =>
            {
                return canExecute_ViewModel_UnLoaded(e);
            });
            // The remaining four commands forward straight to their overridable pairs; every base
            // canExecute method returns true.
            SaveCommand = new RelayCommand<Object>(execute_Save, (e) =>
            {
                return this.canExecute_Save(e);
            });
            CloseCommand = new RelayCommand<Object>(execute_Closed, (e) =>
            {
                return this.canExecute_Closed(e);
            });
            AddCommand = new RelayCommand<Object>(execute_AddExec, (e) =>
            {
                return this.canExecute_AddExec(e);
            });
            DeleteCommand = new RelayCommand<Object>(execute_DeleteExec, (e) =>
            {
                return this.canExecute_DeleteExec(e);
            });
        }

        /// <summary>
        /// 执行Loaded事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void execute_ViewModel_Loaded(Object param)
        {
            // Marks the instance as loaded on the first load only; later loads leave it true, and
            // nothing in this class sets it back to false.
            if (this.isLoaded == false)
            {
                this.isLoaded = true;
            }
        }

        /// <summary>
        /// 检测是否可以执行 Loaded事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected virtual Boolean canExecute_ViewModel_Loaded(Object param)
        {
            return true;
        }

        /// <summary>
        /// 执行Unloaded事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void execute_ViewModel_UnLoaded(Object param)
        {
        }

        /// <summary>
        /// 检测是否Unloaded可以执行
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected virtual Boolean canExecute_ViewModel_UnLoaded(Object param)
        {
            return true;
        }

        /// <summary>
        /// 执行新增命令
        /// </summary>
        /// <param name="e"></param>
        protected virtual void execute_AddExec(Object param)
        {
        }

        /// <summary>
        /// 检测是否可以执行新增命令
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected virtual Boolean canExecute_AddExec(Object param)
        {
            return true;
        }

        /// <summary>
        /// 执行删除命令
        /// </summary>
        /// <param name="e"></param>
        protected virtual void execute_DeleteExec(Object param)
        {
        }

        /// <summary>
        /// 检测是否可以执行删除命令
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected virtual Boolean canExecute_DeleteExec(Object param)
        {
            return true;
        }

        /// <summary>
        /// 执行保存命令
        /// </summary>
        /// <param name="e"></param>
        protected virtual void execute_Save(Object param)
        {
        }

        /// <summary>
        /// 检测是否可以执行保存命令
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected virtual Boolean canExecute_Save(Object param)
        {
            return true;
        }

        /// <summary>
        /// 执行关闭命令
        /// </summary>
        /// <param name="e"></param>
        protected virtual void execute_Closed(Object param)
        {
            // Closing reports a negative result, while the base execute_Save leaves DialogResult
            // unchanged.
            this.DialogResult = false;
        }

        /// <summary>
        /// 检测是否可以执行关闭命令
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected virtual Boolean canExecute_Closed(Object param)
        {
            return true;
        }

        /// <summary>
        /// Records the window hosting the routed event's source element and points ViewBaseWin at
        /// it. An event without a FrameworkElement source, or whose element has no window from
        /// Resource.GetWindow, is ignored and leaves the current state. Example: a view loaded in
        /// window A and then in window B gives two records, A then B, and leaves ViewBaseWin on B.
        /// Loading another element of A then adds no record but moves ViewBaseWin back to A.
        /// </summary>
        private void setDispatcher(RoutedEventArgs e)
        {
            if (e == null || e.Source == null || !(e.Source is FrameworkElement))
            {
                return;
            }
            FrameworkElement tmp_ui = e.Source as FrameworkElement;
            if (tmp_ui == null)
            {
                return;
            }
            Window tmp_win = Resource.GetWindow(tmp_ui);
            if (tmp_win == null)
            {
                return;
            }
            //判断是否被重复加载
            int tmp_base_win_hash = tmp_win.GetHashCode();

            // DependencyObject keeps the default identity hash, so this finds the record made
            // earlier for the same window object.
            DispatcherVOEx tmp_vo = tmp_dic_dispatcher.Where(A => A.BaseWinHash == tmp_base_win_hash).FirstOrDefault();
            if (tmp_vo == null)
            {
                tmp_vo = new DispatcherVOEx();
                tmp_vo.BaseWinHash = tmp_base_win_hash;
                tmp_vo.BaseWin = tmp_win;
                tmp_vo.BaseUI = tmp_ui;
                tmp_vo.BaseUIHash = tmp_ui.GetHashCode();
                tmp_vo.Dispatcher = tmp_win.Dispatcher;
                tmp_vo.DispatcherHash = tmp_win.Dispatcher.GetHashCode();
                tmp_dic_dispatcher.Add(tmp_vo);
            }

            this.ViewBaseWin = tmp_vo.BaseWin;
            if (dispatcher != null && dispatcher.GetHashCode() == tmp_vo.BaseWinHash)
            {
                return;
            }
            dispatcher = this.ViewBaseWin.Dispatcher;
        }

        /// <summary>
        /// Drops the record of the window hosting the unloading element and falls back to the
        /// earliest remaining host window. Example: with records A and B, unloading from B leaves
        /// A, so ViewBaseWin becomes A and dispatcher becomes A's dispatcher. Unloading from A as
        /// well empties the list, and both fields become null, which makes Dispatcher return the
        /// application dispatcher.
        /// </summary>
        private void resetDispatcher(RoutedEventArgs e)
        {
            if (e == null || e.Source == null || !(e.Source is FrameworkElement))
            {
                return;
            }
            FrameworkElement tmp_ui = e.Source as FrameworkElement;
            if (tmp_ui == null)
            {
                return;
            }
            Window tmp_win = Resource.GetWindow(tmp_ui);
            if (tmp_win == null)
            {
                return;
            }
            int tmp_base_win_hash = tmp_win.GetHashCode();

            // Matching by window means one unload clears that window's record, even when several
            // of its elements had loaded.
            tmp_dic_dispatcher.RemoveAll(A => A.BaseWinHash == tmp_base_win_hash);

            if (tmp_dic_dispatcher.Count == 0)
            {
                ViewBaseWin = null;
                dispatcher = null;
                return;
            }

            ViewBaseWin = tmp_dic_dispatcher[0].BaseWin;
            if (dispatcher != null && dispatcher.GetHashCode() == tmp_dic_dispatcher[0].DispatcherHash)
            {
                return;
            }
            dispatcher = this.ViewBaseWin.Dispatcher;
        }

        #endregion

        #region ViewModelVO缓存信息

        /// <summary>
        /// Guards cacheListVM, which is shared by every DialogViewModel subclass and every machine
        /// id.
        /// </summary>
        protected static Object ListVMLOCK = new Object();

        /// <summary>
        /// Holds at most one entry per machine id and type full name, as long as entries are added
        /// through AddToCacheList, which removes any match before adding.
        /// </summary>
        protected static List<ViewModelVO> cacheListVM;

        /// <summary>
        /// 将ViewModel缓存在Cache中
        /// </summary>
        protected virtual void AddToCacheList()
        {
            lock (ListVMLOCK)
            {
                // Replacing rather than appending means a newer instance of the same type for the
                // same machine displaces the older one. The older object is then no longer
                // returned by GetViewModel.
                cacheListVM.RemoveAll(A => A.MachineId == this.MachineId && A.ViewName == this.GetType().FullName);
                ViewModelVO tmp_vo = new ViewModelVO
                {
                    MachineId = this.MachineId,
                    ViewName = this.GetType().FullName,
                    ViewType = this.GetType(),
                    ViewModel = this
                };
                cacheListVM.Add(tmp_vo);
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public virtual void Dispose()
        {
            // The entry is removed by key, not by reference, so disposing an instance that was
            // already displaced also removes the entry of the instance that replaced it.
            lock (ListVMLOCK)
            {
                if (cacheListVM == null)
                {
                    cacheListVM = new List<ViewModelVO>();
                }
                cacheListVM.RemoveAll(A => A.MachineId == this.MachineId && A.ViewName == this.GetType().FullName);
            }
            GC2.Collect();
            // ViewModelBase.Cleanup, the MvvmLight hook, unregisters this instance from its
            // messenger after the cache entry is gone.
            base.Cleanup();
        }

        /// <summary>
        /// 获取相应机器指定的ViewModel
        /// </summary>
        /// <param name="machineId"></param>
        /// <param name="vm_type"></param>
        /// <returns></returns>
        public static Object GetViewModel(String machineId, Type vm_type)
        {
            // Matches the machine id and the exact full type name, so a subclass instance is never
            // returned for its base type; returns null when nothing is cached.
            lock (ListVMLOCK)
            {
                if (cacheListVM == null)
                {
                    cacheListVM = new List<ViewModelVO>();
                }
                ViewModelVO tmp_old_vm = cacheListVM.Where(A => A.MachineId == machineId && A.ViewName == vm_type.FullName).FirstOrDefault();
                if (tmp_old_vm != null)
                {
                    return tmp_old_vm.ViewModel;
                }
                return null;
            }
        }

        /// <summary>
        /// 创建一个ViewModel对象实例（默认使用全局对象）
        /// 该方法用于创建非Page的ViewModel单例模式，对于Page的单例模式则不适用
        /// </summary>
        /// <param name="vm_type"></param>
        /// <returns></returns>
        public static Object CreateViewModel(Type vm_type)
        {
            // Default-id overload; it uses the same fixed string as the parameterless constructor,
            // so both address the same cache slot.
            return CreateViewModel("SYVIZA-DORMEDOR-2015", vm_type);
        }

        /// <summary>
        /// 创建一个ViewModel对象实例
        /// 该方法用于创建非Page的ViewModel单例模式，对于Page的单例模式则不适用
        /// </summary>
        /// <param name="vm_type"></param>
        /// <returns></returns>
        public static Object CreateViewModel(String machineId, Type vm_type)
        {
            if (cacheListVM == null)
            {
                cacheListVM = new List<ViewModelVO>();
            }
            // A cached instance is returned as is, without running a constructor again. A new
            // instance is not added to the cache here: the DialogViewModel constructor registers
            // it itself through AddToCacheList.
            Object old_vm = GetViewModel(machineId, vm_type);
            if (old_vm != null)
            {
                return old_vm;
            }
            try
            {
                // The type needs a constructor, public or not, taking one String machine id. A
                // failure is logged and returns null, so callers must check for null.
                Object new_vm = Activator.CreateInstance(vm_type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Object[] { machineId }, null);
                return new_vm;
            }
            catch (Exception ex)
            {
                // The failure goes to the client console log together with the type name, so a
                // null return can be traced to the type that failed.
                ClientLogVO tmp_vo = ClientLog.Convert(ex);
                tmp_vo.Desc = "ViewModel：" + vm_type.FullName;
                ClientLog.ConsoleLog(tmp_vo);
                return null;
            }
        }

        /// <summary>
        /// 清空指定机器信息对象的所有ViewModel对象
        /// </summary>
        /// <param name="machineId"></param>
        public static void ClearViewModel(String machineId)
        {
            // A null type list selects every cached view model of this machine, apart from the
            // exemptions below.
            List<Type> tmp_list_vm_type = null;
            ClearViewModel(machineId, tmp_list_vm_type);
        }

        /// <summary>
        /// Single-type wrapper around the list overload.
        /// </summary>
        public static void ClearViewModel(String machineId, Type vm_type)
        {
            ClearViewModel(machineId, new List<Type> { vm_type });
        }

        /// <summary>
        /// 清空指定机器信息对象，指定类型名称的ViewModel
        /// </summary>
        /// <param name="machineId"></param>
        /// <param name="vm_type"></param>
        public static void ClearViewModel(String machineId, List<Type> vm_types)
        {
            if (cacheListVM == null)
            {
                cacheListVM = new List<ViewModelVO>();
            }
            List<ViewModelVO> tmp_lst_vmvo = null;
            // Only the selection happens under the lock. Disposal below runs outside it, and the
            // lock is taken again only around each removal, so an entry's Dispose does not run
            // while this method holds the lock.
            lock (ListVMLOCK)
            {
                if (vm_types == null || vm_types.Count == 0)
                {
                    tmp_lst_vmvo = cacheListVM.Where(A => A.MachineId == machineId).ToList();
                }
                else
                {
                    var tmp_lst_vm_fullName = vm_types.Select(A => A.FullName).ToList();
                    tmp_lst_vmvo = cacheListVM.Where(A => A.MachineId == machineId && tmp_lst_vm_fullName.Contains(A.ViewName)).ToList();
                }
            }
            // These two view models are never cleared by this method, whatever types were asked
            // for.
            tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(ClientVersionViewModel).FullName);
            tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(MainCloudViewModel).FullName);
            // In cloud login mode the kept set also covers the notification, version, service and
            // IP list view models, so they stay cached across clears.
            if (Resource.LoginMode == eLoginMode.Cloud)
            {
                // 云登录，监控模块的ViewModel不需要清空
                tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(MonitorCPUViewModel).FullName);
                tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(MonitorMemoryViewModel).FullName);
                tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(MonitorNetworkViewModel).FullName);
                tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(ServerNotifyViewModel).FullName);
                tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(ServerVersionViewModel).FullName);
                tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(ServiceViewModel).FullName);
                tmp_lst_vmvo.RemoveAll(A => A.ViewName == typeof(IPBlackWhiteListViewModel).FullName);
            }

            if (tmp_lst_vmvo == null || tmp_lst_vmvo.Count == 0)
            {
                return;
            }
            if (Resource.LoginMode == eLoginMode.Local)
            {
                // 要清除的ViewModel，其中有本地模式下获取通知信息的ViewModel，需要释放并移除
                var tmp_del_prim_lst_vmvo = tmp_lst_vmvo.Where(A => A.ViewName == typeof(ServerNotifyViewModel).FullName).ToList();
                tmp_del_prim_lst_vmvo.ForEach(A =>
                {
                    if (A.ViewModel is DialogViewModel)
                    {
                        (A.ViewModel as DialogViewModel).Dispose();
                    }
                    lock (ListVMLOCK)
                    {
                        cacheListVM.Remove(A);
                    }
                });
            }
            // Each remaining entry is disposed, which drops any entry with its key, and is then
            // removed by reference. Entries whose object is not a DialogViewModel are only removed
            // from the cache.
            foreach (ViewModelVO tmp_vmvo in tmp_lst_vmvo)
            {
                if (tmp_vmvo.ViewModel is DialogViewModel)
                {
                    (tmp_vmvo.ViewModel as DialogViewModel).Dispose();
                }
                lock (ListVMLOCK)
                {
                    cacheListVM.Remove(tmp_vmvo);
                }
            }
        }
        #endregion
    }
}
