// Stand-in for the agent RPC library, namespace JRpc.UnixSysInfoFile (Linux file listing):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.UnixSysInfoFile
{
    public delegate void get_sub_item_delegate(UnixSysInfo_File_Data[] fds, ECR ec, object user_param);
    public delegate void get_sub_item_end_delegate(ECR ec, object user_param);

    public class UnixSysInfo_File_Data
    {
        public string f_name { get; set; }
        public byte f_type { get; set; }
        public byte f_has_sub_item { get; set; }
    }

    public class UnixSysInfoFile
    {
        public event get_sub_item_delegate get_sub_item;
        public event get_sub_item_end_delegate get_sub_item_end;

        // Loopback hosts list this machine's file system: flags 0x61 directories and files, 0x64 directories only (f_type 0x64 directory, 0x66 file).
        private static UnixSysInfo_File_Data[] List(Host h, string path, byte flags)
        {
            h.RequireLoopback();
            return Local.Entries(Local.LocalPath(path), flags != 0x64).Select(e => new UnixSysInfo_File_Data { f_name = e.Item1, f_type = (byte)(e.Item2 ? 0x64 : 0x66), f_has_sub_item = e.Item3 }).ToArray();
        }

        public void call_get_sub_item_async(string[] hids, string path, byte flags, object user_param = null)
            { Rpc.Post(hids, h => List(h, path, flags), r => get_sub_item?.Invoke(r, ECR.OK, user_param), e => get_sub_item_end?.Invoke(e, user_param)); }
    }
}
