/*
 * Writes a timestamped debug line to the console and appends it to runlog\debug_<date>.log under
 * the current directory, one file per local day. A null or empty message writes nothing. Any
 * exception is swallowed and reported only through a false return.
 */
using System;
using System.IO;

namespace PC.Common
{
    public static class DebugLog
    {
        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public static bool WriteLine(string log)
        {
            if (string.IsNullOrEmpty(log))
            {
                return false;
            }

            try
            {
                // The timestamp is precise to the second, so a message "start" becomes "yyyy-MM-dd
                // HH:mm:ss start".
                var log_text = string.Format("{0} {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), log);
                Console.WriteLine(log_text);

                //写入文件
                var currentPath = Resource.GetCurrentDirectory() + "runlog";
                if (!Directory.Exists(currentPath))
                {
                    Directory.CreateDirectory(currentPath);
                }
                currentPath = currentPath + "\\debug_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                FileStream fs;
                if (File.Exists(currentPath))
                {
                    // When the file already exists, an extra line break is added, and together
                    // with WriteLine's own break this leaves a blank line between entries. The
                    // first entry of a new file gets no extra break.
                    log_text = string.Format("{0}\r\n", log_text);
                    fs = new FileStream(currentPath, FileMode.Append, FileAccess.Write);
                }
                else
                {
                    fs = new FileStream(currentPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                }
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);

                sw.WriteLine(log_text);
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

            return false;
        }
    }
}
