/*
 * Reads XML files from disk and moves files between this client and a remote machine through the
 * JRpc transfer calls. Each transfer method first resolves the machine id through
 * Resource.GetMachineInfo and requires a non-empty first entry in its hids; the whole hids array
 * is then passed to the transfer call. Failed checks return false or null. ReadXmlDocument also
 * logs load errors through ClientLog, and RecvConfig logs a failed download.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

namespace PC.Common
{
    /// <summary>
    /// XML 操作类
    /// </summary>
    public static class XmlOperate
    {
        /// <summary>
        /// 读取Xml文件
        /// </summary>
        /// <param name="fullPath">磁盘路径</param>
        /// <returns>文档对象</returns>
        public static XmlDocument ReadXmlDocument(string fullPath)
        {
            // An empty path or a missing file returns null without any log entry, so callers
            // cannot tell this case from a parse failure.
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath))
            {
                return null;
            }

            XmlDocument xmlDoc = null;
            ClientLogVO vo = null;
            XmlDocument document;
            try
            {
                xmlDoc = new XmlDocument();
                // Clearing the resolver stops the loader from fetching external DTDs or entities
                // that the file references.
                xmlDoc.XmlResolver = null;
                // Keeps whitespace nodes so the document retains its original layout if it is
                // written back.
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.Load(fullPath);

                // Clone makes a deep copy, and the caller receives that copy rather than the
                // instance that did the loading.
                document = xmlDoc.Clone() as XmlDocument;
                xmlDoc = null;

                return document;
            }
            catch (Exception ex)
            {
                // Any load or parse error becomes a log record tagged with the file path, and the
                // method then returns null.
                vo = ClientLog.Convert(ex);
                vo.Desc = string.Format("XML文件：{0}", fullPath);
                ClientLog.ConsoleLog(vo);

                return null;
            }
        }

        /// <summary>
        /// 发送配置文件
        /// </summary>
        /// <param name="machineId">主机ID</param>
        /// <param name="remotePath">远程文件路径</param>
        /// <param name="localPath">local config path</param>
        /// <returns></returns>
        public static bool SendConfig(string machineId, string remotePath, string localPath)
        {
            MachineInfo machineInfo = Resource.GetMachineInfo(machineId);
            if (machineInfo == null || machineInfo.hids == null || string.IsNullOrEmpty(machineInfo.hids[0]))
            {
                return false;
            }

            if (string.IsNullOrEmpty(localPath) || string.IsNullOrEmpty(remotePath))
            {
                return false;
            }

            if (!File.Exists(localPath))
            {
                return false;
            }

            Encoding encoding = Resource.GetEncoding(localPath);

            Byte[] data = FileOperate.ReadBytes(localPath);

            //小文件，可以直接在请求包发送，效率和稳定性比较高
            if (data.Length < 60000)
            {
                JRpc.DataTransfer.DataTransfer dt = new JRpc.DataTransfer.DataTransfer();

                ECR er = dt.call_fast_small_data_transfer_write(machineInfo.hids, remotePath, data, true, null);
                // The ECR result is converted to bool for the caller.
                return (bool)er;
            }
            else
            {
                JRpc.FileTransferSeal.FileTransferSeal fts = new JRpc.FileTransferSeal.FileTransferSeal();
                ECR omg = fts.call_upload_file(machineInfo.hids, localPath, remotePath, true, null);
                return (bool)omg;
            }
        }

        /// <summary>
        /// 发送文件
        /// </summary>
        /// <param name="machineId">主机ID</param>
        /// <param name="remotePath">远程文件路径</param>
        /// <param name="localPath">local path</param>
        /// <returns></returns>
        public static bool UploadFile(string machineId, string remotePath, string localPath)
        {
            MachineInfo machineInfo = Resource.GetMachineInfo(machineId);
            if (machineInfo == null || machineInfo.hids == null || string.IsNullOrEmpty(machineInfo.hids[0]))
            {
                return false;
            }

            if (string.IsNullOrEmpty(localPath) || string.IsNullOrEmpty(remotePath))
            {
                return false;
            }

            if (!File.Exists(localPath))
            {
                return false;
            }

            // Unlike SendConfig, this method does not split by size: every file goes through
            // call_upload_file.
            JRpc.FileTransferSeal.FileTransferSeal fts = new JRpc.FileTransferSeal.FileTransferSeal();
            ECR omg = fts.call_upload_file(machineInfo.hids, localPath, remotePath, true, null);
            return (bool)omg;
        }

        /// <summary>
        /// 接收配置文件
        /// </summary>
        /// <param name="machineId">主机ID</param>
        /// <param name="server_xml_path">server xml path </param>
        /// <param name="local_path">local path</param>
        /// <returns>返回磁盘路径</returns>
        public static string RecvConfig(string machineId, string server_xml_path, string local_path = "")
        {
            MachineInfo machineInfo = Resource.GetMachineInfo(machineId);
            if (machineInfo == null || machineInfo.hids == null || string.IsNullOrEmpty(machineInfo.hids[0]))
            {
                return null;
            }

            //获取服务器文件信息，保存在客户端的路径
            // c:\app\pc\data\MachineId\Document\a.xml
            if (string.IsNullOrEmpty(local_path))
            {
                // The default location is derived from the machine id and the server path, as in
                // the example path above.
                local_path = Resource.GetFullPath(machineId, server_xml_path);
            }

            JRpc.FileTransferSeal.FileTransferSeal fts = new JRpc.FileTransferSeal.FileTransferSeal();
            ECR er = fts.call_download_conf_file(machineInfo.hids, local_path, server_xml_path, true, null);

            // On success, the method returns the path the file was downloaded to, whether it was
            // passed in or derived.
            if ((bool)er)
            {
                return local_path;
            }
            // A failure is logged with the machine IP, the server path and the ECR description. An
            // unknown machine returns null earlier without any log entry.
            ClientLog.ConsoleLog("服务端文件错误：" + machineInfo.ip + "-" + server_xml_path + "-" + er.Desc());
            return null;
        }
    }

}
