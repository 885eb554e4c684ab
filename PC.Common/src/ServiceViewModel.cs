using System;
using System.Collections.Generic;
using System.Linq;
using JRpc.ServiceManager;

namespace PC.Common
{
    /// <summary>
    /// 服务管理: the services the agent protects on one server (web servers, login services) and
    /// the operations on them, over ServiceManager.
    /// </summary>
    public class ServiceViewModel : DialogViewModel
    {
        /// <summary>
        /// service_type of a web server (IIS, Apache, Nginx, ...).
        /// </summary>
        public const uint WebServiceType = 1;

        /// <summary>
        /// service_type of the login service whose plugin is the login protection.
        /// </summary>
        public const uint LoginServiceType = 2;

        private ServiceViewModel(string machineId)
            : base(machineId)
        {
        }

        /// <summary>
        /// Returns the instance GetViewModel holds for this machine id, and builds a new one only
        /// when it finds none.
        /// </summary>
        public static ServiceViewModel CreateInstance(string machineId)
        {
            ServiceViewModel vm = GetViewModel(machineId, typeof(ServiceViewModel)) as ServiceViewModel;
            if (vm == null)
            {
                vm = new ServiceViewModel(machineId);
            }
            return vm;
        }

        /// <summary>
        /// All services; the call back always runs once, with an empty list when the call fails.
        /// </summary>
        private void call_collect_service_info_rpc(bool refresh, Action<List<ServiceInfoRpc>> callBack)
        {
            List<ServiceInfoRpc> tmp_items = new List<ServiceInfoRpc>();
            // Each call gets its own ServiceManager, so handlers never pile up across calls and
            // each call keeps its own list.
            ServiceManager smr = new ServiceManager();
            smr.collect_service_info += (services, ec, user_param) =>
            {
                // collect_service_info can fire several times before the end event. Batches are
                // appended in arrival order and null batches are skipped.
                if (services != null)
                {
                    tmp_items.AddRange(services);
                }
            };
            smr.collect_service_info_end += (ec, user_param) =>
            {
                if (callBack != null)
                {
                    callBack(tmp_items);
                }
            };
            smr.call_collect_service_info_async(hids, refresh, null);
        }

        public void call_get_web_service_async(Action<List<ServiceInfoRpc>> callBack)
        {
            // This never asks for a refresh; only call_collect_service_info_async passes one
            // through.
            call_collect_service_info_rpc(false, tmp_items =>
            {
                if (callBack != null)
                {
                    callBack(tmp_items.Where(A => A.service_type == WebServiceType).ToList());
                }
            });
        }

        public void call_collect_service_info_async(bool refresh, Action<List<ServiceInfoVO>> callBack)
        {
            call_collect_service_info_rpc(refresh, tmp_items =>
            {
                if (callBack != null)
                {
                    callBack(tmp_items.Select(ConvertEx).ToList());
                }
            });
        }

        /// <summary>
        /// The login service, or null when the agent has none.
        /// </summary>
        public void call_get_login_service_async(Action<ServiceInfoVO> callBack)
        {
            call_collect_service_info_rpc(false, tmp_items =>
            {
                // When several services have LoginServiceType, the first one wins.
                ServiceInfoRpc tmp_item = tmp_items.FirstOrDefault(A => A.service_type == LoginServiceType);
                if (callBack != null)
                {
                    callBack(tmp_item == null ? null : ConvertEx(tmp_item));
                }
            });
        }

        public void call_set_service_cloud(ServiceInfoRpc param_service, eServiceOpCode param_op_code, Action<JResult> callBack)
        {
            ServiceManager smr = new ServiceManager();
            smr.set_service_end += (ec, user_param) =>
            {
                if (callBack != null)
                {
                    // ec is read as a success flag. Message stays empty on success and carries
                    // ec.Desc() otherwise.
                    callBack(new JResult { Result = ec, Message = ec ? string.Empty : ec.Desc() });
                }
            };
            smr.call_set_service_async(hids, param_service, (uint)param_op_code, null);
        }

        public void call_set_login_plugin_service(ServiceInfoVO param_service, eServiceOpCode param_op_code, Action<JResult> callBack)
        {
            // A null service goes out as a null rpc_vo rather than failing here.
            call_set_service_cloud(param_service == null ? null : param_service.rpc_vo, param_op_code, callBack);
        }

        private static ServiceInfoVO ConvertEx(ServiceInfoRpc param)
        {
            // rpc_vo keeps the source record so call_set_login_plugin_service can send it back.
            // service_type_s is filled from name, not from the type.
            return new ServiceInfoVO
            {
                command = param.command,
                name = param.name,
                port = param.port,
                protect_method = param.protect_method,
                protect_status = param.protect_status,
                service_type = param.service_type,
                service_type_s = param.name,
                desc = param.protect_method.getServiceDesc(),
                version = param.version,
                rpc_vo = param,
            };
        }
    }
}
