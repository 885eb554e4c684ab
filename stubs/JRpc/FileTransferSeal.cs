// Stand-in for the agent RPC library, namespace JRpc.FileTransferSeal (file upload/download to the agent):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.FileTransferSeal
{
    public delegate void upload_file_end_delegate(ECR ec);
    public delegate void download_file_end_delegate(ECR ec);

    public class FileTransferSeal
    {
        public event upload_file_end_delegate event_upload_file_end_delegate;
        public event download_file_end_delegate event_download_file_end_delegate;

        // Uploads copy the local file into the host's file store; downloads write the stored file to the local path.
        private static void Upload(Host h, string local_path, string remote_path) { h.WriteFile(remote_path, System.IO.File.ReadAllBytes(local_path)); }
        private static void Download(Host h, string local_path, string remote_path)
        {
            byte[] data = h.ReadFile(remote_path);
            string dir = System.IO.Path.GetDirectoryName(local_path);
            if (!string.IsNullOrEmpty(dir)) System.IO.Directory.CreateDirectory(dir);
            System.IO.File.WriteAllBytes(local_path, data);
        }

        public void call_upload_file_async(string[] hids, string local_path, string remote_path)
            { Rpc.Post(hids, h => Upload(h, local_path, remote_path), e => event_upload_file_end_delegate?.Invoke(e)); }
        public void call_download_file_async(string[] hids, string local_path, string remote_path)
            { Rpc.Post(hids, h => Download(h, local_path, remote_path), e => event_download_file_end_delegate?.Invoke(e)); }
        public ECR call_upload_file(string[] hids, string local_path, string remote_path, bool flag, object user_param = null)
            { return Rpc.Send(hids, h => Upload(h, local_path, remote_path), e => event_upload_file_end_delegate?.Invoke(e)); }
        public ECR call_download_conf_file(string[] hids, string local_path, string remote_path, bool flag, object user_param = null)
            { return Rpc.Send(hids, h => Download(h, local_path, remote_path), null); }
    }
}
