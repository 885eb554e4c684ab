/*
 * Records client errors and usage events. Exceptions or plain strings become ClientLogVO records,
 * stamped with start and creation time, OS and client version and a process memory snapshot, and
 * are appended as JSON to a daily file in the runlog folder. Operation events are built into
 * LogModel objects on a worker through Resource.RunWorkerAsync and posted to the cloud API as
 * JSON. A post whose result code is neither "0" nor "100" is appended to runlog\offline_log.txt.
 * UploadOfflineLog later reads that file back, empties it and posts each line again.
 */
using System;
using System.IO;

namespace PC.Common
{
    public static class ClientLog
    {
        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static bool ConsoleLog(Exception ex)
        {
            // A null exception writes nothing. Convert can also return null, which the ClientLogVO
            // overload turns into false.
            if (ex == null)
            {
                return false;
            }

            return ConsoleLog(Convert(ex));
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public static bool ConsoleLog(string log)
        {
            if (string.IsNullOrEmpty(log))
            {
                return false;
            }

            // The text is wrapped in a new Exception so it takes the same Convert path. An empty
            // string is rejected here, just as Convert rejects an empty message.
            return ConsoleLog(Convert(new Exception(log)));
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static bool ConsoleLog(ClientLogVO param)
        {
            // Only records carrying an exception with a non-empty message are written, which
            // matches what Convert produces.
            if (param == null || param.Message == null || string.IsNullOrEmpty(param.Message.Message))
            {
                return false;
            }

            try
            {
                // Each entry is a one-line header "StartTime - CreateTime (OSVersion
                // ClientVersion)", then the whole record as JSON, then a blank line. WriteLine
                // adds one more line break after that.
                var log = string.Format("{0} - {1} ({2}  {3})\r\n{4}\r\n\r\n", param.StartTime, param.CreateTime, param.OSVersion, param.ClientVersion, JsonHelper.ToJsonString(param));
                //写入文件
                var currentPath = Resource.GetCurrentDirectory() + "runlog";
                // The folder name is joined to GetCurrentDirectory by plain concatenation, so the
                // returned directory string decides whether a separator sits between them.
                if (!Directory.Exists(currentPath))
                {
                    Directory.CreateDirectory(currentPath);
                }
                // There is one file per local day, because the name holds DateTime.Now as
                // yyyy-MM-dd. Entries written after midnight go to a new file.
                currentPath = currentPath + "\\client_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                FileStream fs;
                // An existing file is opened for appending. A missing one is created with
                // ReadWrite sharing.
                if (File.Exists(currentPath))
                {
                    fs = new FileStream(currentPath, FileMode.Append, FileAccess.Write);
                }
                else
                {
                    fs = new FileStream(currentPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                }
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);

                sw.WriteLine(log);
                // Closing the writer flushes the buffered text to the file before the stream is
                // released.
                sw.Close();
                sw.Dispose();
                sw = null;
                fs.Close();
                fs.Dispose();
                fs = null;
                return true;
            }
            catch
            {
            }

            // Reached only when an exception was swallowed above, for example when the folder
            // cannot be created or the file is locked.
            return false;
        }

        /// <summary>
        /// Exception 转 ClientLogVO
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static ClientLogVO Convert(this Exception ex)
        {
            // Being an extension method, this can be called as ex.Convert(). A null exception or
            // one with an empty message yields null rather than a record.
            if (ex == null || string.IsNullOrEmpty(ex.Message))
            {
                return null;
            }

            try
            {
                var model = new ClientLogVO();
                // Both timestamps use yyyyMMdd HH:mm:ss.fff, so they sort correctly as text and
                // show milliseconds.
                model.StartTime = Resource.ApplicationStartTime.ToString("yyyyMMdd HH:mm:ss.fff");
                model.CreateTime = DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff");
                model.Message = ex;
                model.ProcessDesc = GetUseProcess();
                var system = Resource.GetProductName();
                // OSVersion and ClientVersion stay unset when their sources give nothing.
                if (!string.IsNullOrEmpty(system))
                {
                    model.OSVersion = system;
                }

                var clientInfo = ClientVersionViewModel.CreateInstance();
                if (clientInfo != null && !string.IsNullOrEmpty(clientInfo.NowVersion))
                {
                    // The version is prefixed with the login mode's enum name and an underscore,
                    // so the same version number reads differently for each login mode.
                    model.ClientVersion = Resource.LoginMode + "_" + clientInfo.NowVersion;
                }

                return model;
            }
            catch
            {
            }

            // Any failure while gathering the details drops the whole record, and ConsoleLog then
            // returns false.
            return null;
        }

        /// <summary>
        /// Takes a snapshot of the current process, or returns null if reading it fails. In that
        /// case the record is still written, with ProcessDesc left null.
        /// </summary>
        private static UseProcessVO GetUseProcess()
        {
            try
            {
                System.Diagnostics.Process p = System.Diagnostics.Process.GetCurrentProcess();
                var useProcess = new UseProcessVO();
                useProcess.ProcessId = p.Id;
                // Bytes are divided by 1024 twice and rounded to two decimals. For example,
                // 52,428,800 bytes gives "50MB" and 1,572,864 bytes gives "1.5MB".
                useProcess.WorkingMemory = string.Format("{0}MB" , Math.Round(p.WorkingSet64 / 1024.0 / 1024.0, 2));
                useProcess.PrivateMemory = string.Format("{0}MB" , Math.Round(p.PrivateMemorySize64 / 1024.0 / 1024.0, 2));
                useProcess.VirtualMemory = string.Format("{0}MB" , Math.Round(p.VirtualMemorySize64 / 1024.0 / 1024.0, 2));
                useProcess.ThreadCount = p.Threads.Count;

                return useProcess;
            }
            catch
            {

            }
            return null;
        }

        #region 上报信息

        /// <summary>
        /// 异步上传 log
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="machineId"></param>
        public static void UploadLoginLogToCloudCenter(string userId, string machineId)
        {
            // The entry is built and posted on a worker, so the caller returns at once. The user
            // id comes from the caller here rather than from Resource.
            Resource.RunWorkerAsync(() =>
            {
                try
                {

                    var log = new LogModel();
                    log.userId = userId;
                    log.ip = Resource.GetMachineIP();

                    log.newMachineId = machineId;

                    // The target type, the fixed service id and the description depend only on
                    // Resource.LoginMode. Cloud mode reports multi_pc, and any other mode reports
                    // single_pc.
                    log.targetType = Resource.LoginMode == eLoginMode.Cloud ? "multi_pc" : "single_pc";

                    var op = new OperationModel();
                    op.serviceId = Resource.LoginMode == eLoginMode.Cloud ? "LoginCloudBaseImpl.start_login_cloud" : "LoginBaseImpl.start_login";
                    op.description = Resource.LoginMode == eLoginMode.Cloud ? "登录云中心" : "单机登录";
                    // A login entry always reports operation type 0 and success "1", and it
                    // carries no error text.
                    op.operationType = 0;
                    op.result = "1";
                    op.operationTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    log.operation = op;

                    UploadLog(log);
                }
                catch (Exception e)
                {
                    // A failure is written to the daily client log instead of reaching the caller.
                    ConsoleLog("UploadLoginLogToCloudCenter " + e);
                }
            }, null);


        }

        public static void UploadLogToCloudCenter(string machineId, string rpcInfo, string description, OperationLogType type, bool result, string errorMsg)
        {
            // The user id is read from Resource.LoginCloudUser, and only in Cloud mode. Every
            // other mode sends a null userId.
            Resource.RunWorkerAsync(() =>
            {
                try
                {
                    var log = new LogModel();
                    if (Resource.LoginMode == eLoginMode.Cloud)
                    {
                        log.userId = Resource.LoginCloudUser.userid;
                    }
                    log.ip = Resource.GetMachineIP();

                    log.newMachineId = machineId;

                    log.targetType = Resource.LoginMode == eLoginMode.Cloud ? "multi_pc" : "single_pc";

                    var op = new OperationModel();
                    op.serviceId = rpcInfo;
                    op.description = description;
                    // The enum is sent as its numeric value, and the bool becomes "1" or "0" as
                    // text.
                    op.operationType = (uint)type;
                    op.result = result ? "1" : "0";
                    op.errorInfo = errorMsg;
                    op.operationTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    log.operation = op;

                    UploadLog(log);
                }
                catch (Exception e)
                {
                    ConsoleLog("UploadLoginLogToCloudCenter " + e);
                }
            }, null);
        }

        /// <summary>
        /// 上传Log信息
        /// </summary>
        /// <param name="log"></param>
        private static void UploadLog(LogModel log)
        {
            // The whole LogModel is serialized to JSON and sent as a single field named "log".
            // SaveLogToLocal stores this same JSON if the post fails.
            HttpsPostParam log_para = new HttpsPostParam() { Key = "log", Value = JsonHelper.ToJsonString(log) };
            bool syncCall = true;

            Action<HttpsResult> callback = httpResult =>
            {
                // Error code "100" returns at once, and "0" passes both checks. Only other codes
                // cause the JSON to be saved for a later retry.
                if (httpResult.errorcode == "100")
                {
                    return;
                }
                if (httpResult.errorcode != "0")
                {
                    SaveLogToLocal(log_para.Value);
                }
            };
            // The local flag syncCall is passed as true. The callback is the only place where the
            // result is handled.
            CloudAPIHelper.ExecAPI(eCloudAPIType.uploadOperationLog, log_para, syncCall, true, false, false, callback);
        }

        /// <summary>
        /// This is the body of the uploaded "log" field. UploadOfflineLog also reads stored lines
        /// back into this type, so its properties must stay in step with lines already saved.
        /// </summary>
        public class LogModel
        {
            public string userId { get; set; }

            public string ip { get; set; }

            public string newMachineId { get; set; }

            public string targetType { get; set; }

            public OperationModel operation { get; set; }

            public LogModel()
            {
            }
        }

        /// <summary>
        /// Holds the operation part of a LogModel entry. Its result field carries "1" or "0" as
        /// text, not a bool.
        /// </summary>
        public class OperationModel
        {
            /// <summary>
            /// rpc链接字符串
            /// </summary>
            public string serviceId { get; set; }

            public string description { get; set; }

            /// <summary>
            /// 操作类型
            /// </summary>
            public uint operationType { get; set; }

            /// <summary>
            /// 1/0
            /// </summary>
            public string result { get; set; }

            public string errorInfo { get; set; }

            public string operationTime { get; set; }

            public OperationModel()
            {
            }
        }

        /// <summary>
        /// 如果log发送上传log信息，存储在本地，之后手动上传
        /// </summary>
        public static void UploadOfflineLog()
        {
            try
            {
                var filepath = Path.Combine(Resource.GetCurrentDirectory(), "runlog");
                // Without a runlog folder there can be no stored entries, so the folder is created
                // and nothing is sent.
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                    return;
                }
                filepath = Path.Combine(filepath, "offline_log.txt");
                // OpenOrCreate makes a missing file read as empty. Each line is expected to hold
                // one JSON entry written by SaveLogToLocal.
                FileStream fs = new FileStream(filepath, FileMode.OpenOrCreate);
                StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
                var logs = new System.Collections.Generic.List<string>();
                string line = sr.ReadLine();
                while (line != null)
                {
                    logs.Add(line);
                    line = sr.ReadLine();
                }
                sr.Close();
                sr.Dispose();
                fs.Close();
                fs.Dispose();

                // The file is emptied before the lines are posted, because a post that fails again
                // appends its line through SaveLogToLocal. Emptying it afterwards would wipe those
                // fresh entries.
                File.Create(filepath).Close();

                foreach (var log in logs)
                {
                    var logmodel = JsonHelper.FromJsonString<LogModel>(log);
                    // Each post goes through the same callback, so entries that still fail return
                    // to the file for the next call.
                    UploadLog(logmodel);
                }
            }
            catch (Exception e)
            {
                ConsoleLog(e);
            }
        }

        /// <summary>
        /// Appends one entry per line to runlog\offline_log.txt, creating the folder and the file
        /// as needed. Failures go to the daily client log.
        /// </summary>
        private static void SaveLogToLocal(string log)
        {
            try
            {
                var filepath = Path.Combine(Resource.GetCurrentDirectory(), "runlog");
                if (!Directory.Exists(filepath))
                {
                    Directory.CreateDirectory(filepath);
                }
                filepath = Path.Combine(filepath, "offline_log.txt");
                FileStream fs;
                if (File.Exists(filepath))
                {
                    fs = new FileStream(filepath, FileMode.Append, FileAccess.Write);
                }
                else
                {
                    fs = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                }
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);

                sw.WriteLine(log);
                sw.Close();
                sw.Dispose();
                fs.Close();
                fs.Dispose();
            }
            catch (Exception e)
            {
                ConsoleLog(e);
            }

        }

        #endregion
    }
}
