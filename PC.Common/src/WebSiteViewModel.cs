/*
 * Builds and queries a per-machine cache of web sites. getWebSitesAsync uses the asyncLoad status
 * so that only one load runs at a time: a call made during a load waits for it, and a call made
 * after a completed load returns at once unless isReset is set. A load waits for the web filter
 * view model, then sends one service-info RPC per web server whose type is not Other. Each reply
 * is counted down under a lock, and once the count reaches zero the sites are merged into
 * CacheWebSites without duplicates, then cleaned and sorted. The path queries then match file
 * paths against the cached site roots, ignoring case.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using JRpc.DataTransfer;
using JRpc.ServiceManager;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;

namespace PC.Common
{
    public class WebSiteViewModel : DialogViewModel
    {
        #region 属性
        /// <summary>
        /// Stays null until the first load. execCallBack replaces it with a new sorted list, so a
        /// reference taken earlier no longer sees later changes.
        /// </summary>
        public List<WebSiteInfo> CacheWebSites { get; private set; }
        /// <summary>
        /// The status moves from Normal to ExecAsync to ExecCompleted. isReset moves it back to
        /// Normal, but only when no load is running.
        /// </summary>
        private AsyncStatus asyncLoad = AsyncStatus.Normal;
        #endregion

        #region 构造函数
        private WebSiteViewModel(string machineId)
            : base(machineId)
        {
            // Its WebServers list supplies the servers that are asked for their sites.
            tmp_web_filter_vm = WebFilterViewModel.CreateInstance(machineId);
        }

        /// <summary>
        /// Asks GetViewModel for an existing instance of this type for the machine id, and only
        /// constructs a new one when that returns null.
        /// </summary>
        public static WebSiteViewModel CreateInstance(String machineId)
        {
            WebSiteViewModel resultP = GetViewModel(machineId, typeof(WebSiteViewModel)) as WebSiteViewModel;
            if (resultP == null)
            {
                resultP = new WebSiteViewModel(machineId);
            }
            return resultP;
        }
        #endregion

        #region 基本方法

        #region getWebSitesAsync
        private WebFilterViewModel tmp_web_filter_vm = null;
        public void getWebSitesAsync(bool isReset = false, Action callBack = null)
        {
            // While a load is running, a worker checks once a second and invokes callBack once the
            // status leaves ExecAsync. Overlapping callers therefore wait for the running load and
            // never start a second one.
            if (asyncLoad == AsyncStatus.ExecAsync)
            {
                Action tmp_action = () =>
                {
                    while (true)
                    {
                        System.Threading.Thread.Sleep(1000);
                        if (asyncLoad != AsyncStatus.ExecAsync)
                        {
                            break;
                        }
                    }
                    if (callBack != null)
                    {
                        callBack();
                    }
                };
                Resource.RunWorkerAsync(tmp_action, null);
                return;
            }
            // This check comes after the running-load check, so isReset cannot restart a load that
            // is still in progress.
            if (isReset)
            {
                asyncLoad = AsyncStatus.Normal;
            }
            if (asyncLoad == AsyncStatus.ExecCompleted)
            {
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
            // The status is set before the cache is cleared, so calls that arrive during the fetch
            // take the waiting branch above. Until the fetch completes, the query methods see an
            // empty cache.
            asyncLoad = AsyncStatus.ExecAsync;
            if (CacheWebSites == null)
            {
                CacheWebSites = new List<WebSiteInfo>();
            }
            CacheWebSites.Clear();


            getWebSitesExAsync(callBack);
        }
        private void getWebSitesExAsync(Action callBack = null)
        {
            // Holds the number of RPC replies still outstanding. It stays zero on both early
            // exits, so get_website_async_completed finishes straight away with the empty list.
            int tmp_max_count = 0;
            List<WebSiteInfo> param_sites = new List<WebSiteInfo>();
            tmp_web_filter_vm.AsyncLoaded((tmp_call_back) =>
            {
                if (tmp_web_filter_vm.WebServers == null || tmp_web_filter_vm.WebServers.Count == 0)
                {
                    get_website_async_completed(param_sites, tmp_max_count, callBack);
                    return;
                }
                List<WebServiceVO> tmp_web_service = JsonHelper.JsonCopy<List<WebServiceVO>>(tmp_web_filter_vm.WebServers);
                // Servers of type Other are not asked. If none remain, the load completes with no
                // sites.
                tmp_web_service.RemoveAll(A => A.Type == eWebserverType.Other);
                if (tmp_web_service.Count == 0)
                {
                    get_website_async_completed(param_sites, tmp_max_count, callBack);
                    return;
                }
                // Worked example: with 3 servers the count starts at 3. The first two replies add
                // their sites and return early at counts 2 and 1, and the third reply, at 0,
                // merges all the sites.
                tmp_max_count = tmp_web_service.Count;
                tmp_web_service.ForEach((U) => call_get_service_info_async(U, (tmp_web_call_back) =>
                {
                    // The lock makes adding a reply's sites and decrementing the count one step,
                    // so replies on different threads cannot interleave.
                    lock (LockObjNew)
                    {
                        param_sites.AddRange(tmp_web_call_back);

                        tmp_max_count--;
                        get_website_async_completed(param_sites, tmp_max_count, callBack);
                    }
                }));
            });
        }

        #region call_get_service_info
        /// <summary>
        /// Shape of each entry in the JSON reply; the property names must match the reply's keys.
        /// ConvertEx reads only host and document.
        /// </summary>
        private class rpc_website
        {
            public string document { get; set; }
            public string host { get; set; }
            public string ip { get; set; }
            public string port { get; set; }
        }
        private class rpc_website_json
        {
            public List<rpc_website> websites { get; set; }
        }
        /// <summary>
        /// A null server or a null WebServiceRpc is answered at once with an empty list, so the
        /// caller's count still goes down. Otherwise the reply text arrives in pieces through
        /// get_service_info, and the end event parses the joined text once. A missing object or
        /// list becomes empty, and every site produced is tagged with this server's type.
        /// </summary>
        private void call_get_service_info_async(WebServiceVO param_web_service, Action<List<WebSiteInfo>> callBack = null)
        {
            if (param_web_service == null || param_web_service.WebServiceRpc == null)
            {
                if (callBack != null)
                {
                    callBack(new List<WebSiteInfo>());
                }
                return;
            }
            String tmp_json_string = "";
            ServiceManager smr = new ServiceManager();
            smr.get_service_info += (result, ec, user_param) =>
            {
                tmp_json_string += result;
            };
            smr.get_service_info_end += (ec, user_param) =>
            {
                rpc_website_json sys_obj = JsonHelper.FromJsonString<rpc_website_json>(tmp_json_string);
                if (sys_obj == null)
                {
                    sys_obj = new rpc_website_json();
                }
                if (sys_obj.websites == null)
                {
                    sys_obj.websites = new List<rpc_website>();
                }
                var tmp_call_back_items = ConvertEx(sys_obj.websites);
                if (tmp_call_back_items == null)
                {
                    tmp_call_back_items = new List<WebSiteInfo>();
                }
                tmp_call_back_items.ForEach(A => A.WebType = param_web_service.Type);

                if (callBack != null)
                {
                    callBack(tmp_call_back_items);
                }
            };
            smr.call_get_service_info_async(hids, param_web_service.WebServiceRpc.port, 0, param_web_service);
        }
        #endregion

        #region get_website_async_completed
        /// <summary>
        /// LockObj guards the merge into CacheWebSites, and LockObjNew guards the shared reply list
        /// and the outstanding count.
        /// </summary>
        private object LockObj = new Object();
        private Object LockObjNew = new Object();
        private void get_website_async_completed(List<WebSiteInfo> param_sites, int param_rpc_count, Action callBack)
        {
            // 为了保证数量一致性，在同一进程中统一回应
            if (param_rpc_count > 0)
            {
                return;
            }
            if (param_sites == null)
            {
                execCallBack(callBack);
                return;
            }
            lock (LockObj)
            {
                // Entries without a SiteName or Path are skipped. Duplicates are matched on
                // SiteName and Path together, ignoring case, and because the loop runs backwards
                // the copy nearest the end of the list is kept.
                for (int i = param_sites.Count - 1; i >= 0; i--)
                {
                    WebSiteInfo tmp_item = param_sites[i];
                    if (tmp_item != null
                        && (!String.IsNullOrEmpty(tmp_item.SiteName))
                        && !String.IsNullOrEmpty(tmp_item.Path))
                    {
                        WebSiteInfo tmp = CacheWebSites.FirstOrDefault(A => A.SiteName.ToLower() == tmp_item.SiteName.ToLower() && A.Path.ToLower() == tmp_item.Path.ToLower());
                        if (tmp == null)
                        {
                            CacheWebSites.Add(tmp_item);
                        }
                    }
                }
            }
            execCallBack(callBack);
        }
        #endregion
        #region isWebRootPath
        /// <summary>
        /// Returns true only when param equals a cached root, ignoring case. An empty cache or an
        /// empty param gives false.
        /// </summary>
        public bool isWebRootPath(String param)
        {
            if (CacheWebSites == null || CacheWebSites.Count == 0)
            {
                return false;
            }
            if (String.IsNullOrEmpty(param))
            {
                return false;
            }
            WebSiteInfo tmp_webSite = CacheWebSites.FirstOrDefault(A => A.Path.ToLower() == param.ToLower());
            if (tmp_webSite == null)
            {
                return false;
            }
            return true;
        }
        #endregion
        #region isContainsWebRootPath
        /// <summary>
        /// The test runs in the opposite direction: it is true when param appears anywhere inside a
        /// cached root. For example, "web" matches the root "C:\inetpub\web\site".
        /// </summary>
        public bool isContainsWebRootPath(String param)
        {
            if (CacheWebSites == null || CacheWebSites.Count == 0)
            {
                return false;
            }
            if (String.IsNullOrEmpty(param))
            {
                return false;
            }
            WebSiteInfo tmp_webSite = CacheWebSites.FirstOrDefault(A => A.Path.ToLower().Contains(param.ToLower()));
            if (tmp_webSite == null)
            {
                return false;
            }
            return true;
        }
        #endregion
        #region getWebSiteByPath
        public WebSiteInfo getWebSiteByPath(String param)
        {
            if (CacheWebSites == null || CacheWebSites.Count == 0)
            {
                return null;
            }
            if (String.IsNullOrEmpty(param))
            {
                return null;
            }
            // The cached site with the longest root that starts the path at a folder boundary
            // wins, case-insensitively, so with nested roots the innermost site is chosen.
            WebSiteInfo tmp_webSite = CacheWebSites.Where(A => isUnderRoot(param, A.Path)).OrderByDescending(A => A.Path.Length).FirstOrDefault();
            if (tmp_webSite == null)
            {
                return null;
            }
            return tmp_webSite;
        }
        /// <summary>
        /// A prefix test that stops at a folder boundary. For example, the root "C:\Web" matches
        /// "c:\web" and "C:\web\a.html" but not "C:\website\x". A root that already ends in a
        /// separator matches any path that starts with it.
        /// </summary>
        private static bool isUnderRoot(String param, String root)
        {
            String tmp_path = param.ToLower();
            String tmp_root = root.ToLower();
            if (tmp_path.IndexOf(tmp_root) != 0)
            {
                return false;
            }
            if (tmp_path.Length == tmp_root.Length || tmp_root.EndsWith("\\") || tmp_root.EndsWith("/"))
            {
                return true;
            }
            char tmp_next = tmp_path[tmp_root.Length];
            return tmp_next == '\\' || tmp_next == '/';
        }
        /// <summary>
        /// For callers that do not need to know whether a site matched.
        /// </summary>
        public String getWebPathByPath(String param)
        {
            bool exist_site = false;
            return getWebPathByPath(param, ref exist_site);
        }
        public String getWebPathByPath(String param, ref bool exist_site)
        {
            WebSiteInfo tmp_webSite = getWebSiteByPath(param);
            if (tmp_webSite == null)
            {
                exist_site = false;
                return param;
            }
            String tmp_rel_path = tmp_webSite.SiteName + "/" + param.ToLower().Replace(tmp_webSite.Path.ToLower(), "");
            tmp_rel_path = tmp_rel_path.Replace("\\", "/");
            tmp_rel_path = tmp_rel_path.Replace("//", "/");
            exist_site = true;
            return tmp_rel_path;
        }
        #endregion

        #endregion

        #region 大小工具

        #region execCallBack

        /// <summary>
        /// The status is marked completed here, which releases callers waiting in getWebSitesAsync.
        /// The list is then cleaned and replaced with a copy sorted by SiteName.
        /// </summary>
        private void execCallBack(Action callBack)
        {
            asyncLoad = AsyncStatus.ExecCompleted;
            lock (CacheWebSites)
            {
                CacheWebSites.RemoveAll(A => (String.IsNullOrEmpty(A.SiteName) || String.IsNullOrEmpty(A.Path)));
                CacheWebSites = CacheWebSites.OrderBy(A => A.SiteName).ToList();
            }
            if (callBack != null)
            {
                callBack();
            }
        }
        #endregion

        #region ConvertEx

        /// <summary>
        /// Null input gives null. Entries that cannot be converted are dropped, so the result holds
        /// no nulls.
        /// </summary>
        private List<WebSiteInfo> ConvertEx(List<rpc_website> param_websites)
        {
            if (param_websites == null)
            {
                return null;
            }
            List<WebSiteInfo> tmp_call_back_items = new List<WebSiteInfo>();
            param_websites.ForEach(A =>
            {
                tmp_call_back_items.Add(ConvertEx(A));
            });
            tmp_call_back_items.RemoveAll(A => A == null);
            return tmp_call_back_items;
        }

        /// <summary>
        /// Both host and document are required. SiteName keeps the whole host text, port suffix
        /// included. Port is the text after the first colon, so "a.com:8080" gives "8080", and it
        /// defaults to "80" when there is no colon.
        /// </summary>
        private WebSiteInfo ConvertEx(rpc_website param_website)
        {
            if (param_website == null)
            {
                return null;
            }
            if (String.IsNullOrEmpty(param_website.host) || String.IsNullOrEmpty(param_website.document))
            {
                return null;
            }
            WebSiteInfo tmp_call_back = new WebSiteInfo();
            tmp_call_back.Key = Guid.NewGuid();
            tmp_call_back.ServerKey = this.MachineId;
            tmp_call_back.SiteName = param_website.host;
            tmp_call_back.Path = param_website.document;

            int tmp_index = param_website.host.IndexOf(":");
            if (tmp_index == -1)
            {
                tmp_call_back.Port = "80";
                return tmp_call_back;
            }
            tmp_call_back.Port = param_website.host.Substring(tmp_index + 1);
            return tmp_call_back;
        }
        #endregion

        #endregion
        #endregion
    }
}
