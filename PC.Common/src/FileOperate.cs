/*
 * Reads and writes whole files as text or bytes, logging every exception through
 * ClientLog.ConsoleLog and returning an empty string, null or false instead. The encrypted pair
 * builds on the text pair. SaveEncryptFile turns an object into text with JsonHelper.Encrypt and
 * writes it through Save. ReadDecryptFile reads it back through Read and passes it to
 * JsonHelper.Decrypt. Text is written with Encoding.Default but read with whatever encoding
 * Resource.GetEncoding returns for the file.
 */
using System;
using System.IO;
using System.Text;

namespace PC.Common
{
    public static class FileOperate
    {
        /// <summary>
        ///  读取文件内容
        /// </summary>
        public static string Read(string fileName)
        {
            // Resource.GetEncoding is called before the overload below runs its null and existence
            // checks.
            return Read(fileName, Resource.GetEncoding(fileName));
        }
        public static string Read(string fileName, Encoding encode)
        {
            // A null, empty or missing path yields an empty string, which callers cannot tell
            // apart from an empty file or a failed read.
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            if (!File.Exists(fileName))
            {
                return string.Empty;
            }
            try
            {
                //解决多线程读取同一个文件的情况
                FileStream FStream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                // The reader decodes the whole content with the given encoding.
                // FileShare.ReadWrite on the stream lets this open succeed while another handle
                // has the file open for writing.
                StreamReader StreamReader = new StreamReader(FStream, encode);
                string TContent = StreamReader.ReadToEnd();
                StreamReader.Close();
                StreamReader.Dispose();
                StreamReader = null;
                FStream.Close();
                FStream.Dispose();
                FStream = null;
                return TContent;

            }
            catch (Exception ex)
            {
                // Any I/O or decoding failure is logged and reported as an empty string.
                ClientLog.ConsoleLog(ex);
                return string.Empty;
            }
        }
        /// <summary>
        /// 读取文件中全部字节
        /// </summary>
        public static byte[] ReadBytes(string path)
        {
            // Unlike Read, a null, empty or missing path gives null rather than an empty result.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            try
            {
                FileStream fs = File.OpenRead(path);
                // The buffer is sized to the file length up front, and the loop keeps reading
                // because one Read may return fewer bytes than asked. For a 10-byte file read as 6
                // and then 4 bytes, index moves to 6 and count drops to 4, so the second call
                // fills bytes 6 to 9.
                byte[] bytes = new byte[fs.Length];
                int index = 0; int count = bytes.Length;
                while (count > 0)
                {
                    int n = fs.Read(bytes, index, count);
                    count -= n;
                    index += n;
                }
                fs.Close();
                fs.Dispose();
                fs = null;
                return bytes;
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                return null;
            }
        }
        /// <summary>
        /// 保存文本至文件
        /// </summary>
        public static bool Save(string path, string textContent)
        {
            try
            {
                // FileMode.Create truncates an existing file, so the new text fully replaces the
                // old content. A missing directory makes this throw, and the method returns false.
                FileStream Fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite); //如果path不存在，则创建
                StreamWriter Sw = new StreamWriter(Fs, Encoding.Default);
                Sw.Write(textContent);
                Sw.Close();
                Fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                return false;
            }
        }
        public static bool Save(string path, byte[] fileBytes, bool overwrite = false)
        {
            try
            {
                // The directory is everything before the last backslash, so C:\data\a.bin creates
                // C:\data if needed. A path with no backslash makes Substring throw, and the
                // method returns false.
                int index = path.LastIndexOf("\\");
                string dir = path.Substring(0, index);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // Any existing file is deleted before it is recreated below.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (FileStream Fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
                {
                    using (Stream stream = Fs)
                    {
                        stream.Write(fileBytes, 0, fileBytes.Length);
                        stream.Close();
                    }
                    Fs.Close();
                };
                return true;
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                return false;
            }
        }
        /// <summary>
        /// 存储加密数据至文档
        /// </summary>
        public static bool SaveEncryptFile(this object param, string file_path)
        {
            // A null object writes nothing and returns false. Otherwise the result is whatever the
            // text Save returns.
            if (param == null)
            {
                return false;
            }
            string txtContent = JsonHelper.Encrypt(param);
            return FileOperate.Save(file_path, txtContent);
        }
        /// <summary>
        /// 读取加密文档数据
        /// </summary>
        public static T ReadDecryptFile<T>(string file_path)
        {
            // An empty or failed read returns default(T), which is null for reference types,
            // without calling Decrypt.
            string jsonContent = FileOperate.Read(file_path);
            if (string.IsNullOrEmpty(jsonContent))
            {
                return default(T);
            }
            return JsonHelper.Decrypt<T>(jsonContent);
        }
    }
}
