/*
 * Keeps one view model per machine that polls the server for warning messages and broadcasts them,
 * and that reads and saves which notification categories the server should push, stored as a bit
 * mask. The constructor builds two static lookups, hooks the QueryLog events and starts polling.
 * Each poll arms a 10-second timer that loads the category configuration, then requests warnings;
 * the reply is filtered and converted by QueryMsg_show_warning_window, and the end event clears
 * rpcState and re-arms the poll. The configuration load runs through the NotifyTypeConfigStatus
 * state machine in getNotifysAsync2. SaveNotifySetting ORs the checked eType bits into one mask
 * and sends it.
 */
using GalaSoft.MvvmLight.Messaging;
using JRpc;
using JRpc.DataTransfer;
using JRpc.QueryLog;
using JRpc.Public;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;

namespace PC.Common
{
	/// <summary>
	/// Instances are obtained through CreateInstance, since the constructor is private.
	/// </summary>
	public class ServerNotifyViewModel : DialogViewModel
	{
		/// <summary>
		/// 缓存的字典信息
		/// </summary>
		static Dictionary<eFuncType, List<string>> dic_types = null;

		#region 属性
		/// <summary>
		/// Held while getNotifysAsync2 marks the configuration load as running and starts the
		/// remote request.
		/// </summary>
		object LockObj = new object();

		#region
		/// <summary>
		/// 静态的菜单信息
		/// </summary>
		static List<AlertNotifyVO> StaticCacheItems
		{
			// Template tree shared by all instances, built once by setCahceNotifyMenus. It has two
			// groups, and each leaf carries one bit in eType.
			get;
			set;
		}
		/// <summary>
		/// 缓存的菜单信息
		/// </summary>
		List<AlertNotifyVO> cacheNotifyItems
		{
			// Per-instance tree rebuilt by setNotifyTypes(ulong) from StaticCacheItems, with each
			// leaf's IsChecked taken from the server mask. It stays null until a configuration
			// load finishes.
			get;
			set;
		}

		/// <summary>
		/// 查询网站日志的对象
		/// </summary>
		QueryLog QueryMsg
		{
			// Set to null by Dispose, which makes the handlers and execQueryMsg return early
			// afterwards.
			get;
			set;
		}

		/// <summary>
		/// 远程调用是否空闲
		/// </summary>
		bool rpcState = false;

		/// <summary>
		/// Polling timer. Its AutoReset is left at the default, so Elapsed keeps firing every 10
		/// seconds until DisposeTimer runs in the success path.
		/// </summary>
		System.Timers.Timer tmp_timer = null;

		/// <summary>
		/// Serialises DisposeTimer, which runs from both the caller's thread and the timer
		/// callback.
		/// </summary>
		object LockTimer = new object();

		/// <summary>
		/// 类型配置状态
		/// </summary>
		AsyncStatus NotifyTypeConfigStatus = AsyncStatus.Normal;
		#endregion
		#endregion

		#region 构造视图模型
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="machineId"></param>
		private ServerNotifyViewModel(string machineId)
			: base(machineId)
		{//构造一个服务端的信息
			// The static menu template must exist before setNotifyTypes(ulong) copies it.
			setCahceNotifyMenus();

			// Builds dic_types, which getNotifyType2 enumerates for every incoming warning.
			setNotifyTypes();

			this.QueryMsg = new QueryLog();
			QueryMsg.show_warning_window += QueryMsg_show_warning_window;
			// Runs after each warning query completes. It frees the poll guard and resets the
			// status to Normal, so the next poll reloads the category mask from the server, then
			// arms the next poll.
			QueryMsg.show_warning_window_end += ((e, a) =>
			{
				rpcState = false;
				this.NotifyTypeConfigStatus = AsyncStatus.Normal;

				//调用自己
				execQueryMsg();
			});

			// Starts the first poll; later polls are chained from the end handler above.
			execQueryMsg();
		}

		/// <summary>
		/// Returns the view model that DialogViewModel already holds for this machine and type, and
		/// otherwise constructs one, which also starts polling.
		/// </summary>
		public static ServerNotifyViewModel CreateInstance(string machineId)
		{
			var temp = DialogViewModel.GetViewModel(machineId, typeof(ServerNotifyViewModel)) as ServerNotifyViewModel;
			if (temp == null)
			{
				temp = new ServerNotifyViewModel(machineId);
			}
			return temp;
		}

		/// <summary>
		/// 获取缓存的菜单信息
		/// </summary>
		/// <returns></returns>
		public static List<AlertNotifyVO> getNotifysMeuns()
		{
			// Builds the template if no instance has built it yet.
			setCahceNotifyMenus();
			// The result of JsonCopy is then marked fully checked at both levels, so every
			// category starts selected.
			var result = JsonHelper.JsonCopy<List<AlertNotifyVO>>(StaticCacheItems);
			result.ForEach(A =>
			{
				A.IsChecked = true;
				A.SubItems.ForEach(U =>
				{
					U.IsChecked = true;
				});
			});
			return result;
		}

		/// <summary>
		/// 设置缓存的菜单信息
		/// </summary>
		private static void setCahceNotifyMenus()
		{
			// Build-once guard. Later calls return the existing template unchanged.
			if (StaticCacheItems != null)
			{
				return;
			}

			StaticCacheItems = new List<AlertNotifyVO>();

			// Each leaf eType is a distinct power of two, so one ulong mask holds a bit per
			// category; for example, CC attack (1) plus anti-leech (8) gives a mask of 9. List
			// order is display order only, which is why 64 precedes 32.
			AlertNotifyVO temp = new AlertNotifyVO()
			{
				Name = "网站防护",
				IsChecked = true,
				SubItems = new List<AlertNotifyVO>()
			};
			//防CC攻击
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "CC攻击",
				IsChecked = true,
				eType = 1UL,
			});
			//防止后台被穷举
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "后台防护",
				IsChecked = true,
				eType = 2UL,
			});
			//敏感词
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "敏感词过滤",
				IsChecked = true,
				eType = 4UL,
			});
			//防盗链
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防盗链",
				IsChecked = true,
				eType = 8UL,
			});
			//防多线程下载
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防多线程下载",
				IsChecked = true,
				eType = 16UL,
			});
			//文件解析漏洞
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "文件解析漏洞",
				IsChecked = true,
				eType = 64UL,
			});
			//畸形文件
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "畸形文件",
				IsChecked = true,
				eType = 32UL,
			});
			//应用程序漏洞
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防应用程序漏洞",
				IsChecked = true,
				eType = 128UL
			});
			//缓冲区溢出
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防溢出",
				IsChecked = true,
				eType = 256UL,
			});
			//SQL注入
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防SQL注入",
				IsChecked = true,
				eType = 512UL,
			});
			//XSS攻击
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防XSS攻击",
				IsChecked = true,
				eType = 1024UL,
			});
			//文件下载
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防文件下载",
				IsChecked = true,
				eType = 2048UL,
			});
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "防非法请求",
				IsChecked = true,
				eType = 4096UL,
			});
			//HTTP请求防护
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "HTTP请求防护",
				IsChecked = true,
				eType = 8192UL,
			});
			//网页浏览实时防护
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "网页浏览实时防护",
				IsChecked = true,
				eType = 16384UL,
			});

			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "自动屏蔽扫描器",
				IsChecked = true,
				eType = 32768UL,
			});

			StaticCacheItems.Add(temp);

			// The second group uses bits 20, 21 and 30 to 34. Values such as 4294967296 (2^32) do
			// not fit in 32 bits, which is why eType and the mask are ulong.
			temp = new AlertNotifyVO()
			{
				Name = "系统防护及监控",
				IsChecked = true,
				SubItems = new List<AlertNotifyVO>()
			};

			//登录防护
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "登录防护",
				IsChecked = true,
				eType = 1048576UL,
			});
			//加固提醒
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "密码爆破提醒",
				IsChecked = true,
				eType = 2097152UL,
			});
			//网站性能监控
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "网站性能监控",
				IsChecked = true,
				eType = 1073741824UL,
			});
			//CPU监控
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "CPU监控",
				IsChecked = true,
				eType = 2147483648UL,
			});
			//内存监控
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "内存监控",
				IsChecked = true,
				eType = 4294967296UL,
			});
			//磁盘监控
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "磁盘监控",
				IsChecked = true,
				eType = 8589934592UL,
			});
			//网络流量监控
			temp.SubItems.Add(new AlertNotifyVO()
			{
				Name = "网络流量监控",
				IsChecked = true,
				eType = 17179869184UL,
			});

			// The static tree now has exactly two top-level groups.
			StaticCacheItems.Add(temp);
		}

		/// <summary>
		/// 设置通知类型
		/// </summary>
		private static void setNotifyTypes()
		{
			// Build-once guard for the type lookup.
			if (dic_types != null)
			{
				return;
			}

			dic_types = new Dictionary<eFuncType, List<string>>();

			// These strings are matched against the type field of incoming warnings, not against
			// menu names, so some entries have no menu leaf.
			List<string> list_wesite_type = new List<string>() 
			{ 
				"畸形文件","文件解析漏洞", "防应用程序漏洞", "防溢出","防SQL注入", "防XSS攻击", "防文件下载","防非法请求",
				"HTTP请求防护", "HTTP响应内容保护", "网页浏览实时防护", "浏览实时防护"
			};
			// Lowercasing only changes Latin letters, for example "防SQL注入" becomes "防sql注入".
			// getNotifyType2 lowercases its input the same way, so matching ignores case.
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			// Dictionary.Add throws on a repeated key; each eFuncType is added once.
			dic_types.Add(eFuncType.Web_Security, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"后台防护"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Web_Redirect, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"敏感词过滤"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Web_WordFilter, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"CC攻击", "网络通信"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Web_Flow_CC, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"防盗链"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Web_Flow_Leech, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"防多线程下载"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Web_Flow_MultiDown, list_wesite_type);

			#region 操作系统
			list_wesite_type = new List<string>() 
			{ 
				"登录防护"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.System_Protect_Login, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"系统账户防护"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.System_Preotect_OS, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"CPU监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_System_CPU, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"内存监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_System_Memory, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"磁盘监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_System_Disk, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"网络流量监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_System_Network, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"IIS站点监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_Web_IISSite, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"IIS应用程序池监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_Web_IISPool, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"Apache站点监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_Web_ApacheSite, list_wesite_type);

			list_wesite_type = new List<string>() 
			{ 
				"Nginx站点监控"
			};
			list_wesite_type = list_wesite_type.Select(A => A.ToLower()).ToList();
			dic_types.Add(eFuncType.Monitor_Web_NginxSite, list_wesite_type);
			#endregion
		}
		#endregion

		#region 查询信息及处理消息
		/// <summary>
		/// 消息查询及处理
		/// </summary>
		/// <param name="info"></param>
		/// <param name="ec"></param>
		/// <param name="user_param"></param>
		void QueryMsg_show_warning_window(WarningWindow[] info, JRpc.ECR ec, object user_param)
		{
			// Disposed instances ignore late replies.
			if (QueryMsg == null)
			{
				return;
			}
			// A failed call or an empty batch produces no notification.
			if (!ec || info == null || info.Length == 0)
			{
				return;
			}

			// Rechecked here because the mode may change while a query is in flight.
			if (YSClient.NotifyMode == eRecNotifyMode.NoRec)
			{
				return;
			}

			List<WarningWindow> list_warning = new List<WarningWindow>(info);
			//去掉空的数据
			list_warning.RemoveAll(A => string.IsNullOrEmpty(A.time) || string.IsNullOrEmpty(A.type) || string.IsNullOrEmpty(A.desc));
			if (list_warning.Count == 0)
			{
				return;
			}

			List<WarningWindowEx> tmp_lst_messages = new List<WarningWindowEx>();

			list_warning.ForEach(A =>
			{
				// Convert returns null for a failed conversion, and those entries are removed
				// next.
				tmp_lst_messages.Add(Convert(A));
			});
			tmp_lst_messages.RemoveAll(A => A == null);

			if (tmp_lst_messages.Count == 0)
			{
				return;
			}

			WarningWindowEx2 send_param = new WarningWindowEx2()
			{
				machineId = MachineId,
				subItems = new List<WarningWindowEx>(),
				subCount = tmp_lst_messages.Count,
			};
			tmp_lst_messages.ForEach(A => { send_param.subItems.Add(A); });
			send_param.subCount = send_param.subItems.Count;

			// Broadcasts the batch under RecMessageNotify with MachineId as the token, so
			// listeners can filter by machine.
			IMessengerEx.Send(new NotificationMessage(this, send_param, MachineId), eNotifyType.RecMessageNotify);
		}

		/// <summary>
		/// 执行查询
		/// </summary>
		public void execQueryMsg()
		{
			// rpcState stays true from arming the timer until the end handler clears it, so calls
			// made while a poll is pending do nothing.
			if (rpcState)
			{//正在查询，则暂时拒绝请求
				return;
			}
			if (QueryMsg == null)
			{
				return;
			}

			if (YSClient.NotifyMode == eRecNotifyMode.NoRec)
			{
				return;
			}

			rpcState = true;

			// Drops any timer left from an earlier poll before arming a new one.
			DisposeTimer();

			tmp_timer = new System.Timers.Timer();
			// Wait 10 seconds before each query.
			tmp_timer.Interval = 10000;
			tmp_timer.Elapsed += ((a, e) =>
			{
				// The Elapsed handler runs on a thread-pool thread. Each early return clears
				// rpcState but leaves the timer running, so the check repeats every 10 seconds.
				MachineInfo tmp_server = Resource.GetMachineInfo(this.MachineId);
				if (tmp_server == null)
				{
					rpcState = false;
					return;
				}
				//判断是否在线
				if (tmp_server.onlineStatus != (int)eOnLineStatus.Online)
				{
					rpcState = false;
					return;
				}
				if (YSClient.NotifyMode == eRecNotifyMode.NoRec)
				{
					rpcState = false;
					return;
				}

				// The configuration load is cached after its first success. Its callback runs
				// whether the load succeeded or not, and only then is the timer disposed and the
				// warning query issued.
				this.getNotifyMeunItemsAsync((tmp_result) =>
				{
					this.DisposeTimer();
					// Keeps the guard set until the end handler of the query clears it.
					rpcState = true;

					//执行查询消息
					QueryMsg.call_show_warning_window_async(tmp_server.hids, null);
				});
			});
			tmp_timer.Start();
		}

		private void DisposeTimer()
		{
			lock (LockTimer)
			{
				if (tmp_timer == null)
				{
					return;
				}
				// The timer is disabled and stopped before disposal, so no further Elapsed events
				// are raised.
				tmp_timer.Enabled = false;
				tmp_timer.Stop();
				tmp_timer.Close();
				tmp_timer.Dispose();

				// Cleared so the null check above makes a repeated call a no-op.
				tmp_timer = null;
			}
		}

		/// <summary>
		/// 消息转换
		/// </summary>
		/// <param name="para"></param>
		/// <returns></returns>
		private WarningWindowEx Convert(WarningWindow para)
		{
			try
			{
				// A machine that is no longer known yields null, which drops this warning.
				MachineInfo tmp_server = Resource.GetMachineInfo(this.MachineId);
				if (para == null || tmp_server == null)
				{
					return null;
				}

				WarningWindowEx temp_result = new WarningWindowEx()
				{
					type = para.type,
					time = para.time,
					desc = para.desc,
				};
				temp_result.machineId = tmp_server.newMachineId;

				// In Cloud login mode the source shown is the machine name. Otherwise it is the IP
				// with any port removed, so "host:8080" yields "host".
				if (Resource.LoginMode == eLoginMode.Cloud)
				{
					temp_result.from = string.Format("此信息来自 {0}", tmp_server.name);
				}
				else
				{
					if (string.IsNullOrEmpty(tmp_server.ip) || tmp_server.ip.IndexOf(":") == -1)
					{
						temp_result.from = string.Format("此信息来自 {0}", tmp_server.ip);
					}
					else
					{
						temp_result.from = string.Format("此信息来自 {0}", tmp_server.ip.Split(':')[0]);
					}
				}

				// Unmatched types give eFuncType.None and fall through to the end, where propose
				// is still null and becomes "".
				temp_result.funcType = getNotifyType2(temp_result.type);

				if (temp_result.funcType == eFuncType.Web_Security)
				{
					// The two real-time browsing types get an "ignore this file" hint; other
					// web-security types get a hint about enabling or disabling rules.
					if (new List<string> { "网页浏览实时防护", "浏览实时防护" }.Contains(temp_result.type))
					{
						temp_result.propose = "如果您认为此文件是误报，可以将此文件设置为忽略。";
						// The literal is never empty, so the hint is always prefixed with "提示：".
						temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;
					}
					else
					{
						temp_result.propose = "您可以根据实际需要，开启或关闭一些规则。";
						temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;
					}

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Web_Redirect)
				{
					temp_result.propose = "您的后台已经被设置重定向，可以通过已定义的新后台地址访问。";
					temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Web_WordFilter)
				{
					temp_result.propose = "自定义的敏感词可以设置不再拦截，并且您可以增加自定义的敏感词。";
					temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Web_Flow_CC)
				{
					temp_result.propose = "若您的网站流量大，可尝试修改触发条件，提高请求次数。";
					temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Web_Flow_Leech)
				{
					temp_result.propose = "如果是您信任的站点，可通过设置“受信任域名”，允许引用资源。";
					temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Web_Flow_MultiDown)
				{
					temp_result.propose = "通过在页面中设置每个访问用户最大线程数，可提高用户下载速率，但会更大的消耗网站带宽。";
					temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.System_Protect_Login)
				{
					temp_result.propose = "通过设置登录防护规则，可有效抵御黑客暴力破解您的服务器密码。";
					temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.System_Preotect_OS)
				{
					temp_result.propose = "已禁止将账户加入到管理员组，若要执行此操作，可暂时关闭操作系统加固功能。";
					temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_System_CPU)
				{
					// Monitoring types return without a hint.
					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_System_Memory)
				{
					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_System_Disk)
				{
					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_System_Network)
				{
					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_Web_IISSite)
				{
					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_Web_IISPool)
				{
					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_Web_ApacheSite)
				{
					return temp_result;
				}
				else if (temp_result.funcType == eFuncType.Monitor_Web_NginxSite)
				{
					return temp_result;
				}
				temp_result.propose = string.IsNullOrEmpty(temp_result.propose) ? "" : "提示：" + temp_result.propose;

				return temp_result;
			}
			catch
			{//忽略错误
				return null;
			}
		}

		/// <summary>
		/// 根据名称获取此类型进行报警
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private static eFuncType getNotifyType2(string name)
		{
			// Returns the key of the first list containing the lowercased name, in the
			// dictionary's enumeration order.
			foreach (var temp in dic_types)
			{
				if (temp.Value.Contains(name.ToLower()))
				{
					return temp.Key;
				}
			}
			return eFuncType.None;
		}
		#endregion

		#region 菜单控制

		/// <summary>
		/// 异步查询菜单信息
		/// </summary>
		/// <returns></returns>
		public void getNotifyMeunItemsAsync(Action<HttpsResult> callBack)
		{
			// Always reports errorcode "0" with the current cacheNotifyItems, whatever the load
			// result was.
			getNotifysAsync2(tmp_result =>
			{
				List<AlertNotifyVO> tmp_call_back = JsonHelper.JsonCopy<List<AlertNotifyVO>>(this.cacheNotifyItems);
				if (callBack != null)
				{
					callBack(new HttpsResult()
					{
						errorcode = "0",
						data = JsonHelper.ToJsonString(tmp_call_back),
					});
				}
			});
		}


		/// <summary>
		/// 获取菜单项
		/// </summary>
		/// <returns></returns>
		public List<AlertNotifyVO> getNotifyMeunItems()
		{
			// Flattens the two-level tree into its leaf categories.
			List<AlertNotifyVO> tmp_call_back = new List<AlertNotifyVO>();

			if (this.cacheNotifyItems == null || this.cacheNotifyItems.Count == 0)
			{
				return tmp_call_back;
			}

			cacheNotifyItems.ForEach(A =>
			{
				tmp_call_back.AddRange(A.SubItems);
			});

			tmp_call_back = JsonHelper.JsonCopy<List<AlertNotifyVO>>(tmp_call_back);

			return tmp_call_back;
		}

		/// <summary>
		/// 获取此类型的缓存消息
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public AlertNotifyVO getNotifyType(string type)
		{
			if (this.cacheNotifyItems == null || this.cacheNotifyItems.Count == 0)
			{
				return null;
			}

			List<AlertNotifyVO> tmp_lst_items = new List<AlertNotifyVO>();

			cacheNotifyItems.ForEach(A =>
			{
				tmp_lst_items.AddRange(A.SubItems);
			});

			// Case-insensitive name match that returns the first leaf found; type must not be
			// null.
			var temp = tmp_lst_items.FirstOrDefault(A => A.Name.ToLower() == type.ToLower());

			if (temp == null)
			{
				return null;
			}

			temp = JsonHelper.JsonCopy<AlertNotifyVO>(temp);

			return temp;
		}

		/// <summary>
		/// 异步获取菜单消息
		/// </summary>
		/// <param name="callBack"></param>
		private void getNotifysAsync2(Action<HttpsResult> callBack)
		{
			// Normal starts a load, ExecAsync waits for the running load, and ExecCompleted
			// answers from the cache without a remote call.
			if(NotifyTypeConfigStatus == AsyncStatus.ExecCompleted)
			{
				if(callBack != null)
				{
					callBack( new HttpsResult(){
						errorcode = "0",
						data = JsonHelper.ToJsonString(this.cacheNotifyItems),
					});
				}
				return;
			}

			if(NotifyTypeConfigStatus == AsyncStatus.ExecAsync)
			{
				// Polls once per second on a worker until the running load finishes, then reports
				// "0" or "-1" depending on how it ended.
				Resource.RunWorkerAsync(
				()=>{
					do
					{
						Thread.Sleep(1000);
					}
					while (NotifyTypeConfigStatus == AsyncStatus.ExecAsync);
				}, 
				()=>{
					if(callBack != null)
					{
						callBack( new HttpsResult(){
							errorcode = NotifyTypeConfigStatus == AsyncStatus.ExecCompleted ? "0" : "-1",
							data = JsonHelper.ToJsonString(this.cacheNotifyItems),
						});
					}
				});
				return;
			}

			// The status is set inside the lock before the request is sent, so later callers take
			// the waiting branch above.
			lock (LockObj)
			{
				NotifyTypeConfigStatus = AsyncStatus.ExecAsync;
				// Captured by both handlers. The end handler uses whatever mask
				// get_message_push_config delivered before it.
				ulong msg_code = 0;
				DataTransfer temp = new DataTransfer();
				temp.get_message_push_config += ((msg_code1, ec, user_param) =>
				{
					msg_code = (ulong)msg_code1;
				});

				temp.get_message_push_config_end += ((ec, user_param) =>
				{
					HttpsResult err_msg = new HttpsResult();
					if (!ec)
					{
						// On failure the mask is treated as 0, so every category shows as
						// unchecked, and the status returns to Normal so a later call loads again.
						msg_code = 0;
						err_msg.errorcode = "-1";
					}
					else
					{
						err_msg.errorcode = "0";
					}

					// Rebuilds cacheNotifyItems, so listeners read the new tree from data.
					setNotifyTypes(msg_code);

					err_msg.errormeg = ec.Desc();
					err_msg.data = JsonHelper.ToJsonString(this.cacheNotifyItems);

					// Success caches the configuration; failure returns to Normal so the next call
					// requests it again.
					NotifyTypeConfigStatus = ec ? AsyncStatus.ExecCompleted : AsyncStatus.Normal;

					if (callBack != null)
					{
						callBack(err_msg);
					}
				});
				temp.call_get_message_push_config_async(hids, null);
			}

		}

		#endregion

		#region 功能菜单配置

		/// <summary>
		/// 保存配置作业
		/// </summary>
		/// <param name="param"></param>
		/// <param name="callBack"></param>
		public void SaveNotifySetting(List<AlertNotifyVO> param, Action<HttpsResult> callBack)
		{
			// A null list still saves: no override is applied, so the current server mask is sent
			// back.
			if (param == null)
			{
				param = new List<AlertNotifyVO>();
			}
			param = JsonHelper.JsonCopy<List<AlertNotifyVO>>(param);

			// Fails fast with the online check's message when the machine is not reachable.
			JResult tmp_jresult = Resource.ExistOnLine(MachineId);
			if (!tmp_jresult.Result)
			{
				if (callBack != null)
				{
					callBack(new HttpsResult()
					{
						errorcode = "-1",
						errormeg = tmp_jresult.Message,
					});
				}
				return;
			}

			// Loads the server configuration first, so categories the caller did not send keep
			// their current state.
			getNotifysAsync2(tmp_result =>
			{
				if (tmp_result == null || tmp_result.errorcode != "0")
				{
					if (callBack != null)
					{
						callBack(tmp_result);
					}
					return;
				}
				List<AlertNotifyVO> tmp_cahce_lst_types = new List<AlertNotifyVO>();
				cacheNotifyItems.ForEach(A =>
				{
					tmp_cahce_lst_types.AddRange(JsonHelper.JsonCopy<List<AlertNotifyVO>>(A.SubItems));
				});

				// Caller entries replace cached leaves with the same eType. For example, with CC
				// (1) checked and anti-leech (8) unchecked, passing anti-leech checked gives a
				// mask of 1 | 8 = 9.
				param.ForEach(A =>
				{
					tmp_cahce_lst_types.RemoveAll(U => U.eType == A.eType);
					tmp_cahce_lst_types.Add(A);
				});

				ulong msg_code = 0;
				List<ulong> lst_tmp_event = tmp_cahce_lst_types.Where(A => A.IsChecked == true).Select(A => A.eType).ToList();
				lst_tmp_event.ForEach(A => { msg_code |= A; });

				DataTransfer temp = new DataTransfer();
				temp.set_message_push_config_end += ((ec, user_param) =>
				{
					// The cache is updated and other views are told about the change only when the
					// server accepted the mask.
					if (ec)
					{
						setNotifyTypes(msg_code);

						IMessengerEx.Send(new NotificationMessage(this, MachineId, MachineId), eNotifyType.ServerMessageTypeChangedNotify);
					}

					if (callBack != null)
					{
						callBack(new HttpsResult()
						{
							errorcode = ec ? "0" : "-1",
							errormeg = ec.Desc(),
							data = JsonHelper.ToJsonString(this.cacheNotifyItems),
						});
					}
				});
				// The highest bit used is 2^34, so the cast to long keeps the value unchanged.
				temp.call_set_message_push_config_async(hids, (long)msg_code, null);
			});
		}

		/// <summary>
		/// 设置类别类型
		/// </summary>
		private void setNotifyTypes(ulong tmp_msg_code)
		{
			if (this.cacheNotifyItems == null)
			{
				cacheNotifyItems = new List<AlertNotifyVO>();
			}

			cacheNotifyItems.Clear();
			// The tree is replaced from the template each time, so leaves not in the mask become
			// unchecked.
			cacheNotifyItems = JsonHelper.JsonCopy<List<AlertNotifyVO>>(StaticCacheItems);

			cacheNotifyItems.ForEach(A =>
			{
				A.SubItems.ForEach(U =>
				{
					// A leaf is checked when its bit is set in the mask.
					U.IsChecked = (tmp_msg_code & U.eType) != 0 ? true : false;
				});
				// Each group is tri-state: all leaves checked gives true, none gives false, and a
				// mix gives null. For example, mask 1 checks only CC, so the web group becomes
				// null.
				if (A.SubItems.Count(U => U.IsChecked == true) == A.SubItems.Count)
				{
					A.IsChecked = true;
					return;
				}
				else if (A.SubItems.Count(U => U.IsChecked == false) == A.SubItems.Count)
				{
					A.IsChecked = false;
					return;
				}
				A.IsChecked = null;
			});
		}

		#endregion


		#region 实现IDisposable
		public override void Dispose()
		{
			//执行清理作业,执行回收远程主机调用作业
			DisposeTimer();

			// Sends the undo call only when the host id list has a non-empty first entry and the
			// login mode is the enum's default value.
			if (this.QueryMsg != null && this.hids != null && !string.IsNullOrEmpty(this.hids[0]) && Resource.LoginMode == default(eLoginMode))
			{
				QueryMsg.call_undo_warning_window_async(this.hids, true, null);
			}
			// Nulling QueryMsg makes any late warning reply or poll return early.
			this.QueryMsg = null;

			//执行清理作业
			base.Dispose();
		}
		#endregion
	}

}
