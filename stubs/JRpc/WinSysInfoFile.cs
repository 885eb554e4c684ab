// Stand-in for the agent RPC library, namespace JRpc.WinSysInfoFile (Windows file listing):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.WinSysInfoFile
{
    public delegate void get_subitem_delegate(WinSysInfo_File_Data[] items, ECR ec, object user_param);
    public delegate void get_subitem_end_delegate(ECR ec, object user_param);

    public class WinSysInfo_File_Data
    {
        public string name { get; set; }
        public byte type { get; set; }
        public byte has_sub_item { get; set; }
    }

    public class WinSysInfoFile
    {
        public event get_subitem_delegate get_subitem;
        public event get_subitem_end_delegate get_subitem_end;

        // Loopback hosts list this machine's file system: "/" gives the drives; flags bit 1 adds files (type 1) to the directories (type 0).
        private static WinSysInfo_File_Data[] List(Host h, string path, byte flags)
        {
            h.RequireLoopback();
            if ((path ?? "").Trim('/', (char)92) == "")
                return Local.Roots().Select(r => new WinSysInfo_File_Data { name = r, type = 0, has_sub_item = Local.Children(new System.IO.DirectoryInfo(Local.LocalPath(r))) }).ToArray();
            return Local.Entries(Local.LocalPath(path), (flags & 1) != 0).Select(e => new WinSysInfo_File_Data { name = e.Item1, type = (byte)(e.Item2 ? 0 : 1), has_sub_item = e.Item3 }).ToArray();
        }

        public void call_get_subitem_async(string[] hids, string path, byte flags, string filter, object user_param = null)
            { Rpc.Post(hids, h => List(h, path, flags), r => get_subitem?.Invoke(r, ECR.OK, user_param), e => get_subitem_end?.Invoke(e, user_param)); }
    }
}
