using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Markup;
using Microsoft.Win32;

namespace PC.Common
{
    /// <summary>
    /// Static holder for process-wide settings plus extension methods on strings, numbers, server
    /// records and WPF elements. All fields are static and unsynchronised, so every caller shares
    /// one copy of each cached value.
    /// </summary>
    public static class Resource
    {
        #region Property
        /// <summary>
        /// Port used when an address or HIDS entry carries no usable port. ConvertToPort falls back
        /// to it, and ConvertToHids writes the same number as a literal.
        /// </summary>
        public const int DefaultPort = 5555;


        #region 公用的机器码
        /// <summary>
        /// Fixed key that GetClientConfigPath hands to GetFullPath. Its hash names the client-wide
        /// config subfolder, kept apart from the per-user folders keyed by user name.
        /// </summary>
        public const string CommonMachinId = "SYVIZA-DORMEDOR-2015";
        #endregion

        /// <summary>
        /// Plain settable value with no logic here; whoever starts the application assigns it.
        /// </summary>
        public static DateTime ApplicationStartTime { get; set; }

        /// <summary>
        /// 默认宽高
        /// </summary>
        static SizeEx defaultWindowSize = new SizeEx()
        {
            Width = 1020,
            Height = 680
        };
        /// <summary>
        /// Returns the same SizeEx instance on every call, so a caller that changes Width or Height
        /// changes it for all later callers.
        /// </summary>
        public static SizeEx DefaultWindowSize
        {
            get
            {
                return defaultWindowSize;
            }
        }

        /// <summary>
        /// Zero means "not measured yet". GetDPI returns 1.0 on failure and a ratio otherwise, so
        /// after the first successful read the value stays cached.
        /// </summary>
        static double defaultDPI = 0;
        /// <summary>
        /// Lazily measures the main window's scale once (for example 1.5 at 144 dpi). If it is
        /// first read before Application.Current.MainWindow is usable, GetDPI falls back to 1.0,
        /// and that 1.0 stays cached for the rest of the run.
        /// </summary>
        public static double DefaultDPI
        {
            get
            {
                if (defaultDPI == 0)
                {
                    // Filled only on first use, because GetDPI needs a live window handle and may
                    // log a line each time it runs.
                    defaultDPI = GetDPI();
                }
                return Resource.defaultDPI;
            }
        }

        /// <summary>
        /// Cached working area of the primary screen in device-independent units. Each dimension is
        /// filled once and then reused, so later resolution changes are not picked up.
        /// </summary>
        static SizeEx primaryScreenWorkingArea;
        /// <summary>
        /// 应用程序默认宽高
        /// </summary>
        public static SizeEx PrimaryScreenWorkingArea
        {
            get
            {
                // Creates the holder on first access; both dimensions start at zero.
                if (primaryScreenWorkingArea == null)
                {
                    primaryScreenWorkingArea = new SizeEx();
                }

                // Width and Height are checked separately so that a zero left by an earlier
                // partial fill is retried. Forms reports physical pixels, and ConvertDPI divides
                // by the scale: 1920 at 1.5 becomes 1280.
                if (primaryScreenWorkingArea.Width == 0)
                {
                    primaryScreenWorkingArea.Width = ConvertDPI(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width);
                }
                if (primaryScreenWorkingArea.Height == 0)
                {
                    primaryScreenWorkingArea.Height = ConvertDPI(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height);
                }
                return primaryScreenWorkingArea;
            }
        }

        /// <summary>
        /// Null until first read; then it holds the decision for the rest of the process.
        /// </summary>
        static bool? allowResizeHook = null;
        public static bool? AllowResizeHook
        {
            get
            {
                if (allowResizeHook == null)
                {
                    // Resize hooking is allowed only when the scale is exactly 1; any scaled
                    // display, such as 1.25, gets false. Because DefaultDPI is itself cached, this
                    // answer never changes after the first read.
                    allowResizeHook = Resource.DefaultDPI == 1 ? true : false;
                }
                return Resource.allowResizeHook;
            }
        }


        /// <summary>
        /// Cache for GetMachineIP. Once it is non-empty, neither the network nor DNS is queried
        /// again.
        /// </summary>
        static string _machineIP;


        /// <summary>
        /// 保存登录的云账户(主界面 展现登录用户 使用)
        /// </summary>
        public static CloudUser LoginCloudUser { get; set; }

        /// <summary>
        /// 开启实时监控刷新界面 false 否
        /// </summary>
        public static bool RealtimeMonitoring { get; set; }

        /// <summary>
        /// 登录界面是否加载完成 (修改 see_code 使用)
        /// see_code  隐藏云端登录 并  单机登录
        /// </summary>
        public static bool IsLoginFrameLoaded { get; set; }

        /// <summary>
        /// 当前登录模式 单机  云
        /// 修改此处 必须 同时修改 云端的IsLocalMode 属性
        /// </summary>
        public static eLoginMode LoginMode { get; set; }


        public static bool IsOldVersion { get; set; }


        #endregion Property

        #region Methold

        #region 编码相关

        #region GetEncoding

        /// <summary>
        /// Opens the file read-only and defers to the stream overload. A null or empty name, a
        /// missing file, or any open error returns Encoding.Default instead of throwing.
        /// </summary>
        public static System.Text.Encoding GetEncoding(this string FILE_NAME)
        {
            if (string.IsNullOrEmpty(FILE_NAME) || !File.Exists(FILE_NAME))
            {
                return System.Text.Encoding.Default;
            }

            try
            {
                // The stream is closed here, after detection, because the stream overload reads to
                // the end but does not own the stream.
                FileStream fs = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read);
                System.Text.Encoding r = GetEncoding(fs);
                fs.Close();
                fs.Dispose();
                fs = null;
                return r;
            }
            catch
            {
                return System.Text.Encoding.Default;
            }
        }

        /// <summary>
        /// 通过给定的文件流，判断文件的编码类型
        /// </summary>
        /// <param name="fs">文件流</param>
        /// <returns>文件的编码类型</returns>
        public static System.Text.Encoding GetEncoding(FileStream fs)
        {
            // Default is the answer whenever no rule below matches or reading fails, so callers
            // always get an Encoding back.
            System.Text.Encoding targetEncoding = System.Text.Encoding.Default;
            try
            {
                // Reads the whole file into memory. A length above int.MaxValue fails TryParse,
                // leaves fileSize at 0 and reads nothing.
                BinaryReader binReader = new BinaryReader(fs, System.Text.Encoding.Default);
                int fileSize = 0;
                int.TryParse(fs.Length.ToString(), out fileSize);
                // An empty array passes IsUTF8Bytes, so an empty file is reported as UTF-8 before
                // any index is touched. For other short inputs, a failed index into bytes lands in
                // the catch and yields Default.
                byte[] bytes = binReader.ReadBytes(fileSize);

                //根据内容判断是UTF-8,还是Default          
                if (IsUTF8Bytes(bytes) || (bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF))
                {
                    targetEncoding = System.Text.Encoding.UTF8;
                }
                else if (bytes[0] == 0xFE && bytes[1] == 0xFF && bytes[2] == 0x00)
                {
                    targetEncoding = System.Text.Encoding.BigEndianUnicode;
                }
                else if (bytes[0] == 0xFF && bytes[1] == 0xFE)
                {
                    targetEncoding = System.Text.Encoding.Unicode;
                }

                // Closing the reader also closes the stream it wraps, which is why the path
                // overload's own Close afterwards is harmless.
                binReader.Close();
                binReader.Dispose();
                binReader = null;
                return targetEncoding;
            }
            catch
            {
                return targetEncoding;
            }
        }

        /// <summary>
        /// 判断是否是不带 BOM 的 UTF8 格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool IsUTF8Bytes(byte[] data)
        {
            // Holds how many bytes of the current character are still expected, including the byte
            // being looked at. A value of 1 means the next byte must start a new character.
            int charByteCounter = 1;　 //计算当前正分析的字符应还有的字节数
            byte curByte; //当前分析的字节.
            for (int i = 0; i < data.Length; i++)
            {
                // A byte below 0x80 while charByteCounter is 1 is plain ASCII and needs no further
                // check.
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    if (curByte >= 0x80)
                    {
                        //判断当前
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    charByteCounter--;
                }
            }
            // The scan succeeds if no byte broke the pattern. The count still expected at the end
            // of the data is not checked.
            return true;
        }

        #endregion

        #endregion

        /// <summary>
        /// 将 Unix 时间戳转换为 DateTime 类型时间
        /// </summary>
        /// <param name="timestamp">long 型数字</param> 
        /// <returns>DateTime 类型结果</returns>
        public static DateTime ConvertToDateTime(this long timestamp)
        {
            // Takes midnight 1970-01-01 through the current zone's ToLocalTime and then adds the
            // seconds. The result is local time, and an offset change in the zone shifts it
            // accordingly.
            TimeZone localZone = TimeZone.CurrentTimeZone;
            DateTime dt = localZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddSeconds(timestamp);
            return dt;
        }

        /// <summary>
        /// 转换返回数据
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static HttpsResult Convert(this JResult para)
        {
            // Both branches report failure as errorcode "-1", so callers can test that one field
            // whether the transport failed or the server reply did not deserialize.
            HttpsResult result = new HttpsResult();
            if (!para.Result)
            {
                result.errorcode = "-1";
                result.errormeg = para.Message;
                return result;
            }
            else
            {
                // On transport success the Message text is the server's JSON body. A null from
                // deserialization is replaced with a fixed failure message instead of being
                // returned.
                result = JsonHelper.FromJsonString<HttpsResult>(para.Message);
                if (result == null)
                {
                    result = new HttpsResult();
                    result.errorcode = "-1";
                    result.errormeg = "远程服务器未返回异常信息.";
                }
                return result;
            }
        }

        /// <summary>
        /// Renders a byte count with one decimal and a binary unit prefix. Exactly zero returns "0"
        /// with no unit; values under 1024 show whole bytes, for example "512 B".
        /// </summary>
        public static string ConvertToMemory(this double input_bytes)
        {
            if (input_bytes == 0.0)
            {
                return "0";
            }
            long bytes = (long)input_bytes;
            if (bytes < 1024)
            {
                return bytes + " B";
            }
            try
            {
                // exp is the base-1024 order of magnitude. For 1536, log(1536)/log(1024) is about
                // 1.06, so exp is 1; 1536/1024 is 1.5 and "KMGTPE"[0] gives "1.5 KB". A long tops
                // out at exp 6, which is 'E'.
                int exp = (int)(Math.Log(bytes) / Math.Log(1024));
                return String.Format("{0:F1} {1}B", bytes / Math.Pow(1024, exp), "KMGTPE"[exp - 1]);
            }
            catch
            {
                return "-";
            }
        }


        /// <summary>
        /// Looks up a server record by id in whichever view model matches LoginMode. A null or
        /// empty id, a missing cloud instance, an unknown id, or any exception from either lookup
        /// all come back as null.
        /// </summary>
        public static MachineInfo GetMachineInfo(this string machineId)
        {
            try
            {
                if (string.IsNullOrEmpty(machineId))
                {
                    return null;
                }

                MachineInfo tmp_server = null;
                if (Resource.LoginMode == eLoginMode.Single)
                {
                    tmp_server = MainSingleViewModel.getServerByKey(machineId);
                }
                else
                {
                    MainCloudViewModel _viewModel = MainCloudViewModel.CreateInstance();
                    if (_viewModel != null)
                    {
                        tmp_server = _viewModel.getServerByKey(machineId);
                    }
                }
                if (tmp_server == null)
                {
                    return null;
                }

                return tmp_server;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the server list for the current mode. Null comes back when the mode is neither
        /// Single nor Cloud or when the cloud view model cannot be created, so callers must check
        /// for it.
        /// </summary>
        public static System.Collections.Generic.List<MachineInfo> getAllServers() 
        {
            if (Resource.LoginMode == eLoginMode.Single)
            {
                return MainSingleViewModel.getAllServers();
            }
            else if (Resource.LoginMode == eLoginMode.Cloud)
            {
                MainCloudViewModel _viewModel = MainCloudViewModel.CreateInstance();
                if (_viewModel != null)
                {
                    return _viewModel.getAllServers();
                }
            }
            return null;
        }

        /// <summary>
        /// 获取HIDS
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns></returns>
        public static string[] getHids(this string machineId)
        {
            try
            {
                MachineInfo tmp_server = GetMachineInfo(machineId);
                if (tmp_server == null || tmp_server.hids == null)
                {
                    return new string[] { "" };
                }

                return tmp_server.hids;
            }
            catch
            {
                return new string[] { "" };
            }
        }

        /// <summary>
        /// Builds a JResult that starts as failure. Result becomes true only when the server is
        /// known and its onlineStatus equals the Online value; otherwise Message tells apart an
        /// unknown server from an offline one.
        /// </summary>
        public static JResult ExistOnLine(this string machineId)
        {
            JResult progress = new JResult() { Result = false };
            MachineInfo tmp_server = GetMachineInfo(machineId);
            if (tmp_server == null)
            {
                progress.Message = "服务器不存在.";
                return progress;
            }

            if (tmp_server.onlineStatus != (Int32)eOnLineStatus.Online)
            {
                progress.Message = "服务器不在线.";
                return progress;
            }
            progress.Result = true;
            return progress;
        }


        /// <summary>
        /// 加载服务器信息
        /// </summary>
        /// <param name="tmp_server"></param>
        public static void LoadStatus(this MachineInfo tmp_server, Action<bool> callBack)
        {
            if (tmp_server == null)
            {
                if (callBack != null)
                {
                    callBack(false);
                }
                return;
            }

            if (tmp_server.InitStatus == true)
            {
                if (callBack != null)
                {
                    callBack(true);
                }
            }
            else
            {
                if (YSClient.ClientConfig.ClientType == eClientType.G01)
                {
                    getServerFilterAsync(tmp_server, callBack);
                }
                else
                {
                    getServerFilterAsync(tmp_server, callBack);
                }
            }

        }

        /// <summary>
        /// Creates the filter view model keyed by newMachineId and starts its asynchronous load.
        /// InitStatus is set before the callback fires, so a later LoadStatus for the same record
        /// answers at once without reloading.
        /// </summary>
        private static void getServerFilterAsync(MachineInfo tmp_server, Action<bool> callBack) 
        {
            ServerFilterViewModel tmp_service = ServerFilterViewModel.CreateInstance(tmp_server.newMachineId);
            if (tmp_service == null)
            {
                if (callBack != null)
                {
                    callBack(false);
                }
                return;
            }
            tmp_service.AsyncLoaded(false, () =>
            {
               tmp_server.InitStatus = true;
               if (callBack != null)
               {
                   callBack(true);
               }
            });
        }



        /// <summary>
        /// 匹配文字中的域名
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static string GetMatchDomain(this string para)
        {
            if (string.IsNullOrEmpty(para))
            {
                return null;
            }
            // The pattern is greedy, so it spans from the first '[' to the last ']'. "a[x]b[y]"
            // yields "x]b[y", not "x".
            Regex reg = new Regex(@"(\[).*(\])");
            Match match = reg.Match(para);
            if (!match.Success)
            {
                return null;
            }
            //正则匹配符合的文本
            string text = para.Substring(match.Index + 1, match.Length - 2);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            return text;
        }

        /// <summary>
        /// 根据分辨率和窗体的宽高设定是否溢出屏幕
        /// </summary>
        /// <returns></returns>
        public static bool IsMainWindowOverFlow()
        {

            // Reads the main window's position and size in device-independent units. They are
            // compared with PrimaryScreenWorkingArea, which has already been divided by the DPI
            // scale, so both sides use the same units.
            var width = System.Windows.Application.Current.MainWindow.Width;
            var height = System.Windows.Application.Current.MainWindow.Height;
            var Left = System.Windows.Application.Current.MainWindow.Left;
            var Top = System.Windows.Application.Current.MainWindow.Top;
            //溢出屏幕
            if (width + Left > PrimaryScreenWorkingArea.Width || height + Top > PrimaryScreenWorkingArea.Height || Left < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IP转换成HIDS
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static string[] ConvertToHids(this string ip)
        {
            string[] tmp_ips = null;
            if (ip.IndexOf(":") == -1)
            {
                tmp_ips = new string[] { CheckIPString(ip), "5555" };
            }
            else
            {
                tmp_ips = ip.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                tmp_ips[0] = CheckIPString(tmp_ips[0]);
            }

            string[] result = new string[] { string.Format("tcp:{0}:{1}", tmp_ips[0], tmp_ips.Length == 2 ? tmp_ips[1] : "5555") };



            return result;
        }



        /// <summary>
        /// 转换到IP
        /// </summary>
        /// <param name="hids"></param>
        /// <returns></returns>
        public static string ConvertToIP(this string[] hids)
        {
            if (hids == null || hids.Length == 0)
            {
                return string.Empty;
            }
            List<string> ips = hids[0].Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (ips == null || ips.Count <= 1)
            {
                return string.Empty;
            }

            ips[1] = CheckIPString(ips[1]);

            return ips[1];
        }
        /// <summary>
        /// 转换到完整IP
        /// </summary>
        /// <param name="hids"></param>
        /// <returns></returns>
        public static string ConvertToFullIP(this string[] hids)
        {
            if (hids == null || hids.Length == 0)
            {
                return string.Empty;
            }
            List<string> ips = hids[0].Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (ips == null || ips.Count <= 1)
            {
                return string.Empty;
            }

            ips[1] = CheckIPString(ips[1]);
            ips.RemoveAt(0);

            return String.Join<string>(":", ips);
        }
        public static int ConvertToPort(this string[] hids)
        {
            int port = Resource.DefaultPort;
            if (hids == null || hids.Length == 0)
            {
                return port;
            }
            var ips = hids[0].Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            if (ips == null || ips.Length <= 1)
            {
                return port;
            }
            try
            {
                port = System.Convert.ToInt32(ips[ips.Length - 1]);
            }
            catch
            {
            }
            return port;
        }


        /// <summary>
        /// 过滤IP数据(非完整IP)
        /// </summary>
        /// <param name="full_ip"></param>
        /// <returns></returns>
        public static string IPFilter(this string full_ip)
        {
            if (string.IsNullOrEmpty(full_ip))
            {
                return string.Empty;
            }

            if (full_ip.IndexOf(":") == -1)
            {
                return CheckIPString(full_ip);
            }

            List<string> ips = full_ip.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (ips == null || ips.Count == 0)
            {
                return string.Empty;
            }

            ips[0] = CheckIPString(ips[0]);
            if (ips.Count == 1)
            {
                return ips[0];
            }
            return String.Join<string>(":", ips);
        }

        /// <summary>
        /// 从IP地址(非完整Ip)转换到IP
        /// </summary>
        /// <param name="full_ip"></param>
        /// <returns></returns>
        public static string ConvertToIP(this string full_ip)
        {
            if (string.IsNullOrEmpty(full_ip))
            {
                return string.Empty;
            }

            if (full_ip.IndexOf(":") == -1)
            {
                return CheckIPString(full_ip);
            }

            List<string> ips = full_ip.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (ips == null || ips.Count == 0)
            {
                return string.Empty;
            }

            ips[0] = CheckIPString(ips[0]);
            if (ips.Count == 1)
            {
                return ips[0];
            }
            ips.RemoveAt(ips.Count - 1);
            return String.Join<string>(":", ips);
        }


        /// <summary>
        /// Parses the last colon-separated part as the port. Missing, empty or non-numeric input,
        /// and a value outside int range, all give DefaultPort. "host:8080" gives 8080.
        /// </summary>
        public static int ConvertToPort(this string full_ip)
        {
            int port = Resource.DefaultPort;

            if (string.IsNullOrEmpty(full_ip))
            {
                return port;
            }
            //没有设定端口
            if (full_ip.IndexOf(":") == -1)
            {
                return port;
            }

            List<string> ips = full_ip.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (ips == null || ips.Count < 2)
            {
                return port;
            }
            try
            {
                port = System.Convert.ToInt32(ips[ips.Count - 1]);
            }
            catch
            {

            }
            return port;
        }

        /// <summary>
        /// 转换一下适合阅读的文字
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ConvertText(this long value)
        {
            try
            {
                long size = 100000000;
                if (value > size)
                {
                    return (value / (double)(size)).SubDouble(2) + "亿";
                }
                else
                {
                    size = 10000;
                    if (value > size)
                    {
                        return (value / (double)(size)).SubDouble(2) + "万";
                    }
                    else
                    {
                        return value.ToString();
                    }
                }
            }
            catch
            {
                return value.ToString();
            }

        }

        /// <summary>
        /// 补丁大小
        /// </summary>
        /// <param name="patch_size"></param>
        /// <returns></returns>
        public static string ConvertPatchSize(this double patch_size)
        {
            if (patch_size < 1024)
            {
                return patch_size.ToString() + " Byte";
            }
            else if (patch_size < 1024 * 1024)
            {
                return (patch_size / 1024.0).SubDouble(2).ToString() + " KB";
            }
            else if (patch_size < 1024 * 1024 * 1024)
            {
                return (patch_size / 1024.0 / 1024).SubDouble(2).ToString() + " MB";
            }
            else
            {
                return (patch_size / 1024.0 / 1024 / 1024).SubDouble(2).ToString() + " GB";
            }
        }

        /// <summary>
        /// 截取浮点数 后 n 位
        /// </summary>
        /// <param name="para"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string SubDouble(this double para, int length)
        {
            string result = para.ToString();
            var results = result.Split(new char[] { '.' });
            result = results[0];

            if (results.Length >= 2)
            {
                result = result + "." + (results[1].Length >= length ? results[1].Substring(0, length) : results[1]);
            }
            return result;
        }

        /// <summary>
        /// Rounds to two decimals through the "0.00" format and parses the text back. 3.14159
        /// becomes 3.14. If the text cannot be parsed back, the original value is returned.
        /// </summary>
        public static double SubDouble2(this double para)
        {
            try
            {
                string result = para.ToString("0.00");
                return System.Convert.ToDouble(result);
            } 
            catch 
            {
                return para;
            }
        }

        /// <summary>
        /// Formats with thousands grouping and no decimals in the current culture, so 1234567.8
        /// gives "1,234,568" under an English culture.
        /// </summary>
        public static string SubPara(this double para)
        {
            try
            {
                string result = para.ToString("N0");
                return result;
            }
            catch
            {
                return System.Convert.ToInt64(para).ToString();
            }
        }
        /// <summary>
        /// 文件或目录路径转换为linux格式
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static string LinuxConvert(this string para, string machineId = "", bool isAbsolute = true)
        {
            if (string.IsNullOrEmpty(para))
            {
                return para;
            }
            MachineInfo model = GetMachineInfo(machineId);
            if (model == null)
            {
                return para;
            }
            if (model.ServerOS == OSType.ePLANTFORM_WINDOWS)
            {
                para = para.Replace("/", "\\");
                // The string literal is two backslashes. Each pair left by the conversion, as in
                // "a//b", collapses to one in a single pass, giving "a\b".
                para = para.Replace("\\\\", "\\");
                return para;
            }
            else
            {
                para = para.Replace("\\", "/");
                // After the conversion, runs of two slashes are halved once, so "dir\\file"
                // becomes "dir/file".
                para = para.Replace("//", "/");
                if (isAbsolute)
                {
                    if (para.IndexOf("/") != 0)
                    {
                        para = "/" + para;
                    }
                }
                else
                {
                    // In relative mode only one leading '/' is removed. Since backslashes were
                    // already converted above, the backslash test that follows finds none at the
                    // start.
                    if (para.IndexOf('/') == 0)
                    {
                        para = para.Substring(1);
                    }
                    if (para.IndexOf('\\') == 0)
                    {
                        para = para.Substring(1);
                    }
                }
                return para;
            }
        }
        /// <summary>
        /// 获取程序当前文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentDirectory()
        {
            // Uses the process working directory, which depends on how the program was launched.
            // The added backslash lets callers append a name directly.
            string path = System.IO.Directory.GetCurrentDirectory();
            path += "\\";
            return path;
        }

        #region 创建配置文件路径

        /// <summary>
        /// 获取客户端配置文件路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetClientConfigPath(string fileName)
        {
            // Creates the subfolder for the fixed client key before returning the file path inside
            // it. GetFullPath with a null file name returns just that folder.
            string configAddress = GetFullPath(CommonMachinId, null);
            if (!System.IO.Directory.Exists(configAddress))
            {
                System.IO.Directory.CreateDirectory(configAddress);
            }
            return GetFullPath(CommonMachinId, fileName);
        }

        /// <summary>
        /// 获取用户配置文件路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetUserConfigPath(string fileName)
        {
            // Same layout as the client path but keyed by the logged-in user's name.
            // LoginCloudUser must be set first, or reading userName throws.
            string configAddress = GetFullPath(Resource.LoginCloudUser.userName, null);
            if (!System.IO.Directory.Exists(configAddress))
            {
                System.IO.Directory.CreateDirectory(configAddress);
            }
            return GetFullPath(Resource.LoginCloudUser.userName, fileName);
        }

        /// <summary>
        /// 单出来程序config绝对路径
        /// </summary>
        /// <returns></returns>
        public static string GetFullPath()
        {
            return GetFullPath(null, null);
        }

        public static string GetFullPath(string fileName)
        {
            return GetFullPath(null, fileName);
        }

        /// <summary>
        /// 拼接当前程序config文件下的(config或设定ip)文件目录(含文件名)
        /// </summary>
        /// <param name="machineId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetFullPath(this string machineId, string fileName)
        {
            // Ensures a "config" folder under the working directory. When an id is given it adds a
            // subfolder named by JsonHelper.GetMD5String of JsonHelper.Encrypt(id), so each id
            // maps to a fixed folder name.
            string path = GetCurrentDirectory() + "config";
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            path += "\\";
            if (!string.IsNullOrEmpty(machineId))
            {
                string newMachineId = JsonHelper.Encrypt(machineId);
                newMachineId = JsonHelper.GetMD5String(newMachineId);
                path += newMachineId;
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                path += "\\";
            }

            if (!string.IsNullOrEmpty(fileName))
            {
                // Only the text after the last '/' is kept, so "a/b.json" is stored as "b.json"
                // directly in the folder. Backslashes are not treated as separators here.
                string[] para = fileName.Split(new char[] { '/' });
                if (para.Length > 0)
                {
                    path += para[para.Length - 1];
                }
            }
            return path;
        }

        /// <summary>
        /// 获取客户端下的temp目录
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetTempPath(string fileName)
        {
            // Ensures a "temp" folder under the working directory. Unlike GetFullPath, the file
            // name is appended as given, with no splitting.
            string path = GetCurrentDirectory() + "temp";
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            path += "\\";

            if (!string.IsNullOrEmpty(fileName))
            {
                path += fileName;
            }
            return path;
        }
        #endregion

        /// <summary>
        /// 依赖对象获Window对象
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Window GetWindow(this FrameworkElement element)
        {
            if (element == null)
            {
                return null;
            }
            if (element is Window)
            {
                return element as Window;
            }
            else
            {
                return GetWindow(element.Parent as FrameworkElement);
            }
        }

        /// <summary>
        /// 依赖对象获BaseWindow对象
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static BaseWindow GetBaseWindow(this FrameworkElement element)
        {
            if (element == null)
            {
                return null;
            }
            if (element is BaseWindow)
            {
                return element as BaseWindow;
            }
            else
            {
                return GetBaseWindow(element.Parent as FrameworkElement);
            }
        }

        /// <summary>
        /// 打开浏览器
        /// </summary>
        public static void OpenBrower(this string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            // The URL goes to Process.Start, which on the .NET Framework opens it with the shell's
            // default handler. Null or empty input does nothing.
            System.Diagnostics.Process.Start(url);
        }

        /// <summary>
        /// Replaces each character that Windows forbids in file names with '-', so "a:b/c?" becomes
        /// "a-b-c-". The path must not be null.
        /// </summary>
        public static string ReplaceString(this string path)
        {
            var replaceStr = new List<string>() { @"\", "/", ":", "*", "?", @"""", "<", ">", "|" };
            foreach (var str in replaceStr)
            {
                path = path.Replace(str, "-");
            }
            return path;
        }

        /// <summary>
        /// 替换指定字符串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="oldValue"></param>
        /// <returns></returns>
        public static string ReplaceString(this string value, List<string> oldValue, string newValue = "")
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            // Replacements are applied one after another in list order, so a later entry also sees
            // text produced by an earlier one. String.Replace throws on an empty entry.
            foreach (var orgChar in oldValue)
            {
                value = value.Replace(orgChar, newValue);
            }
            return value;
        }

        /// <summary>
        /// 替换连续字符
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static string ReplaceEx(this string param, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(param))
            {
                return param;
            }
            if (string.IsNullOrEmpty(oldValue))
            {
                return param;
            }
            if (param.IndexOf(oldValue) == -1)
            {
                return param;
            }
            while (true)
            {
                if (param.IndexOf(oldValue) == -1)
                {
                    break;
                }
                param = param.Replace(oldValue, newValue);
            }
            return param;
        }

        /// <summary>
        /// 匹配单独的操作系统
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        public static string MatchServerVersion(this string ver)
        {
            Regex reg = new Regex(@"Windows(\(R\))?\s*Server\s*(\d*)");
            Match match = reg.Match(ver);
            if (!match.Success)
            {
                return ver;
            }
            if (match.Groups.Count != 3)
            {
                return ver;
            }
            string value = match.Groups[2].Value;
            if (string.IsNullOrEmpty(value))
            {
                return ver.Substring(match.Index, match.Length);
            }
            return "Windows Server " + value;
        }

        /// <summary>
        /// 判断是否是数字
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static bool IsNumber(this string param)
        {
            if (string.IsNullOrEmpty(param))
            {
                return false;
            }
            int result = 0;
            if (!int.TryParse(param, out result))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// IP地址装换为int
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static long ConvertIPToInt(this string ipAddress)
        {
            try
            {
                char[] splitchar = { '.', ',', ':' };
                String[] ip = ipAddress.Split(splitchar, 4);

                String ip1 = ip[0].ToString();
                // An empty part, as in "1..3.4", counts as 0 instead of failing.
                ip1 = String.IsNullOrEmpty(ip1) ? "0" : ip1;

                String ip2 = ip[1].ToString();
                ip2 = String.IsNullOrEmpty(ip2) ? "0" : ip2;

                String ip3 = ip[2].ToString();
                ip3 = String.IsNullOrEmpty(ip3) ? "0" : ip3;

                String ip4 = ip[3].ToString();
                ip4 = String.IsNullOrEmpty(ip4) ? "0" : ip4;

                uint ipInt1 = uint.Parse(ip1);
                uint ipInt2 = uint.Parse(ip2);
                uint ipInt3 = uint.Parse(ip3);
                uint ipInt4 = uint.Parse(ip4);

                // Each octet is shifted into its byte position and the results are added together;
                // the uint result is widened to long on return.
                uint formatIP = (uint)(ipInt1 << 24);
                formatIP += (uint)(ipInt2 << 16);
                formatIP += (uint)(ipInt3 << 8);
                formatIP += ipInt4;

                return formatIP;

            }
            catch
            {
                return -999L;
            }
        }

        /// <summary>
        /// 将整型IP地址还原为点分十进制的形式
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static string ConvertIntToIP(this long ipAddress)
        {
            try
            {
                long sec1 = (ipAddress & 0xff000000);
                sec1 >>= 24;
                long sec2 = (ipAddress & 0x00ff0000);
                sec2 >>= 16;
                long sec3 = (ipAddress & 0x0000FF00);
                sec3 >>= 8;
                long sec4 = (ipAddress & 0x000000FF);

                string orgIP = String.Format("{0}.{1}.{2}.{3}", System.Convert.ToString(sec1), System.Convert.ToString(sec2),
                    System.Convert.ToString(sec3), System.Convert.ToString(sec4));
                return orgIP;
            }
            catch
            {
                return null;
            }
        }


        public static string CheckIPString(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                return ipAddress;
            }

            try
            {
                long ip = ConvertIPToInt(ipAddress);
                if (ip == -999L)
                {
                    return ipAddress;
                }

                string convertIp = ConvertIntToIP(ip);
                return convertIp;
            }
            catch
            {
                return ipAddress;
            }
        }

        /// <summary>
        /// 匹配符合格式的IP地址
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public static HttpsResult IsMatchIPList(this string ipAddress)
        {
            HttpsResult result = new HttpsResult();
            bool flag = false;
            Regex regex = null;

            foreach (var pattern in PatternsEx.PatternsIPList)
            {
                regex = new Regex(pattern);
                flag = regex.IsMatch(ipAddress);
                if (flag)
                {
                    break;
                }
            }
            if (!flag)
            {
                result.errorcode = "-1";
                result.errormeg = "IP地址(或范围)格式不正确.";
                return result;
            }

            if (ipAddress.IndexOf("-") == -1)
            {
                result.errorcode = "0";
                return result;
            }
            var ips = ipAddress.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // A range whose two ends are equal is accepted, and errormeg carries that single
            // address so the caller can treat it as one IP.
            if (ips[0] == ips[1])
            {
                result.errorcode = "0";
                result.errormeg = ips[0];
                return result;
            }
            long ipBegin = ipAddress.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[0].ConvertIPToInt();
            long ipEnd = ipAddress.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)[1].ConvertIPToInt();
            if (ipBegin > ipEnd)
            {
                result.errorcode = "-1";
                result.errormeg = "IP起止范围不正确.";
                return result;
            }
            result.errorcode = "0";
            return result;
        }

        /// <summary>
        /// A single address, or both ends of an "a-b" range, must parse with IPAddress.TryParse.
        /// Unlike IsMatchIPList, the order of the range ends is not checked. The input must not be
        /// null.
        /// </summary>
        public static bool IsMatchIP(this string ip)
        {
            IPAddress tmp_ip;
            if (ip.IndexOf("-") == -1)
            {
                if (IPAddress.TryParse(ip, out tmp_ip))
                {
                    return true;
                }
                return false;
            }
            var tmp_ips = ip.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (IPAddress.TryParse(tmp_ips[0], out tmp_ip) && IPAddress.TryParse(tmp_ips[1], out tmp_ip))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 拦截到的木马程序匹配
        /// </summary>
        /// <param name="logContent"></param>
        /// <returns></returns>
        public static List<LogInfoVO> SplitLog(this string logContent)
        {
            logContent = logContent.ReplaceString(new List<string>() { "\r", "\n", "\v" }, " ");
            string match1 = string.Empty;
            string match2 = string.Empty;
            string match3 = string.Empty;

            #region modleName后边对应的是html,不需要匹配,取出来

            string modleName = "网页浏览实时防护";
            int modleNameIndex = logContent.IndexOf(modleName);
            if (modleNameIndex != -1)
            {
                // Skips the module name plus one following character. match1 keeps everything up
                // to that point, and the file text starts right after it.
                modleNameIndex += modleName.Length + 1;
                match1 = logContent.Substring(0, modleNameIndex);
                // The end of the file text is the first marker, or the second marker if the first
                // is missing. If neither appears, the whole line is tokenised as ordinary text.
                int htmlFileEnd = logContent.IndexOf("已被拦截");
                if (htmlFileEnd  == -1)
                {
                    htmlFileEnd = logContent.IndexOf("未拦截");
                }

                if (htmlFileEnd == -1)
                {
                    match1 = logContent;
                }
                else
                {
                    // The two characters just before the marker are left out of the file segment
                    // and moved into match3 together with the marker and the rest of the line.
                    match2 = logContent.Substring(modleNameIndex, htmlFileEnd - modleNameIndex - 2);
                    match3 = logContent.Substring(htmlFileEnd - 2);
                }
            }
            else
            {
                match1 = logContent;
            }

            #endregion

            List<LogInfoVO> m_entity = new List<LogInfoVO>();
            Regex reg = new Regex(@"(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})");
            Match match;
            string s;
            while (true)
            {
                // Each pass splits off the text before the next match and the match itself, then
                // continues on the remainder. The text left after the last match is added as a
                // final plain segment.
                match = reg.Match(match1);
                if (!match.Success)
                {
                    m_entity.Add(new LogInfoVO() { KeyWord = match1, IsIPAddress = false });
                    break;
                }

                s = match1.Substring(0, match.Index);
                m_entity.Add(new LogInfoVO() { KeyWord = s, IsIPAddress = false });

                s = match1.Substring(match.Index, match.Length);
                m_entity.Add(new LogInfoVO() { KeyWord = s, IsIPAddress = true });
                match1 = match1.Substring(match.Index + match.Length);
            }

            if (!string.IsNullOrEmpty(match2))
            {
                m_entity.Add(new LogInfoVO() { KeyWord = match2, IsIPAddress = false, IsFile = true });
            }

            if (!string.IsNullOrEmpty(match3))
            {
                while (true)
                {
                    match = reg.Match(match3);
                    if (!match.Success)
                    {
                        m_entity.Add(new LogInfoVO() { KeyWord = match3, IsIPAddress = false });
                        break;
                    }

                    s = match3.Substring(0, match.Index);
                    m_entity.Add(new LogInfoVO() { KeyWord = s, IsIPAddress = false });

                    s = match3.Substring(match.Index, match.Length);
                    m_entity.Add(new LogInfoVO() { KeyWord = s, IsIPAddress = true });
                    match3 = match3.Substring(match.Index + match.Length);
                }
            }
            // Removes the empty segments produced when an address starts the text or two addresses
            // sit next to each other, so the result alternates only real content.
            m_entity.RemoveAll(A => string.IsNullOrEmpty(A.KeyWord));
            return m_entity;
        }

        /// <summary>
        /// 比较BackgroundWork线程Sleep
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
        /// <param name="callBack"></param>
        public static void ThreadSleep(int millisecondsTimeout = 300, Action callBack = null)
        {
            BackgroundWorker tmp_bg_worker = new BackgroundWorker();
            tmp_bg_worker.RunWorkerCompleted += (sender, e) =>
            {
                if (callBack != null)
                {
                    callBack();
                }
                try
                {
                    tmp_bg_worker.Dispose();
                    tmp_bg_worker = null;
                }
                catch 
                {
                
                }
            };

            tmp_bg_worker.DoWork += (sender, e) =>
            {
                Thread.Sleep(millisecondsTimeout);

            };
            tmp_bg_worker.RunWorkerAsync();
        }


        /// <summary>
        /// 比较BackgroundWork线程执行
        /// </summary>
        /// <param name="call_back"></param>
        /// <param name="call_back_completed"></param>
        public static void RunWorkerAsync(Action call_back = null, Action call_back_completed = null)
        {
            BackgroundWorker tmp_bg_worker = new BackgroundWorker();
            tmp_bg_worker.RunWorkerCompleted += (sender, e) =>
            {
                if (call_back_completed != null)
                {
                    call_back_completed();
                }
                try
                {
                    tmp_bg_worker.Dispose();
                    tmp_bg_worker = null;
                }
                catch
                {

                }
            };

            tmp_bg_worker.DoWork += (sender, e) =>
            {
                if (call_back != null)
                {
                    call_back();
                }
            };
            tmp_bg_worker.RunWorkerAsync();
        }

        /// <summary>
        /// 屏幕截图
        /// </summary>
        /// <returns></returns>
        public static BitmapSource CreateBitmapSource(this FrameworkElement visual)
        {
            RenderTargetBitmap renderTarget = null;
            try
            {
                // The bitmap's DPI is scaled by the cached DefaultDPI, so at a scale of 1 it is
                // the WPF standard 96.
                double dpiX = 96 * Resource.DefaultDPI;//设置图片的DPI
                double dpiY = 96 * Resource.DefaultDPI;
                // Pixel size is taken from ActualWidth and ActualHeight cut down to whole numbers.
                // An element not yet laid out has zero size, RenderTargetBitmap throws, and the
                // method returns null.
                renderTarget = new RenderTargetBitmap((int)visual.ActualWidth, (int)visual.ActualHeight, dpiX, dpiY, System.Windows.Media.PixelFormats.Default);
                renderTarget.Render(visual);
                return renderTarget;
            }
            catch (Exception)
            {
                renderTarget = null;
                return renderTarget;
            }
        }

        /// <summary>
        /// 文本转文档
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static FlowDocument ConvertFlowDocument(this string text)
        {
            FlowDocument document = null;
            try
            {
                // Text that mentions "flowdocument" in any case is treated as serialized XAML;
                // anything else is wrapped as one plain paragraph.
                if (string.IsNullOrEmpty(text) || text.ToLower().IndexOf("FlowDocument".ToLower()) == -1)
                {
                    Paragraph para = new Paragraph();
                    para.Inlines.Add(text);
                    document = new FlowDocument();
                    document.Blocks.Add(para);
                    return document;
                }
                else
                {
                    MemoryStream strm = new MemoryStream(Encoding.UTF8.GetBytes(text));
                    // A root element that is not a FlowDocument makes the cast yield null, and
                    // that null is returned. Malformed XAML throws and falls through to the
                    // plain-text wrapping in the catch.
                    document = XamlReader.Load(strm) as FlowDocument;
                    strm.Close();
                    strm.Dispose();
                    return document;
                }
            }
            catch
            {
                Paragraph para = new Paragraph();
                para.Inlines.Add(text);
                document = new FlowDocument();
                document.Blocks.Add(para);
                return document;
            }
        }

        /// <summary>
        /// Reads the Windows edition name from the registry under HKLM. Any failure, including a
        /// missing key or value, returns an empty string.
        /// </summary>
        public static string GetProductName()
        {
            string value = String.Empty;
            try
            {
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
                value = registryKey.GetValue("ProductName").ToString();
                registryKey.Close();
                return value;
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Returns the main window's horizontal DPI divided by 96, so 144 dpi gives 1.5. Any
        /// failure, including no main window yet, returns 1.0. A non-1 scale is logged together
        /// with the working-area size.
        /// </summary>
        private static double GetDPI()
        {
            try
            {
                var hwndSource = new WindowInteropHelper(Application.Current.MainWindow);
                var graphics = System.Drawing.Graphics.FromHwnd(hwndSource.Handle);
                double dpi = graphics.DpiX / 96f;
                
                if (dpi != 1.0)
                {
                    System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                    int width = rect.Width;
                    int height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
                    ClientLog.ConsoleLog(string.Format("DPI：{0}  分辨率：{1} * {2}", dpi, width, height));
                }
                return dpi;
            }
            catch
            {
                return 1.0;
            }
        }

        /// <summary>
        /// Turns physical pixels into WPF device-independent units using the cached scale: 1920 at
        /// 1.5 gives 1280.
        /// </summary>
        public static double ConvertDPI(double value)
        {
            try
            {
                double result = value / Resource.DefaultDPI;
                return result;
            } 
            catch 
            {
                return value;
            }
        }


        /// <summary>
        /// Maps a single protection-type flag to its label: 2, 0x100 and 0x200 give "plug-in", 4
        /// "reverse proxy", 8 "self-compiled", 16 "mandatory access control", 0x20 "port
        /// protection", and 0x80 "brute-force protection". Combined flags, or any other value,
        /// return an empty string.
        /// </summary>
        public static string getProtectTypeName(this uint param_statuc_type)
        {
            if (param_statuc_type == 2)
            {
                return "插件";
            }
            if (param_statuc_type == 4)
            {
                return "反向代理";
            }
            if (param_statuc_type == 8)
            {
                return "自编译";
            }
            if (param_statuc_type == 16)
            {
                return "强制访问控制";
            }
            if (param_statuc_type == 0x0020)
            {
                return "端口防护";
            }
            if (param_statuc_type == 0x0080)
            {
                return "防暴力破解";
            }
           
            if (param_statuc_type == 0x0100)
            {
                return "插件";
            }

            if (param_statuc_type == 0x0200)
            {
                return "插件";
            }
            return "";
        }

        /// <summary>
        /// Companion to getProtectTypeName with the same flag values, returning a one-sentence
        /// description for each. Flags 2, 0x100 and 0x200 share one text, and unmatched values
        /// return "".
        /// </summary>
        public static string getServiceDesc(this uint param_statuc_type)
        {
            if (param_statuc_type == 2)
            {
                return "官方支持的扩展模块插件，用于增强此服务的安全性。";
            }
            if (param_statuc_type == 4)
            {
                return "使用反向代理的方式进行安全防护。";
            }
            if (param_statuc_type == 8)
            {
                return "将安全模块代码编译到服务进行安全防护。";
            }
            if (param_statuc_type == 16)
            {
                return "使用内核级强制访问控制规则，增强安全性。";
            }
            if (param_statuc_type == 0x0020)
            {
                return "用于封闭此端口，禁止外网访问，只允许局域网内用户访问。";
            }
            if (param_statuc_type == 0x0080)
            {
                return "限制单个IP的尝试登陆次数。";
            }

            if (param_statuc_type == 0x0100)
            {
                return "官方支持的扩展模块插件，用于增强此服务的安全性。";
            }

            if (param_statuc_type == 0x0200)
            {
                return "官方支持的扩展模块插件，用于增强此服务的安全性。";
            }

            return "";
        }


        /// <summary>
        /// Accepts three absolute forms: a Unix path starting with '/', an NT device path starting
        /// with "\Device", or a drive letter from C to Z followed by ":\". "D:\x" is true; "A:\x"
        /// and the bare "d:" are false.
        /// </summary>
        public static bool CheckPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (path.StartsWith("/"))
            {
                return true;
            }
            else if (path.StartsWith("\\Device"))
            {
                return true;
            }
            else
            {
                if (path.Length > 2)
                {
                    char c0 = path[0];
                    char c1 = path[1];
                    char c2 = path[2];

                    if ((c0 >= 'c' && c0 <= 'z') || (c0 >= 'C' && c0 <= 'Z'))
                    {
                        if (c1 == ':' && c2 == '\\')
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Asks the cloud API for a single-login token and reports it only through callback. The
        /// token is the Sign field of the result's data, and an empty string is passed on any error
        /// code or unparsable data.
        /// </summary>
        public static void GetTempToken(Action<string> callback) 
        {
            Action<HttpsResult> call_back_com = (HttpsResult result) =>
            {
                if (result.errorcode == "0")
                {
                    var model = JsonHelper.FromJsonString<SignModel>(result.data.ToString());
                    if (model == null)
                    {
                        callback("");
                        return;
                    }

                    callback(model.Sign);
                    return;
                }
                callback("");
            };
            CloudAPIHelper.ExecAPI(eCloudAPIType.get_token_to_single_login, true, true, false, false, call_back_com);
        }

        /// <summary>
        /// Returns the cached address if one is already known. Otherwise it asks the public lookup
        /// service, takes the first comma-separated field of the JSON reply, keeps the text after
        /// its first ':' and strips the quotes.
        /// </summary>
        public static string GetMachineIP()
        {
            try
            {
                if (!string.IsNullOrEmpty(_machineIP))
                    return _machineIP;

                var strUrl = "https://ipinfo.io/json";
                var req = WebRequest.Create(strUrl);
                var res = req.GetResponse();
                var streamReceive = res.GetResponseStream();
                var ms = new MemoryStream();
                streamReceive.CopyTo(ms);

                streamReceive.Close();
                string result = Encoding.Default.GetString(ms.ToArray());
                string[] IPNames = result.Split(',');
                result = IPNames[0].Split(':')[1];
                _machineIP = result.Replace("\"", "");
                ms.Close();

                return _machineIP;
            }
            catch
            {
                string hostName = Dns.GetHostName();
                IPHostEntry ipEntry = Dns.GetHostEntry(hostName);
                IPAddress ip = ipEntry.AddressList.FirstOrDefault(a => a.AddressFamily.ToString() == "InterNetwork");
                if (ip != null)
                {
                    _machineIP = ip.ToString();
                    return _machineIP;
                }
                return "0.0.0.0";
            }
        }
        #endregion Methold
    }
}
