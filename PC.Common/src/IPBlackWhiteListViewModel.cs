/*
 * Keeps one machine's IP blacklist and whitelist in observable collections and edits them on the
 * machine through asynchronous IpBlackListManager calls. Each call's end event hands back a
 * result, and that result is posted to the Dispatcher before the collections change. Public query,
 * add, delete, clear and import methods reject overlapping runs with busy flags in State, and they
 * load a list before adding to it so duplicate checks see its entries. Query and add choose
 * between a newer interface (IpScope2, with remark and TimeOut) and an older one (IpScope) using
 * State.isNewRpc, which the first new-style query settles. Import parses a text file on a worker
 * and feeds batches of 200 entries through the add path one after another, while progress, busy
 * and list-changed notices go out through the messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using JRpc.IpBlackListManager;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
namespace PC.Common
{
    /// <summary>
    /// One instance per machine id; the constructor is private, so instances come only from
    /// CreateInstance.
    /// </summary>
    public class IPBlackWhiteListViewModel : DialogViewModel
    {
        /// <summary>
        /// Flags shared by every operation: a load flag for each list, busy flags that reject
        /// overlapping add, delete, clear and import calls, and isNewRpc, which stays null until a
        /// new-style query finishes and is then true or false.
        /// </summary>
        public IPListStateVO State { get; private set; }
        private ObservableCollection<IpScopeEx> ipBlackList;
        /// <summary>
        /// Bound blacklist. The setter raises change notification only when the reference changes,
        /// so edits to the contents rely on the collection's own events. Every Add, Remove and
        /// Clear on it in this class runs under Lock_Black_Obj.
        /// </summary>
        public ObservableCollection<IpScopeEx> IPBlackList
        {
            get { return this.ipBlackList; }
            private set
            {
                if (this.ipBlackList != value)
                {
                    this.ipBlackList = value;
                    RaisePropertyChanged("IPBlackList");
                }
            }
        }

        private ObservableCollection<IpScopeEx> ipWhiteList;
        /// <summary>
        /// Bound whitelist, with the same rules as the blacklist but guarded by Lock_White_Obj.
        /// </summary>
        public ObservableCollection<IpScopeEx> IPWhiteList
        {
            get { return this.ipWhiteList; }
            private set
            {
                if (this.ipWhiteList != value)
                {
                    this.ipWhiteList = value;
                    RaisePropertyChanged("IPWhiteList");
                }
            }
        }

        #region Construct method
        /// <summary>
        /// Failures gathered during one import: rejected file lines in their original text, plus
        /// 'address  description' text for entries of batches the add path handed back as not
        /// added. Created on the first import, cleared at the start of each import, and returned to
        /// the caller as the result data.
        /// </summary>
        private List<string> tmp_import_black_list_fail_items;
        private List<string> tmp_import_white_list_fail_items;
        /// <summary>
        /// Separate lock objects, so blacklist and whitelist edits do not block each other.
        /// </summary>
        private object Lock_Black_Obj = new object();
        private object Lock_White_Obj = new object();
        /// <summary>
        /// Starts with empty lists and a fresh State. State is only assigned here, so its flags
        /// persist for the lifetime of the instance.
        /// </summary>
        private IPBlackWhiteListViewModel(string machineId)
            : base(machineId)
        {
            this.State = new IPListStateVO();
            this.IPBlackList = new ObservableCollection<IpScopeEx>();
            this.IPWhiteList = new ObservableCollection<IpScopeEx>();
        }

        /// <summary>
        /// Returns the view model that the base-class lookup finds for this machine id and type. It
        /// constructs a new one when the lookup returns null or an object of another type, since
        /// the 'as' cast yields null in that case.
        /// </summary>
        public static IPBlackWhiteListViewModel CreateInstance(string machineId)
        {
            IPBlackWhiteListViewModel result = GetViewModel(machineId, typeof(IPBlackWhiteListViewModel)) as IPBlackWhiteListViewModel;
            if (result == null)
            {
                result = new IPBlackWhiteListViewModel(machineId);
            }
            return result;
        }
        #endregion


        #region Query
        /// <summary>
        /// Once the blacklist has loaded, answers at once from the cache with a synthetic "0"
        /// result and a copy of the collection. Otherwise it empties the collection and fetches the
        /// list from the machine. The callback then gets the fetch result and a snapshot of the
        /// collection, which stays empty on failure.
        /// </summary>
        public void call_query_ip_black_list_async(Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            if (State.is_Loaded_IpBlackList)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "0" }, IPBlackList.ToList());
                }
                return;
            }
            // From here the collection stays empty until the Dispatcher callback adds the fetched
            // entries.
            lock(Lock_Black_Obj)
            {
                IPBlackList.Clear(); // 先清空再读取
            }
            
            call_query_ip_list_async(eIPListType.BlackList, (HttpsResult tmp_result, List<IpScopeEx> tmp_black_list) =>
            {
                // Collection changes and the caller's callBack go through Dispatcher.BeginInvoke,
                // so they happen later even when the fetch answered at once with an offline error.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The load flag is set before the result is checked. After a failed fetch,
                    // later calls therefore take the cached branch above and get an empty list
                    // with errorcode "0".
                    State.is_Loaded_IpBlackList = true;
                    if (tmp_result.errorcode == "0")
                    {
                        tmp_black_list = tmp_black_list.OrderBy(A => A.IPAddress).ToList();
                        tmp_black_list.ForEach(A =>
                        {
                            lock(Lock_Black_Obj) // 加线程锁
                            {
                                // The collection was cleared before the fetch, so this check only
                                // removes repeats within the fetched data; matching is on address
                                // text alone.
                                if (IPBlackList.FirstOrDefault(U => U.IPAddress == A.IPAddress) == null)
                                {
                                    IPBlackList.Add(A);
                                }
                            }
                        });
                    }
                    if (callBack != null)
                    {
                        // Passes a copy, so the caller can keep it while the collection goes on
                        // changing.
                        callBack(tmp_result, IPBlackList.ToList());
                    }
                }));
            });
        }
        /// <summary>
        /// Same flow as the blacklist query, on the whitelist collection, its load flag and its
        /// lock.
        /// </summary>
        public void call_query_ip_white_list_async(Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            if (State.is_Loaded_IpWhiteList)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "0" }, IPWhiteList.ToList());
                }
                return;
            }
            lock(Lock_White_Obj)
            {
                IPWhiteList.Clear(); // 先清空再读取
            }
            
            call_query_ip_list_async(eIPListType.WhiteList, (HttpsResult tmp_result, List<IpScopeEx> tmp_black_list) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    State.is_Loaded_IpWhiteList = true;
                    if (tmp_result.errorcode == "0")
                    {
                        // OrderByDescending replaces the earlier ordering rather than refining it.
                        // LINQ sorting is stable, though, so the list ends up with the largest
                        // TimeOut first and, among equal TimeOut values, in address-text order.
                        tmp_black_list = tmp_black_list.OrderBy(A => A.IPAddress).OrderByDescending(a => a.TimeOut).ToList();
                        tmp_black_list.ForEach(A =>
                        {
                            lock(Lock_White_Obj) // 加线程锁
                            {
                                if (IPWhiteList.FirstOrDefault(U => U.IPAddress == A.IPAddress) == null)
                                {
                                    IPWhiteList.Add(A);
                                }
                            }
                        });
                    }
                    if (callBack != null)
                    {
                        callBack(tmp_result, IPWhiteList.ToList());
                    }
                }));
            });
        }

        /// <summary>
        /// Queries the machine's temporary blacklist through the older interface, gathering the
        /// IpScope arrays from each query_ip_temp_blacklist event. On the end event it passes "0"
        /// with the converted entries, or the end code's description with an empty list. Nothing
        /// here touches the collections or State, and no online check comes first. callBack must
        /// not be null, because it is invoked without a check.
        /// </summary>
        public void call_query_ip_temp_blacklist_async(Action<string, List<IpScopeEx>> callBack)
        {
            List<IpScope> ips = new List<IpScope>();
            IpBlackListManager ip_blacklist = new IpBlackListManager();
            ip_blacklist.query_ip_temp_blacklist += new query_ip_temp_blacklist_delegate((IpScope[] black_list, ECR ec, object user_param) =>
                {
                    // Batches with a failing code are dropped silently; only the end event decides
                    // the reported outcome.
                    if (ec)
                    {
                        ips.AddRange(black_list);
                    }
                });
            ip_blacklist.query_ip_temp_blacklist_end += new query_ip_temp_blacklist_end_delegate((ECR ec, object user_param) =>
                {
                    if (ec)
                    {
                        callBack("0", ConvertEx(ips));
                    }
                    else
                    {
                        callBack(ec.Desc(), new List<IpScopeEx>());
                    }
                });
            ip_blacklist.call_query_ip_temp_blacklist_async(hids);
        }


        /// <summary>
        /// Asks the machine to clear its temporary blacklist and reports "0" or the end code's
        /// description; callBack must not be null.
        /// </summary>
        public void call_clear_ip_temp_blacklist_async(Action<string> callBack)
        {
            List<IpScope> ips = new List<IpScope>();
            IpBlackListManager ip_blacklist = new IpBlackListManager();

            ip_blacklist.clear_ip_temp_blacklist_end += new clear_ip_temp_blacklist_end_delegate((ECR ec, object user_param) =>
            {
                callBack(ec ? "0" : ec.Desc());
            });
            ip_blacklist.call_clear_ip_temp_blacklist_async(hids);
        }

        /// <summary>
        /// Chooses the interface for a list query from the three states of State.isNewRpc. True
        /// goes straight to the new call, false straight to the old one, and null probes with the
        /// new call first. The probe sets isNewRpc from its end code, so later queries go straight
        /// to one branch.
        /// </summary>
        private void call_query_ip_list_async(eIPListType ip_type, Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            if (State.isNewRpc != null && State.isNewRpc.Value)
            {
                new_call_query_ip_list_async(ip_type, callBack);
                return;
            }
            if (State.isNewRpc == null)
            {
                // The new call records its answer in State.isNewRpc before invoking this callback.
                // The callback then either passes that result on or repeats the query through the
                // old interface.
                new_call_query_ip_list_async(ip_type, (HttpsResult tmp_result, List<IpScopeEx> tmp_black_list) =>
                {
                    // Also covers the case where the new call returned early (machine offline)
                    // before isNewRpc was set. That result is passed on and the choice is left open.
                    if (State.isNewRpc == null)
                    {
                        if (callBack != null)
                        {
                            callBack(tmp_result, tmp_black_list);
                        }
                        return;
                    }
                    // The new interface answered with any code other than interface-not-exist,
                    // including other failures, so its result is final.
                    if (State.isNewRpc.Value)
                    {
                        if (callBack != null)
                        {
                            callBack(tmp_result, tmp_black_list);
                        }
                        return;
                    }
                    // The machine reported the new interface missing; the query is repeated with
                    // the old interface, and its result goes to the caller instead.
                    old_call_query_ip_list_async(ip_type, callBack);
                });
                return;
            }
            old_call_query_ip_list_async(ip_type, callBack);
        }
        /// <summary>
        /// Older query. It checks that the machine is online, then gathers IpScope batches from
        /// query_ip_control events into one converted list. On the end event it reports that list
        /// with errorcode "0" or "-1" and the end code's description. Entries from this interface
        /// have no description, and their TimeOut is not copied.
        /// </summary>
        private void old_call_query_ip_list_async(eIPListType ip_type, Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            #region Check Exist SafeAgent
            // An offline machine fails fast with errorcode "-1", the check's message and a null
            // list; the list queries above read the list only when errorcode is "0".
            JResult tmp_jresult = Resource.ExistOnLine(MachineId);
            if (!tmp_jresult.Result)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = tmp_jresult.Message }, null);
                }
                return;
            }
            #endregion

            List<IpScopeEx> tmp_black_list = new List<IpScopeEx>();
            IpBlackListManager tmp_ip_black_list = new IpBlackListManager();
            tmp_ip_black_list.query_ip_control += new query_ip_control_delegate((IpScope[] black_list, ECR ec, object user_param) =>
                    {
                        if (black_list == null || black_list.Length == 0)
                        {
                            return;
                        }
                        tmp_black_list.AddRange(this.ConvertEx(black_list.ToList()));
                        // Re-sorting after each batch keeps the gathered list in address-text
                        // order whatever order the batches arrive in.
                        tmp_black_list = tmp_black_list.OrderBy(U => U.IPAddress).ToList();
                    });
            tmp_ip_black_list.query_ip_control_end += new query_ip_control_end_delegate((ECR ec, object user_param) =>
                    {
                        if (callBack != null)
                        {
                            callBack(new HttpsResult { errorcode = ec ? "0" : "-1", errormeg = ec.Desc() }, tmp_black_list);
                        }
                    });
            // The list kind is sent as the enum's uint value to pick the remote list.
            tmp_ip_black_list.call_query_ip_control_async(hids, (uint)ip_type);
        }
        /// <summary>
        /// Newer query using IpScope2, which also carries a remark and TimeOut. It reports like the
        /// old query, but its end event is also where State.isNewRpc gets its value.
        /// </summary>
        private void new_call_query_ip_list_async(eIPListType ip_type, Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            #region Check Exist SafeAgent
            JResult tmp_jresult = Resource.ExistOnLine(MachineId);
            if (!tmp_jresult.Result)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = tmp_jresult.Message }, null);
                }
                return;
            }
            #endregion

            // When an earlier probe already found the new interface missing, returns "-1" without
            // calling the machine, reusing the online check's message.
            if (State.isNewRpc != null && !State.isNewRpc.Value)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = tmp_jresult.Message }, null);
                }
                return;
            }

            List<IpScopeEx> tmp_black_list = new List<IpScopeEx>();
            IpBlackListManager tmp_ip_black_list = new IpBlackListManager();
            tmp_ip_black_list.query_ip_control2 += new query_ip_control2_delegate((IpScope2[] black_list, ECR ec, object user_param) =>
                    {
                        if (black_list == null || black_list.Length == 0)
                        {
                            return;
                        }
                        tmp_black_list.AddRange(this.ConvertEx(black_list.ToList()));
                        tmp_black_list = tmp_black_list.OrderBy(U => U.IPAddress).ToList();
                    });
            tmp_ip_black_list.query_ip_control2_end += new query_ip_control2_end_delegate((ECR ecr, object user_param) =>
                    {
                        // Only the interface-not-exist code marks the machine as old-style. Any
                        // other outcome, failures included, marks it new-style, so a different
                        // error on the first probe still settles isNewRpc to true.
                        if(ecr.Equals(ec.T_FWSERVER.M_RPC_S_AGENT.C_RPC_PACK_IMPL.e.e_interface_not_exist))
                        {
                            State.isNewRpc = false;
                        }
                        else
                        {
                            State.isNewRpc = true;
                        }
                        if (callBack != null)
                        {
                            callBack(new HttpsResult { errorcode = ecr ? "0" : "-1", errormeg = ecr.Desc() }, tmp_black_list);
                        }
                    });
            tmp_ip_black_list.call_query_ip_control2_async(hids, (uint)ip_type);
        }

        #endregion

        #region Add
        /// <summary>
        /// Adds entries to the blacklist. ConvertEx3 first drops entries whose address text does
        /// not parse and recomputes the numeric range of the rest. A second add while one is
        /// running is rejected with "-1". The busy flag is cleared in the wrapper callback before
        /// the caller's callBack, which must be non-null on this completion path.
        /// </summary>
        public void call_add_ip_black_list_async(List<IpScopeEx> address, Action<HttpsResult> callBack)
        {
            address = ConvertEx3(address);

            if (State.is_exec_add_black_list)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            // Set before any asynchronous work starts, so a call that arrives before completion is
            // rejected.
            State.is_exec_add_black_list = true;
            call_add_ip_black_list_async2(address, (HttpsResult callback_result) =>
            {
                State.is_exec_add_black_list = false;
                callBack(callback_result);
            });
        }
        /// <summary>
        /// Add path without the busy guard, also used directly by import batches. If the blacklist
        /// has not loaded, it loads the list first so the duplicate check compares against the
        /// machine's entries. The load's own result is ignored, and the add goes ahead either way.
        /// ConvertEx3 yields the same entries when run twice, so repeating it on input from the
        /// public method changes nothing.
        /// </summary>
        private void call_add_ip_black_list_async2(List<IpScopeEx> address, Action<HttpsResult> callBack)
        {
            address = ConvertEx3(address);

            if (!State.is_Loaded_IpBlackList)
            {
                call_query_ip_black_list_async((HttpsResult tmp_result, List<IpScopeEx> tmp_black_list) =>
                    {
                        this.call_add_ip_list_async(eIPListType.BlackList, address, callBack);
                    });
                return;
            }

            call_add_ip_list_async(eIPListType.BlackList, address, callBack);
        }

        /// <summary>
        /// Whitelist counterpart of the blacklist add, with its own busy flag; the same null rule
        /// for callBack applies.
        /// </summary>
        public void call_add_ip_white_list_async(List<IpScopeEx> address, Action<HttpsResult> callBack)
        {
            address = ConvertEx3(address);

            if (State.is_exec_add_white_list)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            State.is_exec_add_white_list = true;
            call_add_ip_white_list_async2(address, (HttpsResult callback_result) =>
            {
                State.is_exec_add_white_list = false;
                callBack(callback_result);
            });
        }
        /// <summary>
        /// Whitelist counterpart of the unguarded add path, loading the whitelist first when
        /// needed.
        /// </summary>
        private void call_add_ip_white_list_async2(List<IpScopeEx> address, Action<HttpsResult> callBack)
        {
            address = ConvertEx3(address);

            if (!State.is_Loaded_IpWhiteList)
            {
                call_query_ip_white_list_async((HttpsResult tmp_result, List<IpScopeEx> tmp_black_list) =>
                {
                    this.call_add_ip_list_async(eIPListType.WhiteList, address, callBack);
                });
                return;
            }

            call_add_ip_list_async(eIPListType.WhiteList, address, callBack);
        }

        /// <summary>
        /// Filters, submits and applies an add. Each entry's AddrBegin and AddrEnd are overwritten
        /// in place from its parsed address text, and entries whose exact range is already cached
        /// are dropped. If nothing is left, it fails with "-1" and the whole input as data.
        /// Otherwise it submits the rest and, on the Dispatcher, merges the submitted entries into
        /// the collection by address text. Success sends a change notice; failure returns the whole
        /// input as data.
        /// </summary>
        private void call_add_ip_list_async(eIPListType ip_type, List<IpScopeEx> address, Action<HttpsResult> callBack)
        {
            List<IpScopeEx> need_to_add_ip_list = new List<IpScopeEx>(); // 过滤需要提交的数据
            foreach (var item in address)
            {
                // ConvertEx(IpScopeEx) needs IPAddress to parse; entries arrive through
                // ConvertEx3, which has already dropped those that do not.
                IpScope tmp_convert_item = this.ConvertEx(item);
                item.AddrBegin = tmp_convert_item.AddrBegin;
                item.AddrEnd = tmp_convert_item.AddrEnd;
                #region 判断与用户列表是否重复
                bool tmp_is_exist = false;
                if (ip_type == eIPListType.BlackList)
                {
                    lock(Lock_Black_Obj)
                    {
                        tmp_is_exist = this.IPBlackList.FirstOrDefault(A => A.AddrBegin == item.AddrBegin && A.AddrEnd == item.AddrEnd) != null;
                    }
                }
                if (ip_type == eIPListType.WhiteList)
                {
                    lock(Lock_White_Obj)
                    {
                        if (item.IPAddress != "127.0.0.1")
                        {
                            tmp_is_exist = this.IPWhiteList.FirstOrDefault(A => A.AddrBegin == item.AddrBegin && A.AddrEnd == item.AddrEnd) != null;
                        }
                    }
                }
                #endregion
                if (!tmp_is_exist)
                {
                    need_to_add_ip_list.Add(item);
                }
            }
            if (need_to_add_ip_list.Count == 0)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = ip_type == eIPListType.BlackList ? "黑名单数据已存在." : "白名单数据已存在.", data = address });
                }
                return;
            }
            #region Query
            // Submits only the filtered entries through the interface routing below; on success
            // the same list comes back to be merged.
            call_add_ip_list_async(ip_type, need_to_add_ip_list, (HttpsResult tmp_result, List<IpScopeEx> tmp_white_list) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (tmp_result.errorcode == "0")
                        {
                            tmp_white_list.ForEach(A =>
                            {
                                #region 判断与用户列表是否重复
                                if (ip_type == eIPListType.BlackList)
                                {
                                    lock(Lock_Black_Obj)
                                    {
                                        if (this.IPBlackList.FirstOrDefault(U => U.IPAddress == A.IPAddress) == null)
                                        {
                                            IPBlackList.Add(A);
                                        }
                                    }
                                }
                                if (ip_type == eIPListType.WhiteList)
                                {
                                    lock(Lock_White_Obj)
                                    {
                                        if (this.IPWhiteList.FirstOrDefault(U => U.IPAddress == A.IPAddress) == null)
                                        {
                                            IPWhiteList.Add(A);
                                        }
                                    }
                                }
                                #endregion
                            });
                            // Null data tells import the batch succeeded. On failure, data is the
                            // whole original input, including entries filtered as duplicates, so
                            // import counts all of them as failed.
                            tmp_result.data = null;
                            this.sendMessage_IpList_Change();
                        }
                        else
                        {
                            tmp_result.data = address;
                        }
                        if (callBack != null)
                        {
                            callBack(tmp_result);
                        }
                    }));
                });
            #endregion
        }
        /// <summary>
        /// Add routing differs from query routing: only a machine confirmed as new-style uses the
        /// new call, while false and an unset isNewRpc both use the old one. The add paths load the
        /// list first when needed, and that load is what normally settles isNewRpc.
        /// </summary>
        private void call_add_ip_list_async(eIPListType ip_type, List<IpScopeEx> ip_scopes, Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            if (State.isNewRpc != null && State.isNewRpc.Value)
            {
                new_call_add_ip_list_async(ip_type, ip_scopes, callBack);
                return;
            }
            old_call_add_ip_list_async(ip_type, ip_scopes, callBack);
        }
        /// <summary>
        /// Converts the entries to IpScope, which carries no remark. An empty result, such as from
        /// empty input, fails with a parameter error before the online check. The end event hands
        /// back the same ip_scopes list that was submitted, and the caller merges it.
        /// </summary>
        private void old_call_add_ip_list_async(eIPListType ip_type, List<IpScopeEx> ip_scopes, Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            List<IpScope> scopes_list = ConvertEx(ip_scopes);
            if (scopes_list == null || scopes_list.Count == 0)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = ip_type == eIPListType.BlackList ? "黑名单参数错误." : "白名单参数错误." }, null);
                }
                return;
            }

            #region Check Exist SafeAgent
            JResult tmp_jresult = Resource.ExistOnLine(MachineId);
            if (!tmp_jresult.Result)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = tmp_jresult.Message }, null);
                }
                return;
            }
            #endregion

            IpBlackListManager ip_black_list = new IpBlackListManager();
            ip_black_list.add_ip_control_end += new add_ip_control_end_delegate((ECR ec, object user_param) =>
                    {
                        if (callBack != null)
                        {
                            callBack(new HttpsResult { errorcode = ec ? "0" : "-1", errormeg = ec.Desc() }, ip_scopes);
                        }
                    });
            ip_black_list.call_add_ip_control_async(hids, (uint)ip_type, scopes_list.ToArray());
        }
        /// <summary>
        /// Same as the old add but through IpScope2, so each entry's Desc goes out as the remark
        /// and its TimeOut is kept.
        /// </summary>
        private void new_call_add_ip_list_async(eIPListType ip_type, List<IpScopeEx> ip_scopes, Action<HttpsResult, List<IpScopeEx>> callBack)
        {
            List<IpScope2> scopes_list = ConvertEx2(ip_scopes);
            if (scopes_list == null || scopes_list.Count == 0)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = ip_type == eIPListType.BlackList ? "黑名单参数错误." : "白名单参数错误." }, null);
                }
                return;
            }

            #region Check Exist SafeAgent
            JResult tmp_jresult = Resource.ExistOnLine(MachineId);
            if (!tmp_jresult.Result)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = tmp_jresult.Message }, null);
                }
                return;
            }
            #endregion

            IpBlackListManager ip_black_list = new IpBlackListManager();
            ip_black_list.add_ip_control2_end += new add_ip_control2_end_delegate((ECR ec, object user_param) =>
                    {
                        if (callBack != null)
                        {
                            callBack(new HttpsResult { errorcode = ec ? "0" : "-1", errormeg = ec.Desc() }, ip_scopes);
                        }
                    });
            ip_black_list.call_add_ip_control2_async(hids, (uint)ip_type, scopes_list.ToArray());
        }
        #endregion Add

        #region Delete
        /// <summary>
        /// Deletes blacklist entries after ConvertEx3 normalization, under the delete busy flag
        /// that clear also uses, so a delete and a clear of the same list cannot overlap. On
        /// success, entries matching by exact begin and end are removed on the Dispatcher and a
        /// change notice is sent. Requested entries that are not in the collection are ignored.
        /// </summary>
        public void call_delete_ip_black_list_async(List<IpScopeEx> ip_scopes, Action<HttpsResult> callBack)
        {
            ip_scopes = ConvertEx3(ip_scopes);

            if (State.is_exec_delete_black_list)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            State.is_exec_delete_black_list = true;
            call_delete_ip_list_async(eIPListType.BlackList, ip_scopes, (HttpsResult tmp_result) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Cleared before the result check, so a failed delete does not block later
                        // ones.
                        State.is_exec_delete_black_list = false;
                        if (tmp_result.errorcode == "0")
                        {
                            ip_scopes.ForEach(A =>
                            {
                                lock(Lock_Black_Obj)
                                { 
                                    IpScopeEx tmp_item = IPBlackList.FirstOrDefault(U => U.AddrBegin == A.AddrBegin && U.AddrEnd == A.AddrEnd);
                                    if (tmp_item != null)
                                    {
                                        IPBlackList.Remove(tmp_item);
                                    }
                                }
                            });
                            this.sendMessage_IpList_Change();
                        }
                        if (callBack != null)
                        {
                            callBack(tmp_result);
                        }
                    }));

                }
            );
        }
        /// <summary>
        /// Whitelist counterpart of the delete, with its own busy flag, lock and collection.
        /// </summary>
        public void call_delete_ip_white_list_async(List<IpScopeEx> ip_scopes, Action<HttpsResult> callBack)
        {
            ip_scopes = ConvertEx3(ip_scopes);

            if (State.is_exec_delete_white_list)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            State.is_exec_delete_white_list = true;
            call_delete_ip_list_async(eIPListType.WhiteList, ip_scopes, (HttpsResult tmp_result) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    State.is_exec_delete_white_list = false;
                    if (tmp_result.errorcode == "0")
                    {
                        ip_scopes.ForEach(A =>
                        {
                            lock(Lock_White_Obj)
                            {
                                IpScopeEx tmp_item = IPWhiteList.FirstOrDefault(U => U.AddrBegin == A.AddrBegin && U.AddrEnd == A.AddrEnd);
                                if (tmp_item != null)
                                {
                                    IPWhiteList.Remove(tmp_item);
                                }
                            }
                        });
                        this.sendMessage_IpList_Change();
                    }
                    if (callBack != null)
                    {
                        callBack(tmp_result);
                    }
                }));

            }
            );
        }

        /// <summary>
        /// Delete always uses the older del_ip_control call, whatever isNewRpc says, and sends
        /// ranges only. An empty list after conversion, such as from empty input, fails with 'data
        /// does not exist' text before the online check.
        /// </summary>
        private void call_delete_ip_list_async(eIPListType ip_type, List<IpScopeEx> ip_scopes, Action<HttpsResult> callBack)
        {
            List<IpScope> scopes_list = this.ConvertEx(ip_scopes);
            scopes_list.RemoveAll(A => A == null);
            if (scopes_list.Count == 0)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = ip_type == eIPListType.BlackList ? "黑名单数据不存在." : "白名单数据不存在." });
                }
                return;
            }

            #region Check Exist SafeAgent
            JResult tmp_jresult = Resource.ExistOnLine(MachineId);
            if (!tmp_jresult.Result)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = tmp_jresult.Message });
                }
                return;
            }
            #endregion

            IpBlackListManager ip_black_list = new IpBlackListManager();
            ip_black_list.del_ip_control_end += new del_ip_control_end_delegate((ECR ec, object user_param) =>
                    {
                        if (callBack != null)
                        {
                            callBack(new HttpsResult { errorcode = ec ? "0" : "-1", errormeg = ec.Desc() });
                        }
                    });
            ip_black_list.call_del_ip_control_async(hids, (uint)ip_type, scopes_list.ToArray());
        }

        /// <summary>
        /// Removes every blacklist entry on the machine and, on success, empties the local
        /// collection and sends a change notice. It shares the delete busy flag.
        /// </summary>
        public void call_clear_ip_black_list_async(Action<HttpsResult> callBack)
        {
            if (State.is_exec_delete_black_list)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            State.is_exec_delete_black_list = true;
            call_clear_ip_list_async(eIPListType.BlackList, (HttpsResult tmp_result) =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        State.is_exec_delete_black_list = false;
                        if (tmp_result.errorcode == "0")
                        {
                            lock(Lock_Black_Obj)
                            {
                                this.IPBlackList.Clear();
                            }
                            this.sendMessage_IpList_Change();
                        }
                        if (callBack != null)
                        {
                            callBack(tmp_result);
                        }
                    }));

                }
            );
        }
        /// <summary>
        /// Whitelist counterpart of clear, sharing the whitelist delete busy flag.
        /// </summary>
        public void call_clear_ip_white_list_async(Action<HttpsResult> callBack)
        {
            if (State.is_exec_delete_white_list)
            {
                if (callBack != null)
                {
                    callBack(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            State.is_exec_delete_white_list = true;
            call_clear_ip_list_async(eIPListType.WhiteList, (HttpsResult tmp_result) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    State.is_exec_delete_white_list = false;
                    if (tmp_result.errorcode == "0")
                    {
                        lock(Lock_White_Obj)
                        {
                            this.IPWhiteList.Clear();
                        }
                        this.sendMessage_IpList_Change();
                    }
                    if (callBack != null)
                    {
                        callBack(tmp_result);
                    }
                }));

            }
            );
        }
        /// <summary>
        /// Clear sends its request without an online check first; only the end event's code decides
        /// the outcome.
        /// </summary>
        private void call_clear_ip_list_async(eIPListType ip_type, Action<HttpsResult> callBack)
        {
            JRpc.IpBlackListManager.IpBlackListManager ip_black_list = new JRpc.IpBlackListManager.IpBlackListManager();
            ip_black_list.clear_ip_control_end += new clear_ip_control_end_delegate((ECR ec, object user_param) =>
                    {
                        if (callBack != null)
                        {
                            callBack(new HttpsResult { errorcode = ec ? "0" : "-1", errormeg = ec.Desc() });
                        }
                    });
            ip_black_list.call_clear_ip_control_async(hids, (uint)ip_type);
        }

        #endregion

        #region IP List Import
        /// <summary>
        /// Runs a file import for one list. A missing file fails at once with "-2". Otherwise the
        /// work runs on a background worker: lines are read with the encoding Resource detects,
        /// cleaned, parsed and filtered into new entries, then grouped into batches of 200. The
        /// list's batch runner takes over from there and reports the final tally through
        /// import_delegate_end.
        /// </summary>
        private void call_import_ip_list_async(eIPListType ip_type, string file_path, Action<HttpsResult> import_delegate_end)
        {
            // "-2" marks a missing file and "-3" a file with nothing new; other failures use "-1".
            HttpsResult callBack_result = new HttpsResult { errorcode = "-2" };
            #region 判断文件是否存在
            if (!File.Exists(file_path))
            {
                if (import_delegate_end != null)
                {
                    callBack_result.errormeg = "文件不存在.";
                    import_delegate_end(callBack_result);
                }
                return;
            }
            #endregion
            sendMessage_Notify("正在读取文件...");
            Action tmp_callback_action = new Action(() =>
            {
                Encoding tmp_encoding = Resource.GetEncoding(file_path);
                List<string> tmp_import_address_list = File.ReadAllLines(file_path, tmp_encoding).ToList();
                if (tmp_import_address_list == null)
                {
                    tmp_import_address_list = new List<string>();
                }
                // Blank and whitespace-only lines go first, then exact duplicate lines. Two lines
                // that differ only in spacing both stay here and are caught later by the range
                // check against need_to_add_ip_list.
                tmp_import_address_list.RemoveAll(A => A == null || string.IsNullOrEmpty(A) || string.IsNullOrEmpty(A.Trim())); // 移除空行
                tmp_import_address_list = tmp_import_address_list.Distinct().ToList(); // 去除重复的行
                List<IpScopeEx> need_to_add_ip_list = new List<IpScopeEx>();
                foreach (string item in tmp_import_address_list)
                {
                    List<string> tmp_item = item.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList(); // 按空格分组
                    if (tmp_item == null || tmp_item.Count == 0)
                    {
                        continue;
                    }
                    tmp_item = tmp_item.Select(A => A.Replace(" ", "")).ToList(); // 过滤掉空格
                    tmp_item.RemoveAll(A => string.IsNullOrEmpty(A) || string.IsNullOrEmpty(A.Trim())); // 移除空行
                    if (tmp_item.Count == 0)
                    {
                        continue;
                    }
                    string tmp_import_address = tmp_item[0];
                    string tmp_import_desc = "";
                    if (tmp_item.Count > 1)
                    {
                        tmp_import_desc = tmp_item[1];
                    }
                    // Lines that fail the format check are recorded in full as failures and count
                    // toward the total. Lines skipped below as present or repeated are not counted
                    // anywhere.
                    if (Resource.IsMatchIPList(tmp_import_address).errorcode != "0")
                    {
                        if (ip_type == eIPListType.BlackList)
                        {
                            this.tmp_import_black_list_fail_items.Add(item);
                        }
                        if (ip_type == eIPListType.WhiteList)
                        {
                            this.tmp_import_white_list_fail_items.Add(item);
                        }
                        continue;
                    }
                    if (ip_type == eIPListType.WhiteList && IPWhiteList.FirstOrDefault(A => A.IPAddress == tmp_import_address) != null)
                    {
                        continue;
                    }
                    if (ip_type == eIPListType.BlackList && IPBlackList.FirstOrDefault(A => A.IPAddress == tmp_import_address) != null)
                    {
                        continue;
                    }
                    IpScope tmp_convert_item = this.ConvertEx(tmp_import_address);
                    // A line that passed the format check but does not parse into a range is
                    // skipped without being recorded as a failure.
                    if (tmp_convert_item == null)
                    {
                        continue;
                    }
                    // Drops a range already taken from an earlier line of the same file.
                    if (need_to_add_ip_list.FirstOrDefault(A => A.AddrBegin == tmp_convert_item.AddrBegin && A.AddrEnd == tmp_convert_item.AddrEnd) != null)
                    {
                        continue;
                    }
                    // The entry keeps the address text as written in the file, leading zeros
                    // included, while AddrBegin and AddrEnd come from the normalized form.
                    need_to_add_ip_list.Add(new IpScopeEx { AddrBegin = tmp_convert_item.AddrBegin, AddrEnd = tmp_convert_item.AddrEnd, TimeOut = tmp_convert_item.TimeOut, IPAddress = tmp_import_address, Desc = tmp_import_desc });
                }

                // When every line was present, repeated or rejected, the import ends with "-3",
                // and the failure list is not returned.
                if (need_to_add_ip_list.Count <= 0)
                {
                    callBack_result.errorcode = "-3";
                    callBack_result.errormeg = "数据已存在(或格式不正确).";
                    if (import_delegate_end != null)
                    {
                        import_delegate_end(callBack_result);
                    }
                    return;
                }

                // 申请分批次导入
                need_to_add_ip_list = need_to_add_ip_list.OrderBy(A => A.IPAddress).ToList(); // 按ip进行排序(便于数据观察)
                List<List<IpScopeEx>> tmp_import_param = new List<List<IpScopeEx>>(); // 记录第N批次数据
                // The loop stops only on a batch shorter than 200. So 450 entries give batches of
                // 200, 200 and 50, while 400 entries give 200, 200 and an empty third batch. That
                // empty batch reaches the add path, which answers "-1" with empty data, so it adds
                // no failures.
                int tmp_post_start_line_num = 0;
                int tmp_post_line_count = 200;
                while (true)
                {
                    List<IpScopeEx> tmp_post_datas = need_to_add_ip_list.Skip(tmp_post_start_line_num).Take(tmp_post_line_count).ToList();
                    tmp_import_param.Add(tmp_post_datas);
                    if (tmp_post_datas.Count < tmp_post_line_count)
                    {
                        break; // 最后一批次数据
                    }
                    tmp_post_start_line_num += tmp_post_datas.Count;
                }
                // 开始执行申请批次
                if (ip_type == eIPListType.BlackList)
                {
                    // Progress starts at the number of rejected lines, and the total counts valid
                    // entries plus rejected lines. Example: 3 rejected lines and 450 entries give
                    // a total of 453 and progress of 203/453, 403/453 and 453/453.
                    this.exec_call_import_ip_black_list_async(tmp_import_param, this.tmp_import_black_list_fail_items.Count, need_to_add_ip_list.Count + this.tmp_import_black_list_fail_items.Count, import_delegate_end);
                    return;
                }
                if (ip_type == eIPListType.WhiteList)
                {
                    this.exec_call_import_ip_white_list_async(tmp_import_param, this.tmp_import_white_list_fail_items.Count, need_to_add_ip_list.Count + this.tmp_import_white_list_fail_items.Count, import_delegate_end);
                    return;
                }
            });
            // Resource.RunWorkerAsync runs the parsing off the calling thread; the add path it
            // leads to posts its collection updates to the Dispatcher.
            Resource.RunWorkerAsync(tmp_callback_action);
        }
        /// <summary>
        /// Imports a file into the blacklist. It rejects a second import while one runs, resets the
        /// failure list, and loads the blacklist if needed so listed addresses are skipped. The
        /// busy flag is cleared just before the caller's callback, which may be null.
        /// </summary>
        public void call_import_ip_black_list_async(string file_path, Action<HttpsResult> import_delegate_end)
        {
            if (State.is_exec_import_black_list)
            {
                if (import_delegate_end != null)
                {
                    import_delegate_end(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            State.is_exec_import_black_list = true;
            if (this.tmp_import_black_list_fail_items == null)
            {
                this.tmp_import_black_list_fail_items = new List<string>();
            }
            this.tmp_import_black_list_fail_items.Clear();
            // The load's result is ignored; the import goes ahead even if the load failed.
            if (!State.is_Loaded_IpBlackList)
            {
                call_query_ip_black_list_async((HttpsResult tmp_result, List<IpScopeEx> tmp_black_list) =>
                {
                    this.call_import_ip_list_async(eIPListType.BlackList, file_path, (HttpsResult tmp_call_result) =>
                    {
                        State.is_exec_import_black_list = false;
                        if (import_delegate_end != null)
                        {
                            import_delegate_end(tmp_call_result);
                        }
                    });
                });
                return;
            }
            this.call_import_ip_list_async(eIPListType.BlackList, file_path, (HttpsResult tmp_call_result) =>
            {
                State.is_exec_import_black_list = false;
                if (import_delegate_end != null)
                {
                    import_delegate_end(tmp_call_result);
                }
            });
        }
        /// <summary>
        /// Submits import batches one at a time. Each call sends the first batch through the
        /// unguarded add path and records any returned failures. It then removes that batch and
        /// calls itself from the add callback, so the next batch starts only after the previous one
        /// has answered. param is consumed in place.
        /// </summary>
        private void exec_call_import_ip_black_list_async(List<List<IpScopeEx>> param, int curIndex, int total_count, Action<HttpsResult> import_delegate_end)
        {
            #region 执行完毕
            // All batches are done. Successes are the total minus failures, so rejected lines and
            // failed batches both lower the count, while entries dropped as duplicates inside an
            // otherwise successful batch still count as successes. Example: total 453 with 3
            // rejected lines and one failed batch of 200 gives 250 successes and 203 failures.
            if (param.Count == 0)
            {
                int tmp_success_count = total_count - this.tmp_import_black_list_fail_items.Count;
                HttpsResult tmp_call_result = new HttpsResult();
                if (tmp_success_count > 0)
                {
                    tmp_call_result.errorcode = "0";
                    tmp_call_result.errormeg = string.Format("IP黑名单数据导入成功 {0} 条，失败 {1} 条.", tmp_success_count, this.tmp_import_black_list_fail_items.Count);
                }
                else
                {
                    tmp_call_result.errorcode = "-1";
                    tmp_call_result.errormeg = "IP黑名单数据导入失败.";
                }
                tmp_call_result.data = this.tmp_import_black_list_fail_items;
                if (import_delegate_end != null)
                {
                    import_delegate_end(tmp_call_result);
                }
                return;
            }
            #endregion
            // curIndex counts entries handed over so far, rejected lines included, and only feeds
            // the progress text.
            curIndex += param[0].Count;
            string tmp_loginfo = string.Format("正在导入IP黑名单数据({0}/{1})...", curIndex.ToString(), total_count.ToString());
            sendMessage_Notify(tmp_loginfo);
            this.call_add_ip_black_list_async2(param[0],
                (HttpsResult tmp_result) =>
                {
                    // A failed batch returns its whole input as a List<IpScopeEx>; each entry is
                    // recorded as its address text, two spaces and its description.
                    if (tmp_result.data != null)
                    {
                        List<IpScopeEx> tmp_fail_items = tmp_result.data as List<IpScopeEx>;
                        if (tmp_fail_items != null && tmp_fail_items.Count > 0)
                        {
                            List<string> tmp_fail_items_info = tmp_fail_items.Select(A => A.IPAddress + "  " + A.Desc).ToList();
                            this.tmp_import_black_list_fail_items.AddRange(tmp_fail_items_info);
                        }
                    }
                    // Removing the finished batch before recursing moves on to the next batch and
                    // lets the recursion end at param.Count == 0.
                    param.RemoveAt(0);
                    this.exec_call_import_ip_black_list_async(param, curIndex, total_count, import_delegate_end);
                });
        }
        /// <summary>
        /// Whitelist counterpart of the import entry point, with its own busy flag and failure
        /// list.
        /// </summary>
        public void call_import_ip_white_list_async(string file_path, Action<HttpsResult> import_delegate_end)
        {
            if (State.is_exec_import_white_list)
            {
                if (import_delegate_end != null)
                {
                    import_delegate_end(new HttpsResult { errorcode = "-1", errormeg = "请等待其他操作完成." });
                }
                return;
            }
            State.is_exec_import_white_list = true;
            if (this.tmp_import_white_list_fail_items == null)
            {
                this.tmp_import_white_list_fail_items = new List<string>();
            }
            this.tmp_import_white_list_fail_items.Clear();
            if (!State.is_Loaded_IpWhiteList)
            {
                call_query_ip_white_list_async((HttpsResult tmp_result, List<IpScopeEx> tmp_black_list) =>
                {
                    this.call_import_ip_list_async(eIPListType.WhiteList, file_path, (HttpsResult tmp_call_result) =>
                    {
                        State.is_exec_import_white_list = false;
                        if (import_delegate_end != null)
                        {
                            import_delegate_end(tmp_call_result);
                        }
                    });
                });
                return;
            }
            this.call_import_ip_list_async(eIPListType.WhiteList, file_path, (HttpsResult tmp_call_result) =>
            {
                State.is_exec_import_white_list = false;
                if (import_delegate_end != null)
                {
                    import_delegate_end(tmp_call_result);
                }
            });
        }
        /// <summary>
        /// Whitelist counterpart of the batch runner; the same counting and progress rules apply.
        /// </summary>
        private void exec_call_import_ip_white_list_async(List<List<IpScopeEx>> param, int curIndex, int total_count, Action<HttpsResult> import_delegate_end)
        {
            #region 执行完毕
            if (param.Count == 0)
            {
                int tmp_success_count = total_count - this.tmp_import_white_list_fail_items.Count;
                HttpsResult tmp_call_result = new HttpsResult();
                if (tmp_success_count > 0)
                {
                    tmp_call_result.errorcode = "0";
                    tmp_call_result.errormeg = string.Format("IP白名单数据导入成功 {0} 条，失败 {1} 条.", tmp_success_count, this.tmp_import_white_list_fail_items.Count);
                }
                else
                {
                    tmp_call_result.errorcode = "-1";
                    tmp_call_result.errormeg = "IP白名单数据导入失败.";
                }
                tmp_call_result.data = this.tmp_import_white_list_fail_items;
                if (import_delegate_end != null)
                {
                    import_delegate_end(tmp_call_result);
                }
                return;
            }
            #endregion
            curIndex += param[0].Count;
            string tmp_loginfo = string.Format("正在导入IP白名单数据({0}/{1})...", curIndex.ToString(), total_count.ToString());
            sendMessage_Notify(tmp_loginfo);
            this.call_add_ip_white_list_async2(param[0],
                (HttpsResult tmp_result) =>
                {
                    if (tmp_result.data != null)
                    {
                        List<IpScopeEx> tmp_fail_items = tmp_result.data as List<IpScopeEx>;
                        if (tmp_fail_items != null && tmp_fail_items.Count > 0)
                        {
                            List<string> tmp_fail_items_info = tmp_fail_items.Select(A => A.IPAddress + "  " + A.Desc).ToList();
                            this.tmp_import_white_list_fail_items.AddRange(tmp_fail_items_info);
                        }
                    }
                    param.RemoveAt(0);
                    this.exec_call_import_ip_white_list_async(param, curIndex, total_count, import_delegate_end);
                });
        }

        #endregion

        #region 发送消息
        /// <summary>
        /// errorcode "10" carries a busy flag as the text "true" here and "false" in the End
        /// method; "30" carries progress text, and "20" signals that a list changed.
        /// </summary>
        public void sendMessage_Notify_Begin()
        {
            sendMessage(new HttpsResult { errorcode = "10", errormeg = "true" });
        }
        private void sendMessage_Notify(string message)
        {
            sendMessage(new HttpsResult { errorcode = "30", errormeg = message });
        }
        public void sendMessage_Notify_End()
        {
            sendMessage(new HttpsResult { errorcode = "10", errormeg = "false" });
        }
        private void sendMessage_IpList_Change()
        {
            sendMessage(new HttpsResult { errorcode = "20" });
        }
        /// <summary>
        /// Wraps the result in a NotificationMessage along with this view model and the machine id,
        /// and sends it under the CloudServerIpListChangeNotify type, so listeners can tell which
        /// machine's lists changed.
        /// </summary>
        private void sendMessage(HttpsResult sender)
        {
            IMessengerEx.Send(new NotificationMessage(this, sender, MachineId), eNotifyType.CloudServerIpListChangeNotify);
        }
        #endregion

        #region 范围大转小
        /// <summary>
        /// Parses 'a.b.c.d' or 'a.b.c.d-e.f.g.h' into an IpScope with numeric begin and end. A
        /// single address gives equal begin and end, and text after a second '-' is ignored. Any
        /// exception, such as from null, empty or malformed text, makes it return null; TimeOut
        /// stays at its default.
        /// </summary>
        private IpScope ConvertEx(string ip_address)
        {
            try
            {
                string[] tmp_items = ip_address.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);
                for (int index = tmp_items.Length - 1; index >= 0; index--)
                {
                    // 先删除前面的0000
                    List<string> tmpList = tmp_items[index].Split('.').ToList();
                    for (int i = tmpList.Count - 1; i >= 0; i--)
                    {
                        if (tmpList[i].Length > 2 && tmpList[i].Substring(0,2) == "00")
                        {
                            tmpList[i] = tmpList[i].Substring(2);
                        }
                        if (tmpList[i].Length > 1 && tmpList[i].Substring(0, 1) == "0")
                        {
                            tmpList[i] = tmpList[i].Substring(1);
                        }
                    }
                    tmp_items[index] = string.Join(".", tmpList);
                }
                IpScope tmp_ipscope = new IpScope();
                // If the converted value is outside the UInt32 range, Convert.ToUInt32 throws and
                // the catch below returns null.
                tmp_ipscope.AddrBegin = Convert.ToUInt32(Resource.ConvertIPToInt(tmp_items[0]));
                if (tmp_items.Length <= 1)
                {
                    tmp_ipscope.AddrEnd = tmp_ipscope.AddrBegin;
                }
                else
                {
                    tmp_ipscope.AddrEnd = Convert.ToUInt32(Resource.ConvertIPToInt(tmp_items[1]));
                }
                return tmp_ipscope;
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Converts older-interface ranges to display entries; a null list gives an empty result.
        /// </summary>
        private List<IpScopeEx> ConvertEx(List<JRpc.IpBlackListManager.IpScope> tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                tmp_ipscope = new List<IpScope>();
            }
            List<IpScopeEx> lst_result = new List<IpScopeEx>();
            tmp_ipscope.ForEach(A => lst_result.Add(ConvertEx(A)));
            lst_result.RemoveAll(A => A == null);

            return lst_result;
        }
        /// <summary>
        /// Builds the display text from the numeric range: 'begin' when both ends match, otherwise
        /// 'begin-end'. The description stays unset, and TimeOut is not copied.
        /// </summary>
        private IpScopeEx ConvertEx(IpScope tmp_ipscope)
        {
            string tmp_val = Resource.ConvertIntToIP(Convert.ToInt64(tmp_ipscope.AddrBegin));
            if (tmp_ipscope.AddrBegin != tmp_ipscope.AddrEnd)
            {
                tmp_val += "-" + Resource.ConvertIntToIP(Convert.ToInt64(tmp_ipscope.AddrEnd));
            }
            return new IpScopeEx { AddrBegin = tmp_ipscope.AddrBegin, AddrEnd = tmp_ipscope.AddrEnd, IPAddress = tmp_val };
        }

        private List<IpScopeEx> ConvertEx(List<JRpc.IpBlackListManager.IpScope2> tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                tmp_ipscope = new List<IpScope2>();
            }
            List<IpScopeEx> lst_result = new List<IpScopeEx>();
            tmp_ipscope.ForEach(A => lst_result.Add(ConvertEx(A)));
            lst_result.RemoveAll(A => A == null);

            return lst_result;
        }
        /// <summary>
        /// Same text rule for the newer type, also carrying its remark into Desc and its TimeOut.
        /// </summary>
        private IpScopeEx ConvertEx(IpScope2 tmp_ipscope)
        {
            string tmp_val = Resource.ConvertIntToIP(Convert.ToInt64(tmp_ipscope.AddrBegin));
            if (tmp_ipscope.AddrBegin != tmp_ipscope.AddrEnd)
            {
                tmp_val += "-" + Resource.ConvertIntToIP(Convert.ToInt64(tmp_ipscope.AddrEnd));
            }
            return new IpScopeEx { AddrBegin = tmp_ipscope.AddrBegin, AddrEnd = tmp_ipscope.AddrEnd, IPAddress = tmp_val, Desc = tmp_ipscope.Remark, TimeOut = tmp_ipscope.TimeOut };
        }
        /// <summary>
        /// Turns display entries into IpScope ranges, dropping null entries.
        /// </summary>
        private List<IpScope> ConvertEx(List<IpScopeEx> tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                tmp_ipscope = new List<IpScopeEx>();
            }
            List<IpScope> lst_result = new List<IpScope>();
            tmp_ipscope.ForEach(A => lst_result.Add(ConvertEx(A)));
            lst_result.RemoveAll(A => A == null);

            return lst_result;
        }
        private IpScope ConvertEx(IpScopeEx tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                return null;
            }
            // Ranges come from reparsing IPAddress, not from the entry's AddrBegin and AddrEnd,
            // and IPAddress must parse; callers pass entries already filtered by ConvertEx3.
            IpScope tmp_convert_item = this.ConvertEx(tmp_ipscope.IPAddress);
            tmp_convert_item.TimeOut = tmp_ipscope.TimeOut;
            return tmp_convert_item;
        }

        private List<IpScope2> ConvertEx2(List<IpScopeEx> tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                tmp_ipscope = new List<IpScopeEx>();
            }
            List<IpScope2> lst_result = new List<IpScope2>();
            tmp_ipscope.ForEach(A => lst_result.Add(ConvertEx2(A)));
            lst_result.RemoveAll(A => A == null);

            return lst_result;
        }
        /// <summary>
        /// Builds the newer type for submission. A null or empty Desc is set to "" on the input
        /// entry itself before it becomes the remark. Like ConvertEx(IpScopeEx), this needs
        /// IPAddress to parse.
        /// </summary>
        private IpScope2 ConvertEx2(IpScopeEx tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(tmp_ipscope.Desc))
            {
                tmp_ipscope.Desc = "";
            }
            IpScope tmp_convert_item = this.ConvertEx(tmp_ipscope.IPAddress);
            return new IpScope2 { AddrBegin = tmp_convert_item.AddrBegin, AddrEnd = tmp_convert_item.AddrEnd, TimeOut = tmp_ipscope.TimeOut, Remark = tmp_ipscope.Desc };
        }

        /// <summary>
        /// Normalizes user entries into fresh copies, dropping null entries and those whose address
        /// text does not parse.
        /// </summary>
        private List<IpScopeEx> ConvertEx3(List<IpScopeEx> tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                tmp_ipscope = new List<IpScopeEx>();
            }
            List<IpScopeEx> lst_result = new List<IpScopeEx>();
            tmp_ipscope.ForEach(A => lst_result.Add(ConvertEx3(A)));
            lst_result.RemoveAll(A => A == null);

            return lst_result;
        }
        /// <summary>
        /// The copy keeps the address text exactly as given but recomputes AddrBegin and AddrEnd
        /// from it, so stale numeric fields on the input are replaced. Desc, IsChecked and TimeOut
        /// carry over.
        /// </summary>
        private IpScopeEx ConvertEx3(IpScopeEx tmp_ipscope)
        {
            if (tmp_ipscope == null)
            {
                return null;
            }
            IpScope tmp_convert_item = this.ConvertEx(tmp_ipscope.IPAddress);
            if (tmp_convert_item == null)
            {
                return null;
            }
            return new IpScopeEx { AddrBegin = tmp_convert_item.AddrBegin, AddrEnd = tmp_convert_item.AddrEnd, IPAddress = tmp_ipscope.IPAddress, Desc = tmp_ipscope.Desc, IsChecked = tmp_ipscope.IsChecked, TimeOut = tmp_ipscope.TimeOut};
        }
        #endregion
    }
}
