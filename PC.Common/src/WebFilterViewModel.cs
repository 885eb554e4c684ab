/*
 * Keeps a per-machine list of web services reported by the service view model, sorts them into
 * IIS, Apache, Nginx and Other, and restarts them through cloud service calls. AsyncLoaded
 * rebuilds WebServers from a fresh query. While it runs, asyncLoad marks a load in progress, so
 * callers arriving mid-load wait for it instead of starting another. The three reset methods check
 * that the machine is online and reject duplicates through the shared tmp_reset_status list. Each
 * then sends every service through call_set_service, which reloads or waits for a load, looks the
 * service up again and issues the restart. All results arrive through callbacks.
 */
using JRpc.ServiceManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PC.Common
{
    /// <summary>
    /// Web端控制台视图模型.
    /// </summary>
    public class WebFilterViewModel : DialogViewModel
    {
        /// <summary>
        /// Service view model for the same machine. It performs both the service query and the
        /// cloud restart.
        /// </summary>
        ServiceViewModel tmp_service_vm = null;
        /// <summary>
        /// ExecAsync while a load is running, ExecCompleted once its result has been applied.
        /// Waiting callers poll this value.
        /// </summary>
        AsyncStatus asyncLoad;

        List<WebServiceVO> webServers = null;
        public List<WebServiceVO> WebServers
        {
            get
            {
                return webServers;
            }
            set
            {
                if (webServers != value)
                {
                    webServers = value;

                    RaisePropertyChanged("WebServers");
                }
            }
        }


        /// <summary>
        /// tmp_reset_status has to exist before any reset call, because all three reset methods
        /// read and write it.
        /// </summary>
        private WebFilterViewModel(string machineId)
            : base(machineId)
        {
            tmp_reset_status = new List<string>();
            WebServers = new List<WebServiceVO>();
            tmp_service_vm = ServiceViewModel.CreateInstance(machineId);
        }

        /// <summary>
        /// 创建一个实例.
        /// </summary>
        /// <param name="machineId"></param>
        /// <returns></returns>
        public static WebFilterViewModel CreateInstance(string machineId)
        {
            // Builds a new instance only when GetViewModel yields none of this type. Callers that
            // get the same instance share its reset state and loaded list.
            WebFilterViewModel vm = GetViewModel(machineId, typeof(WebFilterViewModel)) as WebFilterViewModel;

            if (vm == null)
            {
                vm = new WebFilterViewModel(machineId);
            }

            return vm;
        }

     
        /// <summary>
        /// 异步获取Web安装信息.
        /// </summary>
        /// <param name="callBack"></param>
        public void AsyncLoaded(Action<JResult> callBack = null)
        {
            // Without a service view model nothing can be queried, so the caller gets a failure at
            // once.
            if (tmp_service_vm == null)
            {
                if (callBack != null)
                {
                    callBack(new JResult { Result = false, Message = "未知错误" });
                }
                return;
            }
            // A load is already in flight. A background worker checks the flag once a second and,
            // when it changes, reports success without looking at the load's own outcome.
            if (asyncLoad == AsyncStatus.ExecAsync)
            {
                Resource.RunWorkerAsync(
                  () =>
                  {
                      while (true)
                      {
                          System.Threading.Thread.Sleep(1000);
                          if (asyncLoad != AsyncStatus.ExecAsync)
                              break;
                      }
                  }, () =>
                  {
                      if (callBack != null)
                      {
                          callBack(new JResult { Result = true });
                      }
                  });
                return;
            }
            // Set before the list is cleared, so any call arriving during the query takes the
            // waiting branch above.
            asyncLoad = AsyncStatus.ExecAsync;
            
            // The list is emptied before the reply arrives, so readers see an empty or partly
            // filled list until the callback has run.
            WebServers.Clear();
            tmp_service_vm.call_get_web_service_async(tmp_web_call_back =>
            {
                // Names are matched case-insensitively by substring. A name containing two
                // keywords, such as both apache and nginx, is added once for each matching type.
                var tmp_webiis = tmp_web_call_back.Where(A => A.name.ToLower().Contains("iis")).ToList();
                tmp_webiis.ForEach(A =>
                {
                    // Key is the port as text. call_set_service2 later uses Key plus Name to find
                    // this entry again after a reload.
                    WebServers.Add(new WebServiceVO
                    {
                        Key= A.port.ToString(),
                        Name = A.name,
                        Type = eWebserverType.IIS,
                        WebServiceRpc = JsonHelper.JsonCopy<ServiceInfoRpc>(A),
                    });
                });


                var tmp_webapache = tmp_web_call_back.Where(A => A.name.ToLower().Contains("apache")).ToList();
                tmp_webapache.ForEach(A =>
                {
                    WebServers.Add(new WebServiceVO
                    {
                        Key = A.port.ToString(),
                        Name = A.name,
                        Type = eWebserverType.Apache,
                        WebServiceRpc = JsonHelper.JsonCopy<ServiceInfoRpc>(A),
                    });
                });

                var tmp_webnginx = tmp_web_call_back.Where(A => A.name.ToLower().Contains("nginx")).ToList();
                tmp_webnginx.ForEach(A =>
                {
                    WebServers.Add(new WebServiceVO
                    {
                        Key = A.port.ToString(),
                        Name = A.name,
                        Type = eWebserverType.Nginx,
                        WebServiceRpc = JsonHelper.JsonCopy<ServiceInfoRpc>(A),
                    });
                });



                // The classified entries are removed from the reply list itself, leaving only
                // services that matched none of the three keywords.
                tmp_web_call_back.RemoveAll(A => A.name.ToLower().Contains("iis"));
                tmp_web_call_back.RemoveAll(A => A.name.ToLower().Contains("apache"));
                tmp_web_call_back.RemoveAll(A => A.name.ToLower().Contains("nginx"));

                tmp_web_call_back.ForEach(A =>
                {
                    // These are added only when no entry with exactly the same name is already
                    // present, so duplicate names in the reply collapse to the first.
                    var item = WebServers.FirstOrDefault(a => a.Name == A.name);
                    if (item == null)
                    {
                        WebServers.Add(new WebServiceVO
                        {
                            Key = A.port.ToString(),
                            Name = A.name,
                            Type = eWebserverType.Other,
                            WebServiceRpc = JsonHelper.JsonCopy<ServiceInfoRpc>(A),
                        });
                    }
                });

                load_completed_async(callBack);
            });
        }

        void load_completed_async(Action<JResult> callBack)
        {
            // Marks the load finished before the callback runs, so a reset started from the
            // callback sees a completed load instead of deferring again.
            asyncLoad = AsyncStatus.ExecCompleted;

            if (callBack != null)
            {
                callBack(new JResult { Result = true });
            }
        }

        /// <summary>
        /// Keys of resets in progress. Depending on the method they are lowercase type names,
        /// service Keys from the WebServiceVO overload, or names exactly as passed to the string
        /// overload.
        /// </summary>
        List<string> tmp_reset_status;

       
        /// <summary>
        /// 云端重置通用Web
        /// </summary>
        /// <param name="param_web_type"></param>
        /// <param name="param_call_back"></param>
        public void Cloud_Reset_Common_WebService(eWebserverType param_web_type, Action<JResult> param_call_back = null)
        {
            // This online-check result is reused for every error reply in the method and is what
            // the per-service log entries record.
            JResult tmp_result = Resource.ExistOnLine(MachineId);
            if(!tmp_result.Result)
            {
                if (param_call_back != null)
                {
                    tmp_result.Message = tmp_result.Message;
                    param_call_back(tmp_result);
                }
                return;
            }

            if (asyncLoad == AsyncStatus.ExecAsync)
            {
                // During a load the call waits for it, then re-enters itself with the same
                // arguments, so the type filter sees the complete list.
                AsyncLoaded(tmp_load_result => Cloud_Reset_Common_WebService(param_web_type, param_call_back));
                return;
            }
            var tmp_http_list = WebServers.Where(A => A.Type == param_web_type).ToList();

            if (tmp_http_list == null || tmp_http_list.Count == 0)
            {
                if (param_call_back != null)
                {
                    tmp_result.Result = false;
                    tmp_result.Message = string.Format("{0}未安装.", param_web_type.ToString());
                    param_call_back(tmp_result);
                }
                return;
            }
            // The lowercase enum name is the in-progress key. A second reset of the same type is
            // refused until every service of that type has answered.
            string tmp_web_type = param_web_type.ToString().ToLower();
            if (tmp_reset_status.Contains(tmp_web_type))
            {
                if (param_call_back != null)
                {
                    tmp_result.Result = false;
                    tmp_result.Message = string.Format("{0}正在重启中.", param_web_type.ToString());
                    param_call_back(tmp_result);
                }
                return;
            }

            // Counts outstanding replies. Each callback decrements it, and only the one that
            // reaches zero clears the key and answers the caller. For example, with three IIS
            // services where the second fails, the count goes 3, 2, 1, 0 and the caller gets the
            // second reply.
            int tmp_services_cpunt = tmp_http_list.Count;
            JResult tmp_failed_result = null;
            tmp_reset_status.Add(tmp_web_type);
            // tmp_http_list holds its own list of the matching entries. The reload inside
            // call_set_service, which clears WebServers, therefore does not disturb this loop.
            tmp_http_list.ForEach(A=>
                {
                    call_set_service(A, 

                   delegate(JResult tmp_call_back)
                        {
                            tmp_services_cpunt--;
                            if (tmp_failed_result == null && tmp_call_back != null && !tmp_call_back.Result)
                            {
                                tmp_failed_result = tmp_call_back;
                            }
                            ClientLog.UploadLogToCloudCenter(MachineId,
                                "ServiceManager.call_set_service_async", "重启服务：" + A.Type.ToString(),
                              OperationLogType.Restart, tmp_result.Result, tmp_result.Message);
                            if (tmp_services_cpunt>0)
	                        {
		                        return;
	                        }

                                    // The first failure is handed to the caller, else the last callback's result.
                                    tmp_reset_status.Remove(tmp_web_type);
                            if (param_call_back != null)
                            {
                                param_call_back(tmp_failed_result ?? tmp_call_back);
                            }
                        }
                    );

                 
                });
        }

        /// <summary>
        /// 云端重置Web
        /// </summary>
        /// <param name="param_web_service"></param>
        /// <param name="param_call_back"></param>
        public void Cloud_Reset_WebService(WebServiceVO param_web_service, Action<JResult> param_call_back = null)
        {
            JResult tmp_result = Resource.ExistOnLine(MachineId);
            if (!tmp_result.Result)
            {
                if (param_call_back != null)
                {
                    tmp_result.Message = tmp_result.Message;
                    param_call_back(tmp_result);
                }
                return;
            }

            if (param_web_service == null || param_web_service.WebServiceRpc == null)
            {
                if (param_call_back != null)
                {
                    param_call_back(new JResult
                    {
                        Result = false,
                        Message = "参数错误."
                    });
                }
                return;
            }



            // The busy check uses the service's Key, which is the port text, so two services
            // sharing a port block each other.
            if (tmp_reset_status.Contains(param_web_service.Key))
            {
                if (param_call_back != null)
                {
                    tmp_result.Result = false;
                    tmp_result.Message = string.Format("{0}正在重启中.", param_web_service.Name.ToString());
                    param_call_back(tmp_result);
                }
                return;
            }

            // The key is released in the callback whatever the outcome, so a later reset of the
            // same service can go ahead.
            tmp_reset_status.Add(param_web_service.Key);

                    // No wait on a running load happens here; call_set_service performs the reload
                    // before the restart.
                    call_set_service(param_web_service, 

                   delegate(JResult tmp_call_back)
                        {
                            ClientLog.UploadLogToCloudCenter(MachineId,
                                "ServiceManager.call_set_service_async", "重启服务：" + param_web_service.Type.ToString(),
                              OperationLogType.Restart, tmp_result.Result, tmp_result.Message);

                        tmp_reset_status.Remove(param_web_service.Key);

                            if (param_call_back != null)
                            {
                                param_call_back(tmp_call_back);
                            }
                        }
                    );

           
        }

        /// <summary>
        /// 云端重启Web
        /// </summary>
        /// <param name="param_web_name"></param>
        /// <param name="param_call_back"></param>
        public void Cloud_Reset_WebService(string param_web_name, Action<JResult> param_call_back = null)
        {
            JResult tmp_result = Resource.ExistOnLine(MachineId);
            if (!tmp_result.Result)
            {
                if (param_call_back != null)
                {
                    tmp_result.Message = tmp_result.Message;
                    param_call_back(tmp_result);
                }
                return;
            }

            if (string.IsNullOrEmpty(param_web_name))
            {
                if (param_call_back != null)
                {
                    param_call_back(new JResult
                    {
                        Result = false,
                        Message = "参数错误."
                    });
                }
                return;
            }
            if (asyncLoad == AsyncStatus.ExecAsync)
            {
                AsyncLoaded(tmp_load_result => Cloud_Reset_WebService(param_web_name, param_call_back));
                return;
            }
            // Names are matched case-insensitively, while the busy key below is the name exactly
            // as passed.
            var tmp_http_list = WebServers.Where(A => A.Name.ToLower() == param_web_name.ToLower()).ToList();
            if (tmp_http_list == null || tmp_http_list.Count == 0)
            {
                if (param_call_back != null)
                {
                    tmp_result.Result = false;
                    tmp_result.Message = string.Format("{0}未安装.", param_web_name);
                    param_call_back(tmp_result);
                }
                return;
            }
            if (tmp_reset_status.Contains(param_web_name))
            {
                if (param_call_back != null)
                {
                    tmp_result.Result = false;
                    tmp_result.Message = string.Format("{0}正在重启中.", param_web_name.ToString());
                    param_call_back(tmp_result);
                }
                return;
            }


            // Same countdown as the common-type reset, but no failure is kept. The caller receives
            // whichever reply brings the count to zero.
            int tmp_services_cpunt = tmp_http_list.Count;
            tmp_reset_status.Add(param_web_name);
            tmp_http_list.ForEach(A =>
            {
                call_set_service(A, 

               delegate(JResult tmp_call_back)
               {
                   ClientLog.UploadLogToCloudCenter(MachineId,
                                "ServiceManager.call_set_service_async", "重启服务：" + A.Type.ToString(),
                              OperationLogType.Restart, tmp_result.Result, tmp_result.Message);
                   tmp_services_cpunt--;
                   if (tmp_services_cpunt > 0)
                   {
                       return;
                   }

                   tmp_reset_status.Remove(param_web_name);


                   if (param_call_back != null)
                   {
                       param_call_back(tmp_call_back);
                   }
               }
                    );

               
            });

        }

        void call_set_service(WebServiceVO param_web_service,
            Action<JResult> callBack)
        {

            // Invalid input is answered synchronously, before any load or cloud call.
            if (param_web_service == null || param_web_service.WebServiceRpc == null)
            {
                callBack(new JResult
                {
                    Result = false,
                    Message = "参数错误."
                });
                return;
            }
            // Every restart first reloads WebServers, or waits for a load already running. Only a
            // missing service view model produces a failure at this step.
            AsyncLoaded(call_back_result =>
           {
               if (!call_back_result.Result)
               {
                   callBack(new JResult
                   {
                       Result = false,
                       Message = call_back_result.Message
                   });
                   return;
               }
               call_set_service2(param_web_service,callBack);
           }
            );
        }
        void call_set_service2(WebServiceVO param_web_service,
            Action<JResult> callBack)
        {
             // Every call through this path requests a restart operation.
             eServiceOpCode tmp_service_op_code = eServiceOpCode.eRestartService;

            // Looks the service up again by Key and Name in the reloaded list. If it has vanished since the
            // caller picked it, a parameter error is returned.
            var tmp_param = WebServers.FirstOrDefault(A => A.Key == param_web_service.Key && A.Name == param_web_service.Name);
            if (tmp_param == null || tmp_param.WebServiceRpc == null)
            {
                callBack(new JResult
                {
                    Result = false,
                    Message = "参数错误."
                });
                return;
            }

            // The restart uses the RPC data of the freshly loaded entry, not of the object the
            // caller passed in. Its result goes straight back to the callback.
            tmp_service_vm.call_set_service_cloud(tmp_param.WebServiceRpc, tmp_service_op_code,
                delegate(JResult tmp_opt_call_back)
                {
                    callBack(tmp_opt_call_back);
                }
            );
        }
    }
}
