// Stand-in for the agent RPC library, namespace JRpc.ServerBaseInfo (machine id, OS type, protect days, restart):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.ServerBaseInfo
{
    public delegate void get_machine_id_delegate(string machine_id, ECR ec, object user_param);
    public delegate void get_machine_id_end_delegate(ECR ec, object user_param);
    public delegate void get_os_type_delegate(uint os_type, ECR ec, object user_param);
    public delegate void get_os_type_end_delegate(ECR ec, object user_param);
    public delegate void get_protect_day_delegate(uint day, ECR ec, object user_param);
    public delegate void get_protect_day_end_delegate(ECR ec, object user_param);
    public delegate void restart_computer_end_delegate(ECR ec, object user_param);

    public class ServerBaseInfo
    {
        public event get_machine_id_delegate get_machine_id;
        public event get_machine_id_end_delegate get_machine_id_end;
        public event get_os_type_delegate get_os_type;
        public event get_os_type_end_delegate get_os_type_end;
        public event get_protect_day_delegate get_protect_day;
        public event get_protect_day_end_delegate get_protect_day_end;
        public event restart_computer_end_delegate restart_computer_end;

        public void call_get_machine_id_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Info.MachineId, r => get_machine_id?.Invoke(r, ECR.OK, user_param), e => get_machine_id_end?.Invoke(e, user_param)); }
        public void call_get_os_type_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Info.os_type, r => get_os_type?.Invoke(r, ECR.OK, user_param), e => get_os_type_end?.Invoke(e, user_param)); }
        public void call_get_protect_day_async(string[] hids, object user_param = null)
            { Rpc.Post(hids, h => h.Info.ProtectDays, r => get_protect_day?.Invoke(r, ECR.OK, user_param), e => get_protect_day_end?.Invoke(e, user_param)); }
        public void call_restart_computer_async(string[] hids, bool force, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => restart_computer_end?.Invoke(e, user_param)); }
        public ECR call_restart_computer(string[] hids, bool force, bool flag)
            { return Rpc.Send(hids, h => throw Rpc.NoImpl(), e => restart_computer_end?.Invoke(e, null)); }
    }
}
