using System;
using System.Threading;
using System.Windows.Threading;
using PC.Common;
using DormeDor.Desktop;

namespace DormeDor
{
    public static partial class WindowHelper
    {
        #region  远程桌面

        private static object WinMstscLock = new object();
        public static void ShowWinMstsc(MachineInfo param)
        {
            InitWindows();
            System.Threading.Thread tmp_thread_rpt = new System.Threading.Thread(ExecThreadShowWinMstsc);
            tmp_thread_rpt.SetApartmentState(System.Threading.ApartmentState.STA);
            tmp_thread_rpt.Priority = ThreadPriority.Highest;
            tmp_thread_rpt.IsBackground = true;
            tmp_thread_rpt.Start(param);
        }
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
                tmp_dic_win.Remove(eWindowType.WinManageMstsc.ToString());
                GC2.Collect();
            }
        }
        #endregion
    }
}
