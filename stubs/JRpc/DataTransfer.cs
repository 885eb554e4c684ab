// Stand-in for the agent RPC library, namespace JRpc.DataTransfer (web-filter configuration, push settings and billing queries):
// the calls are answered by the in-process stand-in agent (Agent.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace JRpc.DataTransfer
{
    public delegate void add_webfilter_text_end_delegate(ECR ec, object user_param);
    public delegate void del_webfilter_config_by_xpath_end_delegate(ECR ec, object user_param);
    public delegate void get_adv_protect_status_delegate(uint[] status, ECR ec, object user_param);
    public delegate void get_adv_protect_status_end_delegate(ECR ec, object user_param);
    public delegate void get_message_push_config_delegate(long msg_code, ECR ec, object user_param);
    public delegate void get_message_push_config_end_delegate(ECR ec, object user_param);
    public delegate void get_webfilter_power_delegate(uint[] conf_power, ECR ec, object user_param);
    public delegate void get_webfilter_power_end_delegate(ECR ec, object user_param);
    public delegate void query_user_pay_function_delegate(string result, ECR ec, object user_param);
    public delegate void query_user_pay_function_end_delegate(ECR ec, object user_param);
    public delegate void set_message_push_config_end_delegate(ECR ec, object user_param);
    public delegate void set_user_pay_function_delegate(string result, ECR ec, object user_param);
    public delegate void set_user_pay_function_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_attr_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_config_delegate(string extra, ECR ec, object user_param);
    public delegate void set_webfilter_config_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_contents_end_delegate(ECR ec, object user_param);
    public delegate void set_webfilter_power_end_delegate(ECR ec, object user_param);

    public class WebXmlConent
    {
        public string path { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public bool is_attr { get; set; }
    }

    public class DataTransfer
    {
        public event add_webfilter_text_end_delegate add_webfilter_text_end;
        public event del_webfilter_config_by_xpath_end_delegate del_webfilter_config_by_xpath_end;
        public event get_adv_protect_status_delegate get_adv_protect_status;
        public event get_adv_protect_status_end_delegate get_adv_protect_status_end;
        public event get_message_push_config_delegate get_message_push_config;
        public event get_message_push_config_end_delegate get_message_push_config_end;
        public event get_webfilter_power_delegate get_webfilter_power;
        public event get_webfilter_power_end_delegate get_webfilter_power_end;
        public event query_user_pay_function_delegate query_user_pay_function;
        public event query_user_pay_function_end_delegate query_user_pay_function_end;
        public event set_message_push_config_end_delegate set_message_push_config_end;
        public event set_user_pay_function_delegate set_user_pay_function;
        public event set_user_pay_function_end_delegate set_user_pay_function_end;
        public event set_webfilter_attr_end_delegate set_webfilter_attr_end;
        public event set_webfilter_config_delegate set_webfilter_config;
        public event set_webfilter_config_end_delegate set_webfilter_config_end;
        public event set_webfilter_contents_end_delegate set_webfilter_contents_end;
        public event set_webfilter_power_end_delegate set_webfilter_power_end;

        public void call_add_webfilter_text_async(string[] hids, string xpath, string name, string value, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => add_webfilter_text_end?.Invoke(e, user_param)); }
        public void call_del_webfilter_config_by_xpath_async(string[] hids, string xpath, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => del_webfilter_config_by_xpath_end?.Invoke(e, user_param)); }
        public ECR call_fast_small_data_transfer_write(string[] hids, string remote_path, byte[] data, bool flag, object user_param = null)
            { return Rpc.Send(hids, h => throw Rpc.NoImpl(), null); }
        public void call_get_adv_protect_status_async(string[] hids, uint[] ids, object user_param = null)
            { Rpc.Post<uint[]>(hids, h => throw Rpc.NoImpl(), r => get_adv_protect_status?.Invoke(r, ECR.OK, user_param), e => get_adv_protect_status_end?.Invoke(e, user_param)); }
        public void call_get_message_push_config_async(string[] hids, object user_param = null)
            { Rpc.Post<long>(hids, h => throw Rpc.NoImpl(), r => get_message_push_config?.Invoke(r, ECR.OK, user_param), e => get_message_push_config_end?.Invoke(e, user_param)); }
        public void call_get_webfilter_power_async(string[] hids, string[] xpaths, object user_param = null)
            { Rpc.Post<uint[]>(hids, h => throw Rpc.NoImpl(), r => get_webfilter_power?.Invoke(r, ECR.OK, user_param), e => get_webfilter_power_end?.Invoke(e, user_param)); }
        public void call_query_user_pay_function_async(string[] hids, string arg0, string access_token, string pay_code, object user_param = null)
            { Rpc.Post<string>(hids, h => throw Rpc.NoImpl(), r => query_user_pay_function?.Invoke(r, ECR.OK, user_param), e => query_user_pay_function_end?.Invoke(e, user_param)); }
        public void call_set_message_push_config_async(string[] hids, long msg_code, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => set_message_push_config_end?.Invoke(e, user_param)); }
        public void call_set_user_pay_function_async(string[] hids, string arg0, string access_token, string pay_code, int open, object user_param = null)
            { Rpc.Post<string>(hids, h => throw Rpc.NoImpl(), r => set_user_pay_function?.Invoke(r, ECR.OK, user_param), e => set_user_pay_function_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_attr_async(string[] hids, string xpath, string attribute_name, string attribute_value, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => set_webfilter_attr_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_config_async(string[] hids, string xpath, uint op_code, string json, object user_param = null)
            { Rpc.Post<string>(hids, h => throw Rpc.NoImpl(), r => set_webfilter_config?.Invoke(r, ECR.OK, user_param), e => set_webfilter_config_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_contents_async(string[] hids, WebXmlConent[] contents, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => set_webfilter_contents_end?.Invoke(e, user_param)); }
        public void call_set_webfilter_power_async(string[] hids, string[] xpaths, uint[] powers, object user_param = null)
            { Rpc.Post(hids, h => throw Rpc.NoImpl(), e => set_webfilter_power_end?.Invoke(e, user_param)); }
    }
}
