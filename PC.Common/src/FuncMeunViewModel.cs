/*
 * Builds the function menus of a per-machine dialog view model from one cached catalogue of
 * FuncMeunVO entries. The constructor first fills HighProtectListMenu. Then CreateMeunEx fills
 * CacheLstMenu with every menu type, and only after that does CreateCommonMenus assemble Menus,
 * because it reads entries through GetMeunByType, which returns null while the cache is empty. The
 * public getters build further lists on demand from the same cache. They drop entries whose
 * eFuncType name appears in YSClient.HiddenModule, and gate some on the client type, OEM settings,
 * the server OS or the server filter view model's driver state. Lookups hand back the JsonCopy
 * result of a cached entry rather than the entry itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PC.Common
{
    public class FuncMeunViewModel : DialogViewModel
    {
        /// <summary>
        /// Only set when the constructor receives a non-empty machine id; while it is null,
        /// getSysProtectMeuns leaves out the three web file protection entries.
        /// </summary>
        private ServerFilterViewModel server_filter_vm;

        /// <summary>
        /// Master catalogue filled by CreateMeunEx, holding each eFuncType exactly once, so a
        /// lookup by type finds a single entry. GetMeunByType and getAllMenus read it and pass what
        /// they return through JsonCopy.
        /// </summary>
        private List<FuncMeunVO> CacheLstMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed list of ten advanced protection items built by CreateHighProtectMenus; it is kept
        /// apart from CacheLstMenu, so GetMeunByType never finds these.
        /// </summary>
        public ObservableCollection<FuncMeunVO> HighProtectListMenu
        {
            get;
            set;
        }

        private List<FuncMeunVO> menus;
        public List<FuncMeunVO> Menus
        {
            get { return menus; }
            // Assigning raises the Menus change notification; items added to the list afterwards
            // through Add raise none, so only the assignment itself is announced.
            private set
            {
                menus = value;
                RaisePropertyChanged("Menus");
            }
        }


        /// <summary>
        /// Private, so instances come through CreateInstance. The call order matters: CreateMeunEx
        /// must run before CreateCommonMenus, which looks up each main menu in the cache; reversed,
        /// every lookup would return null and Menus would be filled with nulls.
        /// </summary>
        private FuncMeunViewModel(string machineId)
            : base(machineId)
        {          
            // A null or empty id skips the server filter view model, which later keeps the file
            // upload, tamper and file monitor entries out of the system protection submenu.
            if (!string.IsNullOrEmpty(machineId))
            {
                server_filter_vm = ServerFilterViewModel.CreateInstance(machineId);
            }

            CreateHighProtectMenus();
            CreateMeunEx();
            CreateCommonMenus();
        }

        /// <summary>
        /// Reuses the view model that the base class's GetViewModel returns for this machine id and
        /// type; when it returns null, a new one is constructed, which rebuilds the whole
        /// catalogue.
        /// </summary>
        public static FuncMeunViewModel CreateInstance(string machineId)
        {
            var vm =GetViewModel(machineId,typeof(FuncMeunViewModel)) as FuncMeunViewModel;
            if (vm == null)
            {
                vm = new FuncMeunViewModel(machineId);            
            }
            return vm;
        }

        private void CreateCommonMenus()
        {
            // G01 clients get their own main menu set and skip the home entry rename below.
            if (YSClient.ClientConfig.ClientType == eClientType.G01)
            {
                CreateCommonMenus_G01();
                return;
            }

            var info=Resource.GetMachineInfo(MachineId);
            // Without machine info for MachineId, Menus is not assigned here and keeps its earlier
            // value, which is null on first construction.
            if (info == null)
            {
                return;
            }
            Menus = new List<FuncMeunVO>();
            var menu = GetMeunByType(eFuncType.HomePage);
            // Only this non-G01 path renames the home entry; the G01 path keeps the 首页 name from
            // CreateMeunEx. The non-G01 menu has five entries and no ScanOptimize.
            menu.FuncName = "服务器信息";  
          
            Menus.Add(menu);
            menu=GetMeunByType(eFuncType.ProcessEx);
            Menus.Add(menu);
            menu=GetMeunByType(eFuncType.SystemProtectEx);
            Menus.Add(menu);
            menu = GetMeunByType(eFuncType.LogManage);
            Menus.Add(menu);
            menu=GetMeunByType(eFuncType.ToolBox);
            Menus.Add(menu);
        }

        private void CreateCommonMenus_G01()
        {
            var info = Resource.GetMachineInfo(MachineId);
            if (info == null)
            {
                return;
            }
            Menus = new List<FuncMeunVO>();        
            FuncMeunVO menuTool;     
            // G01 order is six entries: home, ScanOptimize, ProcessEx, SystemProtectEx, LogManage,
            // ToolBox, with the home entry keeping its catalogue name.
            var menu =GetMeunByType(eFuncType.HomePage);
            Menus.Add(menu);
            menuTool = GetMeunByType(eFuncType.ScanOptimize);
            Menus.Add(menuTool);
            menuTool = GetMeunByType(eFuncType.ProcessEx);
            Menus.Add(menuTool);
            menuTool = GetMeunByType(eFuncType.SystemProtectEx);
            Menus.Add(menuTool);
            menuTool = GetMeunByType(eFuncType.LogManage);
            // LogManage is the only entry here added behind a null check; the others are added
            // whatever the lookup returns.
            if (menuTool != null)
            {
                Menus.Add(menuTool);
            }
            menuTool = GetMeunByType(eFuncType.ToolBox);
            Menus.Add(menuTool);
        }

        /// <summary>
        /// Returns the system and website monitor entries in that order, with no HiddenModule
        /// filtering.
        /// </summary>
        public List<FuncMeunVO> getToolBoxMeuns()
        {
            List<FuncMeunVO> result = new List<FuncMeunVO>()
            {
                GetMeunByType(eFuncType.Monitor_System),
                GetMeunByType(eFuncType.Monitor_Web)  
            };

            return result;
        }

        /// <summary>
        /// Builds the system protection submenu in a fixed order; each candidate is dropped when
        /// its eFuncType name, as given by ToString, appears in YSClient.HiddenModule. For example,
        /// with HiddenModule holding "Opt_System" the server optimisation entry is left out while
        /// the rest still appear.
        /// </summary>
        public List<FuncMeunVO> getSysProtectMeuns()
        {
            var info = Resource.GetMachineInfo(MachineId);

            List<FuncMeunVO> lst = new List<FuncMeunVO>();

            // The three web file entries need the server filter view model to exist and report
            // IsInitDrive; otherwise none of them is offered, whatever HiddenModule holds.
            if (server_filter_vm != null && server_filter_vm.IsInitDrive)
            {
                if (!(YSClient.HiddenModule.Contains(eFuncType.Web_Fileup.ToString())))
                {
                    lst.Add(GetMeunByType(eFuncType.Web_Fileup));
                }
                if (!(YSClient.HiddenModule.Contains(eFuncType.Web_AntiTamper.ToString())))
                {
                    lst.Add(GetMeunByType(eFuncType.Web_AntiTamper));
                }
                if (!(YSClient.HiddenModule.Contains(eFuncType.Web_AntiTamperFileMonitor.ToString())))
                {
                    lst.Add(GetMeunByType(eFuncType.Web_AntiTamperFileMonitor));
                }
            }

            if (!(YSClient.HiddenModule.Contains(eFuncType.Opt_System.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Opt_System));
            }
            // The server patching entry needs known machine info and a Windows server; null info
            // omits it just as a non-Windows server does.
            if (info != null && info.ServerOS == OSType.ePLANTFORM_WINDOWS && !(YSClient.HiddenModule.Contains(eFuncType.Opt_ServerLeak.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Opt_ServerLeak));
            }

            if (!(YSClient.HiddenModule.Contains(eFuncType.ToolBox_ip_white_black_list.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.ToolBox_ip_white_black_list));
            }

            if (!(YSClient.HiddenModule.Contains(eFuncType.ToolBox_PortScan_Protect.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.ToolBox_PortScan_Protect));
            }

            // The fortress lock entry is offered to G01 clients only, and only when HiddenModule
            // does not name it.
            if (!(YSClient.HiddenModule.Contains(eFuncType.System_Fortress.ToString())) && YSClient.ClientConfig.ClientType == eClientType.G01){
                lst.Add(GetMeunByType(eFuncType.System_Fortress));
            }

            return lst;
        }

        /// <summary>
        /// Builds the website protection submenu in a fixed order, applying the same HiddenModule
        /// name filter to each of nine candidates.
        /// </summary>
        public List<FuncMeunVO> GetProProtectMenus()
        {
            List<FuncMeunVO> lst = new List<FuncMeunVO>();
          

            if (!(YSClient.HiddenModule.Contains(eFuncType.Web_Security.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_Security));
            }
            if (!(YSClient.HiddenModule.Contains(eFuncType.Web_Redirect.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_Redirect));
            }
            if (!(YSClient.HiddenModule.Contains(eFuncType.Web_Flow_CC.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_Flow_CC));
            }
            if (!(YSClient.HiddenModule.Contains(eFuncType.Web_WordFilter.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_WordFilter));
            }
            if (!(YSClient.HiddenModule.Contains(eFuncType.Web_Flow_Leech.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_Flow_Leech));
            }


            if (!(YSClient.HiddenModule.Contains(eFuncType.Web_Flow_MultiDown.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_Flow_MultiDown));
            }

            if (!(YSClient.HiddenModule.Contains(eFuncType.ToolBox_User_CDN.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.ToolBox_User_CDN));
            }

            // Web_High is also left out when the OEM configuration disables advanced protection,
            // even if HiddenModule does not name it.
            if (!(YSClient.OEMConfig.IsDisableHighProtect) && !(YSClient.HiddenModule.Contains(eFuncType.Web_High.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_High));
            }

            if (!(YSClient.HiddenModule.Contains(eFuncType.Web_HostProtect.ToString())))
            {
                lst.Add(GetMeunByType(eFuncType.Web_HostProtect));
            }
            return lst;
        }

        /// <summary>
        /// Rebuilds the catalogue from scratch: the list is created once and cleared on each call,
        /// so repeated calls do not duplicate entries. Only the OS hardening description depends on
        /// the machine; every other entry is fixed.
        /// </summary>
        private void CreateMeunEx()
        {
            if (CacheLstMenu == null)
            {
                CacheLstMenu = new List<FuncMeunVO>();
            }
            CacheLstMenu.Clear();
            var info = Resource.GetMachineInfo(MachineId);
            FuncMeunVO menu;

            #region 主菜单
            // Main menu types come first. Lookups search by type, so the order matters to
            // getAllMenus callers, and to GetMeunByType only if a type were ever added twice.
            menu = new FuncMeunVO
            {
                FuncName = "首页",
                FType = eFuncType.HomePage
            };
            CacheLstMenu.Add(menu);
            #region 巡检优化           
            menu = new FuncMeunVO
            {
                FuncName = "巡检优化",
                FType = eFuncType.ScanOptimize
            };
            CacheLstMenu.Add(menu);
            #endregion
            #region 应用防护
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "应用防护",
                FType =  eFuncType.ProcessEx
            });
            #endregion
            #region 系统防护
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "系统防护",
                FType = eFuncType.SystemProtectEx
            });
            #endregion
            #region 网站漏洞防护
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "网站漏洞防护",
                FuncDesc = "防止黑客通过Web服务器或Web应用程序的漏洞入侵服务器",
                FType = eFuncType.Web_Security
            });
            #endregion
            #region 网站后台保护
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "网站后台防护",
                FuncDesc = "防止黑客暴力猜测网站后台，网站的运营或运维人员可以通过自定义的后台地址访问网站后台，直接访问原始后台地址将被禁止",
                FType = eFuncType.Web_Redirect              
            });          
            #endregion
            #region 文件上传防护
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "文件上传防护",
                FuncDesc = "只允许将指定类型的文件上传至上传目录，新建其他类型的文件将被禁止",
                FType = eFuncType.Web_Fileup
            });
            #endregion
            #region 文件防篡改
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "文件防篡改",
                FuncDesc = "驱动级文件防篡改，保护指定目录下的文件不被修改",
                FType = eFuncType.Web_AntiTamper
            });
            #endregion
            #region 文件监控与防护
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "文件监控与防护",
                FuncDesc = "驱动级文件监控，保护指定目录下的文件",
                FType = eFuncType.Web_AntiTamperFileMonitor
            });
            #endregion

            #region 敏感词
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "敏感词过滤",
                FuncDesc = "防止用户提交或浏览色情、反动、暴力等敏感词汇，避免法律风险",
                FType = eFuncType.Web_WordFilter
            });
            #endregion
            #region 流量管理
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "抗CC攻击",
                FuncDesc = "智能检测并防御CC攻击，保证网站正常服务能力",
                FType = eFuncType.Web_Flow_CC
            });
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "网站防盗链",
                FuncDesc = "禁止网站的图片、视频资源等内容被非法盗用，保护网站资源及带宽",
                FType = eFuncType.Web_Flow_Leech
            });
            
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "防多线程下载",
                FuncDesc = "防止迅雷等多线程下载工具采用多线程机制下载网站资源，避免单个用户占用过多带宽资源。该功能暂不支持RASP模式。",
                FType = eFuncType.Web_Flow_MultiDown
            });

            #endregion
           
            #region 高级防护
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "高级防护",
                FuncDesc = "Web应用高级防护，可有效拦截未知WebShell、及时发现网站程序中存在的漏洞并支持Java类Web的防护。",
                FType = eFuncType.Web_High
            });
            #endregion
            #region 堡垒锁
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "堡垒锁",
                FuncDesc = "锁定后，在设置时间段内禁止境外IP访问防护的网站，禁止对磁盘下所有网站文件和可执行文件进行修改。",
                FType = eFuncType.System_Fortress
            });
            #endregion
            #region 主机防护

            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "域名恶意解析防护",
                FuncDesc = "防止将大流量网站的域名解析到服务器上，造成网络拥堵",
                FType = eFuncType.Web_HostProtect
            });
            #endregion
            #region 系统防护子功能

            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "登录防护",
                FuncDesc = "通过增强远程桌面的登录认证方式来防止非法用户入侵服务器",
                FType = eFuncType.System_Protect_Login
            });

            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "自身防护",
                FType = eFuncType.System_Protect_DormeDor
            });
            // The OS hardening entry is built here but added only after its description is chosen,
            // so in the catalogue it comes after the USB entry.
            menu = new FuncMeunVO
            {
                FuncName = "操作系统加固",
                FType = eFuncType.System_Preotect_OS
            };
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "禁用USB存储设备",
                FType = eFuncType.System_Protect_USB
            });

            // Windows and other known systems get different FlowDocument markup listing the
            // blocked operations; with no machine info neither branch runs and FuncDesc stays
            // unset.
            if (info != null && info.ServerOS == OSType.ePLANTFORM_WINDOWS)
            {
                menu.FuncDesc = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Paragraph>操作系统加固开启后，将<Bold Foreground=\"Red\">禁止</Bold>以下操作：<LineBreak/>(1)在系统目录下对可执行类型文件进行写操作;<LineBreak/>(2)第三方工具修改hosts文件;<LineBreak/>(3)添加启动项;<LineBreak/>(4)加载没有数字签名的驱动;<LineBreak/>如果您有以上需求，可暂时关闭操作系统加固。</Paragraph></FlowDocument>";
            }

            if (info != null && info.ServerOS != OSType.ePLANTFORM_WINDOWS)
            {
                menu.FuncDesc = "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\"><Paragraph>操作系统加固后，将<Bold Foreground=\"Red\">禁止</Bold>以下操作：<LineBreak/>(1)修改passwd及shadow文件;<LineBreak/>(2)添加系统自启动项;<LineBreak/>(3)在系统目录下创建及修改可执行文件;<LineBreak/>(4)临时目录执行脚本及二进制文件;<LineBreak/>如果您有以上需求，可暂时关闭操作系统加固。</Paragraph></FlowDocument>";
            }
            // Adds the OS hardening entry built earlier, with whichever description the checks
            // above set.
            CacheLstMenu.Add(menu);
            #endregion
            #endregion

            #region 第三方工具 
            #region 服务器优化   
            // Opt_System and Opt_ServerLeak from this group are offered through
            // getSysProtectMeuns.
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "服务器优化",
                FuncDesc = "智能分析您的服务器，提高系统安全及性能",
                FType = eFuncType.Opt_System
            });
            #endregion
            #region 漏洞修复
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "服务器漏洞修复",
                FuncDesc = "漏洞是指操作系统或软件中存在的缺陷，安装补丁可以有效防止他人利用漏洞入侵您的服务器。",
                FType =  eFuncType.Opt_ServerLeak
            });
            #endregion
         

            #region 资源监控
           
            // These two monitor entries are what getToolBoxMeuns returns.
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "系统资源监控",
                FuncDesc = "实时展示并监控系统CPU、内存、磁盘、网络IO等资源的状态值，并在超过指定阈值时报警",
                FType =  eFuncType.Monitor_System
            });
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "网站性能监控",
                FuncDesc = "实时展示Web应用程序池的CPU及内存使用情况，以及网络的PV值、每秒请求数、出入网流量，并在超过指定阈值时报警。暂不支持Java类应用的监控。",
                FType =  eFuncType.Monitor_Web

            });
            #endregion
            #region 日志
            // LogManage and ToolBox are used by both main menu builders.
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "防护日志",
                FType = eFuncType.LogManage
            });
            #endregion
            #region 工具箱
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "工具箱",
                FType =  eFuncType.ToolBox
            });
            #endregion
            #region 工具箱二级菜单
            // Second-level toolbox entries; the IP list and port scan ones are also offered by
            // getSysProtectMeuns, and the custom CDN one by GetProProtectMenus.
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "HTTP响应内容保护",
                FuncDesc = "当网站服务器返回下列状态码时，将会对页面内容进行修改，防止敏感信息泄露",
                FType = eFuncType.ToolBox_response_protect_on
            });

            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "HTTP请求头防护",
                FuncDesc = "对HTTP请求头中的其他字段进行自定义规则防护",
                FType = eFuncType.ToolBox_rule_http_key_check
            });

            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "IP黑白名单",
                FType = eFuncType.ToolBox_ip_white_black_list
            });

            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "防端口扫描",
                FuncDesc = "防止黑客通过端口扫描工具获取服务器敏感信息",
                FType = eFuncType.ToolBox_PortScan_Protect
            });

            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "自定义CDN",
                FuncDesc = "已内置主流CDN(内容分发网络)节点，此功能用于将您使用的其他节点IP加入，以更好的兼容CDN",
                FType = eFuncType.ToolBox_User_CDN
            });
            CacheLstMenu.Add(new FuncMeunVO
            {
                FuncName = "远程桌面连接",
                FType = eFuncType.ToolBox_Desktop
            });
            #endregion
            #endregion
        }

        /// <summary>
        /// Returns null when the catalogue is missing or empty or holds no entry of eType.
        /// Otherwise it takes the first matching entry and passes it through JsonCopy before
        /// returning it. Callers that add the result to a list without checking can therefore
        /// insert null for an unknown type.
        /// </summary>
        public FuncMeunVO GetMeunByType(eFuncType eType)
        {
            if (CacheLstMenu == null || CacheLstMenu.Count == 0)
            {
                return null;
            }
            FuncMeunVO _Menu = CacheLstMenu.FirstOrDefault(A => A.FType == eType);
            if (_Menu == null)
            {
                return null;
            }
            _Menu =  _Menu.JsonCopy<FuncMeunVO>();
            return _Menu;
        }

        /// <summary>
        /// Passes the whole catalogue, descriptions included, through JsonCopy. The constructor
        /// always sets CacheLstMenu through CreateMeunEx, so it is not null here after
        /// construction.
        /// </summary>
        public List<FuncMeunVO> getAllMenus()
        {
            return CacheLstMenu.JsonCopy<List<FuncMeunVO>>();
        }

        /// <summary>
        /// Fills the advanced protection list with ten items keyed "1" to "10", each with Tag 0 and
        /// the same pack URI image; none of it depends on the machine.
        /// </summary>
        private void CreateHighProtectMenus()
        {
            HighProtectListMenu = new ObservableCollection<FuncMeunVO>();
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "1", FuncName = "已知WebShell自动隔离", FuncDesc = "将危险进程创建的已知WebShell实时自动隔离", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });           
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "2", FuncName = "未知WebShell实时防护", FuncDesc = "依托云中心虚拟机无规则扫描引擎实时拦截未知WebShell", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "3", FuncName = "未知SQL注入漏洞防护", FuncDesc = "无特征的基于SQL语法分析的未知SQL注入漏洞防护", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "4", FuncName = "未知上传漏洞防护", FuncDesc = "对网站中存在的文件上传漏洞页面进行防护，上传危险页面或程序自动拦截", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "5", FuncName = "Struts2漏洞防护", FuncDesc = "Struts2漏洞利用防护（需安装JavaWeb插件）", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "6", FuncName = "反序列化漏洞防护", FuncDesc = "反序列化漏洞利用防护", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "7", FuncName = "任意文件读取漏洞防护", FuncDesc = "对网站中存在任意文件读取漏洞的页面进行防护，在读取发生时阻断", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "8", FuncName = "命令执行漏洞防护", FuncDesc = "对网站中存在命令执行漏洞的页面进行防护，执行命令时阻断", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "9", FuncName = "账户监控", FuncDesc = "监控系统内账户变化(增加、删除等)", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
            HighProtectListMenu.Add(new FuncMeunVO() { Key = "10", FuncName = "端口监控", FuncDesc = "端口监听监控", Tag = 0, ImagePath = "pack://application:,,,/Images/toolbox/toolbox_cc.png" });
        }       
    }
}
