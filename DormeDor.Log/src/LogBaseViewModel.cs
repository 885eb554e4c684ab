/*
 * Queries one server's logs page by page and exports them to CSV. LogPageInfo holds the paging
 * totals that the view binds to. A search first runs a preview, which stores the newest id and the
 * page totals. QueryPage then reads the current page below that id, and ShowLogs puts the rows
 * into LogSource on the Dispatcher. The paging commands all go through GoPage. ShowMask acts as
 * the busy flag: a new search or export is refused while it is set, and only ShowLogs or the
 * export callback clear it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using GalaSoft.MvvmLight.Command;

using PC.Common;
using JRpc.QueryLog;

namespace DormeDor.Log
{
    /// <summary>
    /// 日志分页信息
    /// </summary>
    public class LogPageInfo : BaseVO
    {
        /// <summary>
        /// Set only from a successful preview, as the record count divided by PageSize and rounded
        /// up. GoPage refuses any page above it.
        /// </summary>
        private uint allPageCount;
        public uint AllPageCount
        {
            get { return allPageCount; }
            set
            {
                if (allPageCount != value)
                {
                    allPageCount = value;
                    OnPropertyChanged("AllPageCount");
                }
            }
        }

        private uint allRecord;
        public uint AllRecord
        {
            get { return allRecord; }
            set
            {
                if (allRecord != value)
                {
                    allRecord = value;
                    OnPropertyChanged("AllRecord");
                }
            }
        }

        /// <summary>
        /// Counts from 1. The value 0 means the preview matched no rows; QueryPage then shows an
        /// empty page without calling the agent.
        /// </summary>
        private uint curPage;
        public uint CurPage
        {
            get { return curPage; }
            set
            {
                if (curPage != value)
                {
                    curPage = value;
                    OnPropertyChanged("CurPage");
                }
            }
        }

        /// <summary>
        /// Set by ShowLogs from the number of rows actually received for the current page.
        /// </summary>
        private uint curPageCount;
        public uint CurPageCount
        {
            get { return curPageCount; }
            set
            {
                if (curPageCount != value)
                {
                    curPageCount = value;
                    OnPropertyChanged("CurPageCount");
                }
            }
        }
    }

    /// <summary>
    /// Log query of one server: the preview gives the newest id and the count, then pages of 100
    /// rows are read below that id, newest first.
    /// </summary>
    public class LogBaseViewModel : DialogViewModel
    {
        /// <summary>
        /// Used both for the page count and for the row offset. For example, 250 records give 3
        /// pages, and page 3 starts at offset 200.
        /// </summary>
        protected const uint PageSize = 100;

        protected List<QueryLogInfoEx> tmp_lst_logs = new List<QueryLogInfoEx>();

        /// <summary>
        /// Newest log id at the last preview; pages are read below it so new logs do not shift them.
        /// </summary>
        protected uint emax_id;

        public LogBaseViewModel()
        {
            LogBaseViewModelEx();
        }

        public LogBaseViewModel(string machineId)
            : base(machineId)
        {
            LogBaseViewModelEx();
        }

        /// <summary>
        /// Both constructors run this shared setup. No log type is selected at first, so search and
        /// export refuse to run until the user picks one.
        /// </summary>
        private void LogBaseViewModelEx()
        {
            LogTypes = new Dictionary<LogType, string>
            {
                { LogType.eLOG_TYPE_KERNEL, "内核日志" },
                { LogType.eLOG_TYPE_OPERATE, "操作日志" },
                { LogType.eLOG_TYPE_LOGIN, "登录日志" },
                { LogType.eLOG_TYPE_WEB, "Web日志" },
                { LogType.eLOG_TYPE_DIAGNOSTIC, "诊断日志" },
                { LogType.eLOG_TYPE_MONITOR, "监控日志" },
            };
            SelectLogType = LogType.eLog_TYPE_NONE;
            CurrentPgInfo = new LogPageInfo();
            LogSource = new ObservableCollection<QueryLogInfoEx>();
            QueryCommand = new RelayCommand(SearchLog);
            ExportCommand = new RelayCommand(ExportLog);
            FirstPageCommand = new RelayCommand(() => GoPage(1));
            // On page 1 this asks for page 0, which GoPage rejects because of its lower bound.
            PreviousPageCommand = new RelayCommand(() => GoPage(CurrentPgInfo.CurPage - 1));
            NextPageCommand = new RelayCommand(() => GoPage(CurrentPgInfo.CurPage + 1));
            // When no search has found any pages, AllPageCount is 0 and GoPage rejects the call.
            LastPageCommand = new RelayCommand(() => GoPage(CurrentPgInfo.AllPageCount));
        }

        #region 属性

        /// <summary>
        /// Once any value has been assigned, even null, the getter stops falling back to base.hids.
        /// </summary>
        private bool isHidsSet = false;
        private string[] selectHids;
        /// <summary>
        /// The machine's hids until a caller sets them; null means every server.
        /// </summary>
        protected new string[] hids
        {
            get { return isHidsSet ? selectHids : base.hids; }
            set
            {
                isHidsSet = true;
                selectHids = value;
            }
        }

        /// <summary>
        /// Labels the rows read and names the server column in the CSV. When it is null, rows fall
        /// back to MachineId and have no server name.
        /// </summary>
        private MachineInfo selectServer;
        public MachineInfo SelectServer
        {
            get { return selectServer; }
            set
            {
                if (selectServer != value)
                {
                    selectServer = value;
                    RaisePropertyChanged("SelectServer");
                }
            }
        }

        public Dictionary<LogType, string> LogTypes { get; private set; }

        private LogType selectLogType;
        public LogType SelectLogType
        {
            get { return selectLogType; }
            set
            {
                if (selectLogType != value)
                {
                    selectLogType = value;
                    RaisePropertyChanged("SelectLogType");
                }
            }
        }

        private DateTime? beginTime;
        public DateTime? BeginTime
        {
            get { return beginTime; }
            set
            {
                if (beginTime != value)
                {
                    beginTime = value;
                    RaisePropertyChanged("BeginTime");
                }
            }
        }

        private DateTime? endTime;
        public DateTime? EndTime
        {
            get { return endTime; }
            set
            {
                if (endTime != value)
                {
                    endTime = value;
                    RaisePropertyChanged("EndTime");
                }
            }
        }

        private string keyWord;
        public string KeyWord
        {
            get { return keyWord; }
            set
            {
                if (keyWord != value)
                {
                    keyWord = value;
                    RaisePropertyChanged("KeyWord");
                }
            }
        }

        /// <summary>
        /// Filter of the query from the days of the date range and the keyword. The agent counts and
        /// pages the matching rows itself and its calls take the filter only as text, so the keyword
        /// goes in as a quoted literal: quotes doubled, the other parts are numbers and fixed dates.
        /// </summary>
        public string Condition
        {
            get
            {
                List<string> tmp_conditions = new List<string>();
                if (BeginTime.HasValue)
                {
                    // The invariant culture keeps the date digits independent of the user's
                    // settings. Each bound covers whole days: the start at midnight and the end at
                    // 23:59:59, both inclusive.
                    tmp_conditions.Add(string.Format(CultureInfo.InvariantCulture, "time >= '{0:yyyy-MM-dd} 00:00:00'", BeginTime.Value));
                }
                if (EndTime.HasValue)
                {
                    tmp_conditions.Add(string.Format(CultureInfo.InvariantCulture, "time <= '{0:yyyy-MM-dd} 23:59:59'", EndTime.Value));
                }
                if (!string.IsNullOrWhiteSpace(KeyWord))
                {
                    // For example, the keyword " it's " becomes desc like '%it''s%': it is trimmed
                    // and its quote is doubled.
                    tmp_conditions.Add(string.Format("desc like '%{0}%'", KeyWord.Trim().Replace("'", "''")));
                }
                // With no filter, "1 = 1" is returned so the text can still follow "and" in the id
                // clause of the page and export queries.
                return tmp_conditions.Count == 0 ? "1 = 1" : string.Join(" and ", tmp_conditions);
            }
        }

        public LogPageInfo CurrentPgInfo { get; private set; }

        public ObservableCollection<QueryLogInfoEx> LogSource { get; private set; }

        public RelayCommand QueryCommand { get; private set; }
        public RelayCommand ExportCommand { get; private set; }
        public RelayCommand FirstPageCommand { get; private set; }
        public RelayCommand PreviousPageCommand { get; private set; }
        public RelayCommand NextPageCommand { get; private set; }
        public RelayCommand LastPageCommand { get; private set; }

        /// <summary>
        /// Pages every server at once (MultiLog); used while hids is null.
        /// </summary>
        public RelayCommand CommandQueryAll { get; set; }

        #endregion

        #region 查询

        protected virtual void SearchLog()
        {
            // A search or export already in progress blocks a new one.
            if (ShowMask)
            {
                return;
            }
            if (SelectLogType == LogType.eLog_TYPE_NONE)
            {
                MessageBox.Show("请选择日志类型.");
                return;
            }
            // The mask is set before the async call, so a second click is ignored until ShowLogs
            // clears it.
            ShowMask = true;
            call_query_preview_log_async((ECR ec, uint max_id, uint max_count) =>
            {
                // On failure, an empty list goes through ShowLogs so the mask clears and the error
                // is shown. The page totals keep their earlier values.
                if (!ec)
                {
                    ShowLogs(ec, new List<QueryLogInfoEx>());
                    return;
                }
                // Each new search starts again at page 1, or at page 0 when nothing matched.
                CurrentPgInfo.CurPage = max_count > 0 ? 1u : 0u;
                QueryPage();
            });
        }

        private void GoPage(uint page)
        {
            // For example, with 3 pages while on page 3, NextPage asks for page 4 and returns
            // here. Asking for the page already shown does not reload it.
            if (ShowMask || page < 1 || page > CurrentPgInfo.AllPageCount || page == CurrentPgInfo.CurPage)
            {
                return;
            }
            // CurPage is updated before CommandQueryAll runs, so that command reads the new page.
            CurrentPgInfo.CurPage = page;
            if (hids == null && CommandQueryAll != null)
            {
                CommandQueryAll.Execute(null);
                return;
            }
            QueryPage();
        }

        private void QueryPage()
        {
            // Set here too because the GoPage path reaches this method without setting the mask.
            ShowMask = true;
            if (CurrentPgInfo.CurPage == 0)
            {
                ShowLogs(new ECR(0), new List<QueryLogInfoEx>());
                return;
            }
            // The page reuses emax_id and Condition as they are now. If the date or keyword fields
            // changed since the last search, the page is read with the new filter but the old id
            // and totals.
            call_query_log_async(CurrentPgInfo.CurPage, ShowLogs);
        }

        private void ShowLogs(ECR ec, List<QueryLogInfoEx> logs)
        {
            // The RPC callbacks call this method, so the bound collection and the mask are changed
            // through the Dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LogSource.Clear();
                logs.ForEach(A => LogSource.Add(A));
                CurrentPgInfo.CurPageCount = (uint)logs.Count;
                ShowMask = false;
                if (!ec)
                {
                    MessageBox.Show("查询日志失败：" + ec.Desc());
                }
            }));
        }

        /// <summary>
        /// Reads the newest id and the count of the logs matching the type and condition, and
        /// sets the page totals from them on success.
        /// </summary>
        public void call_query_preview_log_async(Action<ECR, uint, uint> callBack)
        {
            // The values arrive in a separate event before the end event, so they are kept in
            // locals. They are applied only when the end event reports success.
            uint tmp_max_id = 0;
            uint tmp_max_count = 0;
            QueryLog rpc_query = new QueryLog();
            rpc_query.query_preview_log += (uint max_id, uint max_count, ECR ec, object user_param) =>
            {
                tmp_max_id = max_id;
                tmp_max_count = max_count;
            };
            rpc_query.query_preview_log_end += (ECR ec, object user_param) =>
            {
                if (ec)
                {
                    emax_id = tmp_max_id;
                    CurrentPgInfo.AllRecord = tmp_max_count;
                    // Ceiling division: 250 records give 2 + 1 = 3 pages, and 200 records give
                    // exactly 2.
                    CurrentPgInfo.AllPageCount = tmp_max_count / PageSize + (tmp_max_count % PageSize > 0 ? 1u : 0u);
                }
                // The callback runs on failure as well, so the caller can always clear its busy
                // state.
                callBack(ec, tmp_max_id, tmp_max_count);
            };
            rpc_query.call_query_preview_log_async(hids, (uint)SelectLogType, Condition, MachineId);
        }

        /// <summary>
        /// Reads one page (from 1) below the id of the last preview, newest first.
        /// </summary>
        public void call_query_log_async(uint page, Action<ECR, List<QueryLogInfoEx>> callBack)
        {
            // For example, page 3 gives "limit 200,100". The id cap keeps rows added after the
            // preview from shifting pages. Page must be at least 1; QueryPage handles page 0
            // before calling here.
            string limit = string.Format("id <= {0} and {1} order by id desc limit {2},{3}", emax_id, Condition, (page - 1) * PageSize, PageSize);
            List<QueryLogInfoEx> tmp_logs = new List<QueryLogInfoEx>();
            QueryLog rpc_query = new QueryLog();
            rpc_query.query_log += (QueryLogInfo[] query_log, ECR ec, object user_param) =>
            {
                // Each batch raised by query_log is added to the list; null or empty batches are
                // skipped. The whole list is handed over once the end event fires.
                if (query_log == null || query_log.Length == 0)
                {
                    return;
                }
                tmp_logs.AddRange(query_log.Select(A => ConvertEx(A)));
            };
            rpc_query.query_log_end += (ECR ec, object user_param) =>
            {
                callBack(ec, tmp_logs);
            };
            rpc_query.call_query_log_async(hids, (uint)SelectLogType, limit);
        }

        private QueryLogInfoEx ConvertEx(QueryLogInfo log)
        {
            QueryLogInfoEx tmp_log = new QueryLogInfoEx
            {
                type = log.type,
                time = log.time,
                desc = log.desc,
                machineId = SelectServer == null ? MachineId : SelectServer.newMachineId,
                server = SelectServer == null ? null : SelectServer.name
            };
            DateTime dt;
            // The parse uses the current culture. When the text does not parse, LogTime keeps the
            // default DateTime value.
            if (DateTime.TryParse(log.time, out dt))
            {
                tmp_log.LogTime = dt;
            }
            return tmp_log;
        }

        #endregion

        #region 导出

        protected virtual void ExportLog()
        {
            if (ShowMask)
            {
                return;
            }
            if (SelectLogType == LogType.eLog_TYPE_NONE)
            {
                MessageBox.Show("请选择日志类型.");
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            // The suggested file name is the local time stamp down to the second.
            dialog.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";
            dialog.Filter = "CSV|*.csv";
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            ShowMask = true;
            MaskMessage = "正在导出服务器日志数据……";
            // The selected server's hids take precedence over the hids property.
            call_export_log_async(SelectServer != null ? SelectServer.hids : hids, dialog.FileName, (ECR ec, int count) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowMask = false;
                    MaskMessage = "";
                    // An RPC failure is reported first, then a write failure (count below zero),
                    // and otherwise completion.
                    MessageBox.Show(!ec ? "导出日志失败：" + ec.Desc() : count < 0 ? "导出日志失败：写入文件出错。" : "导出日志完成！");
                }));
            });
        }

        /// <summary>
        /// Writes every log matching the type and condition to a CSV file, newest first; reports the
        /// number of rows written, or -1 when the file could not be written.
        /// </summary>
        public void call_export_log_async(string[] tmp_hids, string filePath, Action<ECR, int> callBack)
        {
            // The export runs its own preview with a separate QueryLog object. It does not touch
            // emax_id or the page totals, and its end event starts the full query.
            uint tmp_max_id = 0;
            int tmp_count = 0;
            bool tmp_failed = false;
            string tmp_server = SelectServer == null ? null : SelectServer.name;
            QueryLog rpc_query = new QueryLog();
            rpc_query.query_preview_log += (uint max_id, uint max_count, ECR ec, object user_param) =>
            {
                tmp_max_id = max_id;
            };
            rpc_query.query_preview_log_end += (ECR ec, object user_param) =>
            {
                if (!ec)
                {
                    callBack(ec, 0);
                    return;
                }
                // No limit clause is added, so every row up to the preview's newest id is
                // requested.
                rpc_query.call_query_log_async(tmp_hids, (uint)SelectLogType, string.Format("id <= {0} and {1} order by id desc", tmp_max_id, Condition));
            };
            rpc_query.query_log += (QueryLogInfo[] query_log, ECR ec, object user_param) =>
            {
                if (query_log == null || query_log.Length == 0)
                {
                    return;
                }
                try
                {
                    // Commas in desc are replaced with the full-width comma so they do not split
                    // the column. The server column is added only when a server is selected.
                    List<string> lines = query_log.Select(A => (tmp_server == null ? "" : tmp_server + ",") + A.time + "," + A.type + "," + A.desc.Replace(",", "，")).ToList();
                    // The first written batch replaces any existing file, and later batches append
                    // to it.
                    if (tmp_count == 0)
                    {
                        File.WriteAllLines(filePath, lines, Encoding.Default);
                    }
                    else
                    {
                        File.AppendAllLines(filePath, lines, Encoding.Default);
                    }
                    tmp_count += lines.Count;
                }
                catch (Exception ex)
                {
                    // Later batches still try to write after a failure, but the final count is
                    // reported as -1.
                    tmp_failed = true;
                    ClientLog.ConsoleLog(ex);
                }
            };
            rpc_query.query_log_end += (ECR ec, object user_param) =>
            {
                // The count is reported only once the query ends, whether or not it succeeded.
                callBack(ec, tmp_failed ? -1 : tmp_count);
            };
            rpc_query.call_query_preview_log_async(tmp_hids, (uint)SelectLogType, Condition, null);
        }

        #endregion
    }
}
