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

        public void call_upload_file_async(string[] hids, string local_path, string remote_path) { throw new System.NotImplementedException(); }
        public void call_download_file_async(string[] hids, string local_path, string remote_path) { throw new System.NotImplementedException(); }
        public ECR call_upload_file(string[] hids, string local_path, string remote_path, bool flag, object user_param = null)
            { return Rpc.Send(hids, h => throw Rpc.NoImpl(), null); }
        public ECR call_download_conf_file(string[] hids, string local_path, string remote_path, bool flag, object user_param = null)
            { return Rpc.Send(hids, h => throw Rpc.NoImpl(), null); }
    }
}
