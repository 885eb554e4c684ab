/*
 * Lets the user query logs from one server or, through the entry named "所有服务器" ("all servers"),
 * from every server in Servers at once. In the all-servers view, each server first gets a preview
 * query that returns its highest log id and its row count. When every entry has reported, one page
 * of up to 100 rows is fetched from each server, and the rows are merged and sorted newest first
 * into LogSource. Export for that entry visits Servers one at a time by chaining callbacks and
 * writes CSV files into a folder the user picks. Lock-guarded counters decide when a round of
 * asynchronous callbacks is finished, and ShowMask stays set while a round runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;

using PC.Common;
using JRpc.QueryLog;

namespace DormeDor.Log
{
    public class MultiLogViewModel : LogBaseViewModel
    {
        /// <summary>
        /// 服务器列表
        /// </summary>
        public ObservableCollection<MachineInfo> Servers { get; set; }

        private bool _onlyFile;
        private string _onlyFileFullPath;
        /// <summary>
        /// Counts preview completions in the current round, with the all-servers entry counted
        /// directly. It is reset to zero once it reaches Servers.Count.
        /// </summary>
        private int previewCount = 0;
        /// <summary>
        /// Guards the two machine dictionaries and the page totals against concurrent preview
        /// callbacks.
        /// </summary>
        private System.Object _lockQueryPreviewLogA = new object();
        /// <summary>
        /// Guards previewCount.
        /// </summary>
        private System.Object _lockQueryPreviewLogB = new object();
        /// <summary>
        /// Guards tmp_lst_logs while page callbacks add rows.
        /// </summary>
        private System.Object _lockQueryLogA = new object();
        /// <summary>
        /// Guards the per-page completion counter in CommandQueryAllImplement.
        /// </summary>
        private System.Object _lockQueryLogB = new object();
        private System.Object _LockWriteLog = new object();
        /// <summary>
        /// Keyed by newMachineId, this holds the highest log id seen at preview time. Paging is
        /// capped at that id so that rows added later do not shift page offsets.
        /// </summary>
        private Dictionary<string,uint> _machineMaxIdDic=new Dictionary<string,uint>();
        /// <summary>
        /// Keyed by newMachineId, this holds each server's matching row count from the preview. A
        /// server with no entry here is skipped when pages are fetched.
        /// </summary>
        private Dictionary<string,uint> _machineLogCountDic =new Dictionary<string,uint>();

        /// <summary>
        /// Export state is shared across the callback chain, which works on one server at a time:
        /// the target folder, the current server's folder, its position in Servers, its row count,
        /// the rows written to the current file, the file suffix and a sticky failure flag.
        /// </summary>
        private string _savePath;
        private string _currentServerSavePath;
        private int _currentServerIndex;
        private uint _maxCount;
        private int _writeCount;
        private int _fileIndex;
        private bool _writeFailed;

        public MultiLogViewModel()
        {}

        public MultiLogViewModel(string machineId)
            : base(machineId)
        {
            CommandQueryAll = new RelayCommand(CommandQueryAllImplement);
        }

        protected override void SearchLog()
        {
            if (SelectServer != null)
            {
                // The all-servers entry has no hids of its own, so it is routed to the fan-out
                // query instead of the single-server base path.
                if (SelectServer.name == "所有服务器")
                {
                    hids = null;
                    QueryAllServersLog();
                    return;
                }
            }

            if (SelectServer == null || String.IsNullOrEmpty(SelectServer.newMachineId))
            {
                MessageBox.Show("请输入或选择服务器名称.");
                return;
            }
            if (SelectServer.onlineStatus != (int)eOnLineStatus.Online)
            {
                MessageBox.Show("服务器无法连接.");
                return;
            }

            if (this.SelectLogType == LogType.eLog_TYPE_NONE)
            {
                MessageBox.Show("请选择日志类型.");
                return;
            }

            hids = SelectServer.hids;
            base.SearchLog();
        }

        private void QueryAllServersLog()
        {
            // ShowMask doubles as a busy flag, so a second request is ignored while a round is
            // still running.
            if (ShowMask)
            {
                return;
            }
            this.ShowMask = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                CurrentPgInfo.AllPageCount = 0;
                CurrentPgInfo.AllRecord = 0;
                CurrentPgInfo.CurPage = 0;
                CurrentPgInfo.CurPageCount = 0;
                _machineMaxIdDic.Clear();
                _machineLogCountDic.Clear();
                // Every entry must add exactly one to previewCount; otherwise the end check in
                // QueryPreviewLog would never reach Servers.Count.
                foreach (MachineInfo info in Servers)
                {
                    if (info.name == "所有服务器")
                    {
                        previewCount++;
                        continue;
                    }
                    QueryPreviewLog(info);
                }
                
            }));

        }

        private void QueryPreviewLog(MachineInfo current)
        {
            QueryLog rpc_Query_All = new QueryLog();

            // The machine id is passed as user_param and becomes the dictionary key. A repeated
            // preview for the same machine is dropped, so its count is not added twice.
            rpc_Query_All.query_preview_log += new query_preview_log_delegate((uint max_id, uint max_count, ECR ec, object user_param) =>
            {
                lock (_lockQueryPreviewLogA)
                {
                    if (_machineMaxIdDic.ContainsKey(user_param.ToString()))
                    {
                        return;
                    }
                    _machineMaxIdDic.Add(user_param.ToString(), max_id);
                    _machineLogCountDic.Add(user_param.ToString(), max_count);
                    CurrentPgInfo.AllRecord += max_count;
                    // The page count is the ceiling of max_count / 100. For example, 250 rows give
                    // 2 + 1 = 3 pages. AllPageCount keeps the largest value across servers,
                    // because each page takes up to 100 rows from every server.
                    uint pageCount = max_count / 100;
                    pageCount = pageCount + (max_count % 100 > 0 ? (uint)1 : (uint)0);
                    CurrentPgInfo.AllPageCount = CurrentPgInfo.AllPageCount > pageCount ? CurrentPgInfo.AllPageCount : pageCount;
                }
            });
            rpc_Query_All.query_preview_log_end += new query_preview_log_end_delegate((ECR ec, object user_param) =>
            {
                lock (_lockQueryPreviewLogB)
                {
                    previewCount++;
                    // The last server to finish starts page 1. If nothing matched anywhere, the
                    // view is cleared and the mask is lifted instead.
                    if (previewCount == this.Servers.Count)
                    {
                        previewCount = 0;
                        CurrentPgInfo.CurPage = 1;
                        if (CurrentPgInfo.AllRecord == 0)
                        {
                            CurrentPgInfo.AllPageCount = 0;
                            CurrentPgInfo.CurPage = 0;
                            CurrentPgInfo.CurPageCount = 0;
                            Dispatcher.BeginInvoke(new Action(() => 
                            {
                                LogSource.Clear();
                                this.ShowMask = false;
                            }));
                        }
                        else
                        {
                            CommandQueryAllImplement();
                        }
                    }
                }
            });


            rpc_Query_All.call_query_preview_log_async(current.hids, (uint)SelectLogType, Condition, current.newMachineId);
        }

        /// <summary>
        /// This method fetches the page at CurrentPgInfo.CurPage from every server, and it is also
        /// bound to CommandQueryAll. Results collect in a fresh tmp_lst_logs and are only shown
        /// once every entry has been counted.
        /// </summary>
        private void CommandQueryAllImplement()
        {
            this.ShowMask = true;
            tmp_lst_logs = new List<QueryLogInfoEx>();
            int count = 0;
            // Each server counts once, skipped or answered, under one lock; the last one shows the
            // page, so a page that skips every server still ends.
            Action tmp_query_end = () =>
            {
                lock (_lockQueryLogB)
                {
                    count++;
                    if (count == this.Servers.Count)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            this.LogSource.Clear();
                            tmp_lst_logs.OrderByDescending(a => a.LogTime).ToList().ForEach(A =>
                            {
                                LogSource.Add(A);
                            });
                            CurrentPgInfo.CurPageCount = (uint)LogSource.Count;
                            this.ShowMask = false;
                        }));
                    }
                }
            };
            foreach (MachineInfo info in Servers)
            {
                var current = info;
                if (current.name == "所有服务器")
                {
                    tmp_query_end();
                    continue;
                }
                uint type = (uint)SelectLogType;
                // The offset within each server's rows: CurPage 3 gives 200.
                uint index = ((CurrentPgInfo.CurPage - 1) * 100);
                if (!_machineLogCountDic.ContainsKey(info.newMachineId))
                {
                    tmp_query_end();
                }
                else
                {
                    // A server with fewer rows than the offset is counted as done without a query.
                    // An offset equal to the count still sends a query, which returns nothing.
                    if (index > _machineLogCountDic[info.newMachineId])
                    {
                        tmp_query_end();
                        continue;
                    }
                    // The limit string carries the id cap, the user's Condition, the descending
                    // order and the LIMIT offset,count clause in one text passed to the query.
                    string limit = string.Format("id <= {0} and {1} order by id desc limit {2},{3}", _machineMaxIdDic[info.newMachineId], Condition, index, 100);
                    QueryLog rpc_Query = new QueryLog();
                    rpc_Query.query_log += (QueryLogInfo[] query_log, ECR ec1, object user_param1) =>
                    {
                        lock (_lockQueryLogA)
                        {
                            // Failed or empty batches add nothing, but query_log_end still counts
                            // the server, so the page completes.
                            if (!(bool)ec1)
                                return;
                            if (query_log == null || query_log.Length == 0)
                                return;
                            query_log.ToList().ForEach((QueryLogInfo A) =>
                            {
                                QueryLogInfoEx t = new QueryLogInfoEx
                                {
                                    type = A.type,
                                    time = A.time,
                                    desc = A.desc,
                                    ParentWindow=this.ViewBaseWin
                                }; DateTime dt;
                                // When the time text cannot be parsed, LogTime keeps its default
                                // value, and those rows sort last in the newest-first ordering.
                                if (DateTime.TryParse(A.time, out dt))
                                    t.LogTime = dt;
                                t.machineId = current.newMachineId;
                                t.server = current.name;
                                tmp_lst_logs.Add(t);
                            });
                        }
                    };
                    rpc_Query.query_log_end += (ec2, user_param2) => tmp_query_end();
                    rpc_Query.call_query_log_async(current.hids, type, limit);
                }
            }
        }

        protected override void ExportLog()
        {
            if (this.SelectServer != null && this.SelectServer.name == "所有服务器")
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                this._savePath = dialog.SelectedPath;
               
                // Choosing Yes sends every server's rows to one timestamped CSV file in the chosen
                // folder. Choosing No gives each server its own subfolder.
                if (MessageBox.Show("是否全部导出到一个文件？", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    this._onlyFile = true;
                    this._onlyFileFullPath = Path.Combine(this._savePath, DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv");
                }
                else
                {
                    this._onlyFile = false;
                }

                this.ShowMask = true;
                this.MaskMessage = "正在导出服务器日志数据……";
                // Reset here because WriteLogDataToFile only ever sets this flag, and it is
                // reported once the chain ends.
                this._writeFailed = false;
                ExportAllLog();
                return;
            }
            base.ExportLog();
        }
     
        /// <summary>
        /// Handles the server at _currentServerIndex, then advances and calls itself again from a
        /// callback when that server ends, so servers are exported strictly one after another.
        /// Reaching Servers.Count ends the chain and resets the index for the next export.
        /// </summary>
        private void ExportAllLog()
        {
            if (this._currentServerIndex == this.Servers.Count)
            {
                this.ShowMask = false;
                this.MaskMessage = "";
                _currentServerIndex = 0;

                Dispatcher.BeginInvoke(new Action(() => 
                {
                    MessageBox.Show(_writeFailed ? "导出日志失败：写入文件出错。" : "导出日志完成！");
                }));
                return;
            }
            MachineInfo current = Servers[_currentServerIndex];
            if (current.name == "所有服务器")
            {
                _currentServerIndex++;
                ExportAllLog();
                return;
            }
            QueryLog rpc_Query_All = new QueryLog();
            // The preview result is kept in fields read by the end callback: the id cap for the
            // full query and the row count used in folder names.
            rpc_Query_All.query_preview_log += new query_preview_log_delegate((uint nmax_id, uint max_count, ECR ec, object user_param) =>
            {
                emax_id = nmax_id;
                _maxCount = max_count;
            });
            rpc_Query_All.query_preview_log_end += new query_preview_log_end_delegate((ECR ec, object user_param) =>
            {
                // A failed preview or a server with no matching rows moves straight on to the next
                // server.
                if (!(bool)ec || _maxCount == 0)
                {
                    _currentServerIndex++;
                    ExportAllLog();
                    return;
                }
                _writeCount = 0;
                _fileIndex = 0;

                // Unlike paging, there is no LIMIT here, so every matching row up to the previewed
                // id is requested.
                string limit = string.Format("id <= {0} and {1} order by id desc", emax_id, Condition, true);
                _currentServerSavePath = Path.Combine(_savePath, current.name + "-" + _maxCount.ToString());
                // The folder name is server name plus row count. If that folder already exists,
                // for example because two servers share a name, the machine id is inserted to keep
                // it distinct.
                if (Directory.Exists(_currentServerSavePath))
                {
                    _currentServerSavePath = Path.Combine(_savePath, current.name + "_" + current.newMachineId + "-" + _maxCount.ToString());
                }
                if (!_onlyFile)
                {
                    Directory.CreateDirectory(_currentServerSavePath);
                }
                rpc_Query_All.call_query_log_async(current.hids, (uint)SelectLogType, limit);
            });
            rpc_Query_All.call_query_preview_log_async(current.hids, (uint)SelectLogType, Condition, null);
            rpc_Query_All.query_log += (QueryLogInfo[] query_log, ECR ec, object user_param) =>
            {
                lock (this._LockWriteLog)
                {
                    if (query_log == null || query_log.Length == 0)
                        return;

                    List<string> logs = new List<string>();
                    query_log.ToList().ForEach((QueryLogInfo A) =>
                    {
                        // ASCII commas inside desc become full-width commas, so they cannot split
                        // the four CSV fields: server, time, type, desc.
                        string log = current.name+","+A.time + "," + A.type + "," + A.desc.Replace(",", "，") + "\r\n";
                        logs.Add(log);
                    });

                    string filePath;
                    // The path is chosen before the rollover check. A batch arriving after the
                    // count passes 100000 still goes to the current file, and only the next batch
                    // starts name_1.csv, name_2.csv and so on. In single-file mode the path is
                    // replaced later.
                    if (_fileIndex == 0)
                    {
                        filePath = Path.Combine(_currentServerSavePath, current.name + ".csv");
                    }
                    else
                    {
                        filePath = Path.Combine(_currentServerSavePath, current.name + "_" + _fileIndex + ".csv");
                    }
                    if (_writeCount > 100000)
                    {
                        _writeCount = 0;
                        _fileIndex++;
                    }

                    WriteLogDataToFile(logs,filePath);
                }
            };
            // Finishing a server's log stream is what advances the export to the next server.
            rpc_Query_All.query_log_end += (ec, user_param) =>
            {
                _currentServerIndex++;
                ExportAllLog();
            };
        }

        /// <summary>
        /// Appends one batch of CSV lines to filePath, or to the single export file when that mode
        /// is on, using the system default encoding. A write error does not stop the export; it
        /// only marks the run as failed.
        /// </summary>
        private void WriteLogDataToFile(List<string> logs, string filePath)
        {
            try
            {
                // The count is added before writing, so a batch that fails to write still counts
                // toward the rollover threshold.
                _writeCount += logs.Count;
                string newLog = String.Join("", logs);

                if (_onlyFile)
                {
                    filePath = this._onlyFileFullPath;
                }

                using (StreamWriter writer = new StreamWriter(filePath, true, Encoding.Default))
                {
                    // Each line already ends in CRLF, so WriteLine leaves an empty line after
                    // every batch.
                    writer.WriteLine(newLog);
                }
            }
            catch (Exception ex)
            {
                _writeFailed = true;
                ClientLog.ConsoleLog(ex);
            }
        }

    }
}
