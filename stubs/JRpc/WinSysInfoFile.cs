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

        public void call_get_subitem_async(string[] hids, string path, byte flags, string filter, object user_param = null)
            { Rpc.Post<WinSysInfo_File_Data[]>(hids, h => throw Rpc.NoImpl(), r => get_subitem?.Invoke(r, ECR.OK, user_param), e => get_subitem_end?.Invoke(e, user_param)); }
    }
}
