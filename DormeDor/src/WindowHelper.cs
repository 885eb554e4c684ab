/*
 * Opens WPF windows, each on its own background STA thread with its own dispatcher loop, and keeps
 * at most one window per key in a shared static dictionary. Each public Show method starts a
 * thread. If a window is already stored under the key, the worker posts the new data to it through
 * that window's dispatcher. Otherwise it creates the window, stores it, hooks Closed to remove the
 * entry and stop the dispatcher, shows it and runs Dispatcher.Run until shutdown. All lookups,
 * adds and removals lock one object, because the three lock fields point at the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Forms;
using System.Windows;
using PC.Common;

using DormeDor.Desktop;

namespace DormeDor
{
    #region 窗体助手类
    public static class WindowHelper
    {
        #region  窗体全局列表
        /// <summary>
        /// Maps a window key to its live window. The key is either an eWindowType name or a
        /// prefixed machine id for notifications. The creating thread adds the entry, and the
        /// window's Closed handler or a close method removes it.
        /// </summary>
        private static Dictionary<string, Window> tmp_dic_win;
        /// <summary>
        /// Creates the dictionary on first use only, so later calls keep the existing one and every
        /// open window stays registered.
        /// </summary>
        private static void InitWindows()
        {
            if (tmp_dic_win != null) return;
            tmp_dic_win = new Dictionary<string, Window>();
        }
        #endregion

        /// <summary>
        /// Only the names matter here: the ToString() of each value is the dictionary key, so
        /// renaming a value changes the key for that window kind.
        /// </summary>
        private enum eWindowType
        {
            WinManageServer,//服务器管理
            WinManageMstsc,//远程桌面
            WinManageUpdt , //更新代理
        }

        #region  服务器管理
        /// <summary>
        /// WinMstscLock and WinSingleNotifyLock are initialised from this field. It must stay
        /// declared above them, because static initialisers run in textual order and would
        /// otherwise copy null.
        /// </summary>
        private static object WinServerLock = new object();
        public static void ShowWinServer(MachineInfo param)
        {
            // This must run before the thread starts, because the worker reads tmp_dic_win without
            // initialising it.
            InitWindows();
            System.Threading.Thread tmp_thread_rpt = new System.Threading.Thread(ExecThreadShowWinServer);
            // WPF windows need an STA thread. Making it a background thread means an open window
            // does not keep the process alive.
            tmp_thread_rpt.SetApartmentState(System.Threading.ApartmentState.STA);
            tmp_thread_rpt.Priority = ThreadPriority.Highest;
            tmp_thread_rpt.IsBackground = true;
            tmp_thread_rpt.Start(param);
        }
        /// <summary>
        /// If creating or showing the window fails, this wrapper closes and unregisters whatever
        /// was registered and logs the error, so the exception does not escape the thread.
        /// </summary>
        private static void ExecThreadShowWinServer(object param)
        {
            try
            {
                ExecThreadShowWinServerEx(param);
            }
            catch (Exception ex)
            {
                ExecThreadCloseWinServer();
                ClientLog.ConsoleLog(ex);
            }
        }
        private static void ExecThreadShowWinServerEx(object param)
        {
            // A null or non-MachineInfo argument ends the thread at once with nothing shown.
            MachineInfo tmp_server = param as MachineInfo;
            if (tmp_server == null)
            {
                return;
            }
            lock (WinServerLock)
            {
                WinManageServer tmp_win = null;
                // The window already belongs to another thread, so AddServer is posted to its
                // dispatcher. This thread then returns without a message loop and ends.
                if (tmp_dic_win.ContainsKey(eWindowType.WinManageServer.ToString()))
                {
                    tmp_win = tmp_dic_win[eWindowType.WinManageServer.ToString()] as WinManageServer;
                    tmp_win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tmp_win.AddServer(tmp_server);
                    }));
                    return;
                }
                tmp_win = new WinManageServer(tmp_server);
                tmp_dic_win.Add(eWindowType.WinManageServer.ToString(), tmp_win);
                // Closed is raised on the window's own thread, so CurrentDispatcher and
                // tmp_win.Dispatcher are the same loop. Shutting that loop down makes the
                // Dispatcher.Run below return, which lets the thread finish. The entry is removed
                // first so that a later ShowWinServer builds a new window.
                tmp_win.Closed += new EventHandler((a, b) =>
                {
                    lock (WinServerLock)
                    {
                        tmp_dic_win.Remove(eWindowType.WinManageServer.ToString());
                    }
                    try { Dispatcher.CurrentDispatcher.InvokeShutdown(); }
                    catch { }
                    try { tmp_win.Dispatcher.InvokeShutdown(); }
                    catch { }
                    GC2.Collect();
                });
                tmp_win.Show();
            }
            
            // This runs after the lock is released. The loop blocks this thread for the window's
            // whole life, so running it inside the lock would stall every other window operation.
            System.Windows.Threading.Dispatcher.Run();
        }
        /// <summary>
        /// Every failure is swallowed. The finally block still removes the key, even after the
        /// early returns, so a half-built entry never makes the next ShowWinServer post to a dead
        /// window.
        /// </summary>
        private static void ExecThreadCloseWinServer()
        {
            try {
                lock (WinServerLock) {
                    if (!tmp_dic_win.ContainsKey(eWindowType.WinManageServer.ToString())) return;
                    WinManageServer tmp_win = tmp_dic_win[eWindowType.WinManageServer.ToString()] as WinManageServer;
                    if (tmp_win == null) return;
                    try
                    {
                        // IsExit is set before Close, so it is already true when the window's
                        // close handling runs.
                        tmp_win.IsExit = true;
                        tmp_win.Close();
                    }
                    catch { }
                    try { tmp_win.Dispatcher.InvokeShutdown(); }
                    catch { }
                }
            }
            catch
            { }
            finally {
                lock (WinServerLock) tmp_dic_win.Remove(eWindowType.WinManageServer.ToString());
                GC2.Collect();
            }
        }
        #endregion

        #region  远程桌面

        /// <summary>
        /// This is the same object as WinServerLock, so server windows and remote desktop windows
        /// serialise on one lock.
        /// </summary>
        private static object WinMstscLock = WinServerLock;
        public static void ShowWinMstsc(MachineInfo param)
        {
            InitWindows();
            System.Threading.Thread tmp_thread_rpt = new System.Threading.Thread(ExecThreadShowWinMstsc);
            tmp_thread_rpt.SetApartmentState(System.Threading.ApartmentState.STA);
            tmp_thread_rpt.Priority = ThreadPriority.Highest;
            tmp_thread_rpt.IsBackground = true;
            tmp_thread_rpt.Start(param);
        }
        /// <summary>
        /// Same pattern as the server window: on failure the remote desktop entry is closed and
        /// removed, and the exception is logged.
        /// </summary>
        private static void ExecThreadShowWinMstsc(object param)
        {
            try
            {
                ExecThreadShowWinMstscEx(param);
            }
            catch (Exception ex)
            {
                ExecThreadCloseWinMstsc();
                ClientLog.ConsoleLog(ex);
            }
        }
        private static void ExecThreadShowWinMstscEx(object param)
        {
            MachineInfo tmp_server = param as MachineInfo;
            if (tmp_server == null)
            {
                return;
            }
            lock (WinMstscLock)
            {
                MainDesktopUI tmp_win = null;
                // A second request reuses the open window by posting SetServer to its thread
                // instead of opening another window.
                if (tmp_dic_win.ContainsKey(eWindowType.WinManageMstsc.ToString()))
                {
                    tmp_win = tmp_dic_win[eWindowType.WinManageMstsc.ToString()] as MainDesktopUI;
                    tmp_win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tmp_win.SetServer(tmp_server);
                    }));
                    return;
                }
                tmp_win = new MainDesktopUI(tmp_server);
                tmp_dic_win.Add(eWindowType.WinManageMstsc.ToString(), tmp_win);
                tmp_win.Closed += new EventHandler((a, b) =>
                {
                    lock (WinMstscLock)
                    {
                        tmp_dic_win.Remove(eWindowType.WinManageMstsc.ToString());
                    }
                    try { Dispatcher.CurrentDispatcher.InvokeShutdown(); }
                    catch { }
                    try { tmp_win.Dispatcher.InvokeShutdown(); }
                    catch { }
                    GC2.Collect();
                });
                tmp_win.Show();
            }
            
            System.Windows.Threading.Dispatcher.Run();
        }
        /// <summary>
        /// Unlike the server close, failures of Close and of the dispatcher shutdown are logged
        /// rather than dropped. IsBaseClose is set before Close is called.
        /// </summary>
        private static void ExecThreadCloseWinMstsc()
        {
            try
            {
                lock (WinMstscLock)
                {
                    if (!tmp_dic_win.ContainsKey(eWindowType.WinManageMstsc.ToString())) return;
                    MainDesktopUI tmp_win = tmp_dic_win[eWindowType.WinManageMstsc.ToString()] as MainDesktopUI;
                    if (tmp_win == null) return;
                    try
                    {
                        tmp_win.IsBaseClose = true;
                        tmp_win.Close();
                    }
                    catch (Exception ex)
                    {
                        ClientLog.ConsoleLog(ex);
                    }
                    try
                    {
                        tmp_win.Dispatcher.InvokeShutdown();
                    }
                    catch (Exception ex)
                    {
                        ClientLog.ConsoleLog(ex);
                    }
                    try { tmp_win = null; }
                    catch (Exception ex) { ClientLog.ConsoleLog(ex); }
                }
            }
            catch
            { }
            finally {
                // This runs even when the lookup above returned early, so the key is always
                // cleared.
                lock (WinMstscLock) tmp_dic_win.Remove(eWindowType.WinManageMstsc.ToString());
                GC2.Collect();
            }
        }
        #endregion

        #region  更新代理管理
        /// <summary>
        /// The parameter is typed object. Only a non-empty List&lt;MachineInfo&gt; opens or updates
        /// the window; any other value makes the worker end silently.
        /// </summary>
        public static void ShowWinManageUpdt(object param)
        {
            InitWindows();
            System.Threading.Thread tmp_thread_rpt = new System.Threading.Thread(ExecThreadShowWinUpdt);
            tmp_thread_rpt.SetApartmentState(System.Threading.ApartmentState.STA);
            tmp_thread_rpt.Priority = ThreadPriority.Highest;
            tmp_thread_rpt.IsBackground = true;
            tmp_thread_rpt.Start(param);
            
        }
        private static void ExecThreadShowWinUpdt(object param)
        {
            List<MachineInfo> tmp_lst_servers = param as List<MachineInfo>;
            if (tmp_lst_servers == null || tmp_lst_servers.Count == 0)
            {
                return;
            }
            lock (WinServerLock)
            {
            WinMultiServerUpdt tmp_win = null;
            // The lookup, the add and the removal on close here take the shared window lock.
            if (tmp_dic_win.ContainsKey(eWindowType.WinManageUpdt.ToString()))
            {
                tmp_win = tmp_dic_win[eWindowType.WinManageUpdt.ToString()] as WinMultiServerUpdt;
                // An open update window is handed the new list through its own dispatcher, and
                // this thread then ends.
                tmp_win.Dispatcher.BeginInvoke(new Action(() =>
                {
                    tmp_win.ResetUpdt(tmp_lst_servers);
                }));
                return;
            }
            // The window receives the list in its constructor, so no separate post is needed for a
            // first open.
            tmp_win = new WinMultiServerUpdt(tmp_lst_servers);
            tmp_dic_win.Add(eWindowType.WinManageUpdt.ToString(), tmp_win);
            tmp_win.Closed += new EventHandler((a, b) =>
            {
                lock (WinServerLock) tmp_dic_win.Remove(eWindowType.WinManageUpdt.ToString());
                try
                {
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
                catch{}
                try
                {
                    tmp_win.Dispatcher.InvokeShutdown();
                }
                catch { }
                GC2.Collect();
            });
            tmp_win.Show();
            }
            // This pumps messages until the Closed handler shuts this thread's dispatcher down.
            System.Windows.Threading.Dispatcher.Run();
        }
        #endregion

        #region  单服务器通知
        /// <summary>
        /// This is also WinServerLock, so notification windows share the one lock with every other
        /// window kind.
        /// </summary>
        private static object WinSingleNotifyLock = WinServerLock;
        public static void ShowWinSingleMessageNotify(object param)
        {
            InitWindows();
            System.Threading.Thread tmp_thread_rpt = new System.Threading.Thread(ExecWinSingleMessageNotify);
            tmp_thread_rpt.SetApartmentState(System.Threading.ApartmentState.STA);
            tmp_thread_rpt.Priority = ThreadPriority.Highest;
            tmp_thread_rpt.IsBackground = true;
            tmp_thread_rpt.Start(param);
        }
        private static void ExecWinSingleMessageNotify(object param)
        {
            try
            {
                ExecWinSingleMessageNotifyEx(param);
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
            }
        }
        private static void ExecWinSingleMessageNotifyEx(object param)
        {
            // A null argument, a non-WarningWindowEx2 argument, or an empty or null subItems list
            // shows nothing.
            if (param == null) return;
            WarningWindowEx2 notify_vo = param as WarningWindowEx2;
            if (notify_vo == null || notify_vo.subItems == null || notify_vo.subItems.Count == 0)
            {
                return;
            }
            string tmp_machineId = notify_vo.machineId;
            // There is one window per machine, and the key is case-insensitive. For example,
            // "srv01" and "SRV01" both give "SINGLE_NOTIFY_SRV01". A null machineId throws here,
            // and the wrapper catches and logs the exception.
            string win_key_machineId = "SINGLE_NOTIFY_" + tmp_machineId.ToUpper();
            lock (WinSingleNotifyLock)
            {
                if (tmp_dic_win.ContainsKey(win_key_machineId))
                {
                    WinNotifyUI tmp_win = tmp_dic_win[win_key_machineId] as WinNotifyUI;
                    tmp_win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // ToList gives the window its own list copy rather than the caller's
                        // collection.
                        tmp_win.AddNotify(notify_vo.subItems.ToList());
                    }));
                    return;
                }
                WinNotifyUI win = new WinNotifyUI(tmp_machineId);
                tmp_dic_win.Add(win_key_machineId, win);
                win.Closed += new EventHandler((a, b) =>
                {
                    lock (WinSingleNotifyLock)
                    {
                        tmp_dic_win.Remove(win_key_machineId);
                    }
                    try
                    {
                        Dispatcher.CurrentDispatcher.InvokeShutdown();
                    }
                    catch { }
                    try
                    {
                        win.Dispatcher.InvokeShutdown();
                    }
                    catch { }
                });
                // The new window lives on this thread, so AddNotify can be called directly after
                // Show without going through the dispatcher.
                win.Show();
                win.AddNotify(notify_vo.subItems.ToList());
            }
            Dispatcher.Run();
        }
        /// <summary>
        /// This runs on the caller's thread and starts no thread of its own. It must build the same
        /// upper-cased key as ExecWinSingleMessageNotifyEx. If no window is registered it does
        /// nothing, and errors inside the lock are swallowed.
        /// </summary>
        public static void CloseWinSingleMessageNotify(string machineId)
        {
            InitWindows();
            string win_key_machineId = "SINGLE_NOTIFY_" + machineId.ToUpper();
            lock (WinSingleNotifyLock)
            {
                if (!tmp_dic_win.ContainsKey(win_key_machineId)) return;
                try
                {
                    WinNotifyUI tmp_win = tmp_dic_win[win_key_machineId] as WinNotifyUI;
                    // CloseWindow is normally posted to the window's own thread. It is called
                    // directly only when the window reports no dispatcher.
                    if (tmp_win.Dispatcher == null)
                    {
                        tmp_win.CloseWindow();
                        return;
                    }
                    tmp_win.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        tmp_win.CloseWindow();
                    }));
                }
                catch { }
            }
        }
        #endregion

        #region  pc客户端云通知
        public static void ShoWinCloudMessageNotify(List<CloudMsg> param)
        {
            InitWindows();
            System.Threading.Thread tmp_thread_rpt = new System.Threading.Thread(ExecWinCloudMessageNotify);
            tmp_thread_rpt.SetApartmentState(System.Threading.ApartmentState.STA);
            tmp_thread_rpt.Priority = ThreadPriority.Highest;
            tmp_thread_rpt.IsBackground = true;
            tmp_thread_rpt.Start(param);
        }
        /// <summary>
        /// Any exception from the cloud worker is dropped without logging.
        /// </summary>
        private static void ExecWinCloudMessageNotify(object param)
        {
            try
            {
                ExecWinCloudMessageNotifyEx(param);
            }
            catch (Exception)
            {
            }
        }
        private static void ExecWinCloudMessageNotifyEx(object param)
        {
            if (param == null) return;
            List<CloudMsg> notify_vo = param as List<CloudMsg>;
            if (notify_vo == null || notify_vo.Count == 0) return;
            // The machine part of the key is fixed, so the key varies only with the type of the
            // first message. For example, if the first message has type 3, the key ends in "3".
            // Messages of other types in the same list go to that same window.
            string tmp_machineId = "SYVIZA-DORMEDOR-2015";
            // Every window for one message type shares this key, so a second list of the same type
            // is added to the open window.
            string win_key_machineId = "CLOUD_NOTIFY_" + tmp_machineId.ToUpper() + notify_vo[0].type;
            lock (WinServerLock)
            {
            if (tmp_dic_win.ContainsKey(win_key_machineId))
            {
                WinCloudNotifyUI tmp_win = tmp_dic_win[win_key_machineId] as WinCloudNotifyUI;
                tmp_win.Dispatcher.BeginInvoke(new Action(() =>
                {
                    tmp_win.AddNotify(notify_vo);
                }));
                return;
            }
            WinCloudNotifyUI win = new WinCloudNotifyUI(false);
            tmp_dic_win.Add(win_key_machineId, win);
            win.Closed += new EventHandler((a, b) =>
            {
                lock (WinServerLock) tmp_dic_win.Remove(win_key_machineId);
                try
                {
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
                catch { }
                try
                {
                    win.Dispatcher.InvokeShutdown();
                }
                catch { }
            });
            win.Show();
            //类型为3的信息置顶
            if (notify_vo[0].type == 3)
            {
                // If a type-1 cloud window is also registered, this type-3 window moves up by its
                // own height plus 5. For example, Top 800 and Height 200 become Top 595.
                if (tmp_dic_win.ContainsKey("CLOUD_NOTIFY_" + tmp_machineId.ToUpper() + "1"))
                {
                    win.Top = win.Top - win.Height - 5;
                }
            }
            // This is a direct call, because the window was created on this thread just above.
            win.AddNotify(notify_vo);
            }
            // The loop runs outside the lock until the Closed handler shuts down this thread's
            // dispatcher.
            Dispatcher.Run();
        }
        #endregion
    }
    #endregion


}
