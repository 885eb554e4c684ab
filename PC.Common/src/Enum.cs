/*
 * Shared enumerations, delegates and constant tables for the client: window state, login and
 * verification modes, cloud error codes and API identifiers, menu function types, operation and
 * batch-operation codes, service types, notification messages and two ulong bit-flag tables. Other
 * code casts integers to and from these types, so each explicit number is part of what stored or
 * exchanged values mean, and changing one changes that meaning. Several enums give one number more
 * than one name. Either name can then be written, but a switch can hold only one of them as a case
 * label, and ToString may return any of them.
 */
using System;
using System.Runtime.InteropServices;

namespace PC.Common
{
    /// <summary>
    /// 窗口的状态
    /// </summary>
    public enum WindowStateEx
    {
        /// <summary>
        /// Only 0 and 2 are named here; 1 has no name. These carry the same numbers as Normal and
        /// Maximized in WPF's WindowState, so a cast between the two types keeps these two
        /// meanings.
        /// </summary>
        Normal = 0,     //窗口正常显示状态
        Maximized = 2   //窗口最大化状态
    }

    /// <summary>
    /// The Serializable and ComVisible attributes are applied to each of the three delegate types
    /// below. Unlike EventHandler, these pass no EventArgs, only one or two plain objects or a
    /// JResult.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public delegate void EventHandlerEx(object sender);

    [Serializable]
    [ComVisible(true)]
    public delegate void EventHandlerEx2(object sender, object sender2);

    /// <summary>
    /// Handlers of this type receive a JResult, the same result type that
    /// XmlDocumentHelper.RecvConfigAsync hands to its callback.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public delegate void JEventHandler(JResult sender);

    public enum LinkType
    {
        /// <summary>
        /// Numbered without gaps from 0 to 11.
        /// </summary>
        compile_install = 0,
        compile_uninstall = 1,
        tomcat_install = 2,
        weblogic_install = 3,
        jboss_install = 4,
        glassfish_install = 5,
        tongWeb_install = 6,
        jetty_install = 7,
        rasp_readme = 8,
        high_protect = 9,
        cdn_bbs = 10,
        redirect_bbs = 11,
    }

    public enum eLoginMode
    {
        /// <summary>
        /// Only 0, 1, 2 and 10 are distinct values. Every name on the alias line resolves to Single
        /// (0), and CENTER resolves to Cloud (1), so a LOCAL login cannot be told apart from a
        /// Single one by value.
        /// </summary>
        Single=0,
        Cloud=1,
        MainMode=2,
        JRemote = Single, OfflinePasswordAgain = Single, Local = Single, Simple = Single, LOCAL = Single,
        CENTER = Cloud,
        /// <summary>
        /// DOMAIN is set apart at 10, away from the 0–2 block. A cast from an unlisted number such
        /// as 5 still succeeds and gives an unnamed value.
        /// </summary>
        DOMAIN=10,    //域登录（PC客户端首次使用引导）
    }

    public enum eLoginVerifyMode
    {
        /// <summary>
        /// None (0) is also the default value of an unassigned field of this type; the three other
        /// codes are 1 to 3.
        /// </summary>
        None = 0,
        CD_NEED_MORE_DATA_IMAGE =1,
        CD_NEED_MORE_DATA_MAC =2,
        CD_NEED_MORE_DATA_PASSWORD=3,
    }

    public enum eOpenUrlScene
    {
        OpenWebSite=0,
        ActiveCode=1,
        ImportLicense=2,
    }

    public enum eCloudErrorCode
    {
        /// <summary>
        /// Members are grouped by topic, not sorted: PARA_ERROR (10) is written after PACKAGE_ERROR
        /// (62), and ACTIVATE_FAILED_CODE (111) comes before ACTIVATE_FAILED (110). An integer code
        /// with no member here, such as 5, still casts without error, so Enum.IsDefined is the way
        /// to detect an unknown code.
        /// </summary>
        SUCCESS = 0,    //成功
        FAILE = 1,      //失败
        NO_USER = 2,    //没有这个账号
        /// <summary>
        /// Codes 40–45 form a block between the account codes (20–33) and MACHINE_ERROR (52).
        /// </summary>
        SESSION_OUT = 40,  //session超时
        SESSION_IN = 41,   //session有效,但是没有执行权限，如登录页面就无法访问首页数据接口。
        AUTHEN_ERROR = 42, //登录验证错误 
        HOST_ERROR = 43,   //服务器错误 
        OFF_LINE = 44,   //站点离线不能执行任何操作 
        PWD_VALIDATE = 45,   //密码修改频率限制（一天为限） 
        MACHINE_ERROR = 52,   //主机信息错误  
        PACKAGE_ERROR = 62,   //更新包校验错误 

        /*******参数*********/
        PARA_ERROR = 10,    //参数错误
        PARA_MUST_ERROR = 11, //缺少条件参数

        /***激活码***/
        ACTIVATE_FAILED_CODE = 111, //激活码错误”；
        ACTIVATE_FAILED = 110,  //没有可激活的激活码；

        /***系统***/
        EXCEPTION = 100,//"服务器发生异常"； 
        CALL_EXCEEDS_LIMITED = 101,//"接口调用超限"；

        /***账号***/
        ACCOUNT_ENABLED = 20,   //账户已启用；
        ACCOUNT_INACTIVE = 21,   //账户未启用；
        ACCOUNT_DISABLED = 22, //账户已禁用；
        ACCOUNT_LOCK = 23,    //账户已锁定；
        ACCOUNT_REPEAT = 24,    //账户重复；
        ACCOUNT_EXIST = 25,    //账户已存在但没有删除完；
        PASSWORD_ERROR = 26,  //密码错误；
        USERNAME_OR_PASSWORD_ERROR = 27,  //账户名或者密码错误；
        NO_PERMISSION = 28, //无权限操作；
        NO_BALANCE = 29,   //无余额；	
        NO_LIMIT_AMOUNT = 30, //无空余额度；
        NO_OPEN = 31,  //没开通该功能；
        OPENED = 32, //该功能已开通；
        NO_ADD = 33,   //没有分配次功能；

        /***服务器管理***/
        MACHINE_DELETE_FAIL = 301, //服务器删除不能在线的服务器；
        MACHINE_DELETE_NO = 302, //服务器已删除；
        MACHINE_NO = 303, //未找到服务器；
        MACHINE_ALREADY_BINDING = 304, //服务器已激活；

        /***Web容器***/
        WEB_CONTAINER_NO_CONTAINER = 401, //该服务器无容器；
    }

    public enum eCloudAPIType
    {
        /// <summary>
        /// Identifiers run from 0 to 27 with no gaps or aliases, so a new member appended at the
        /// end would take 28.
        /// </summary>
        account_haspermission=0,
        get_token_to_single_login=1,
        takeAnnouncementModel=2,
        user_roation_adv=3,
        validPicMenuVersion=4,
        bach_manage=5,
        get_threats_by_conditions=6,
        alarm_eventlog_getinfo=7,
        client_error_log=8,
        machinegroupandmachine_list=9,
        machinegroup_insert=10,
        machinegroup_update=11,
        machinegroup_delete=12,
        machine_move=13,
        machine_register=14,
        machine_updatename=15,
        machine_delete=16,
        machine_restart=17,
        machine_restartwebcontainer=18,
        user_wlallcount=19,
        machine_advancedswitch=20,
        account_customizedfunc=21,

        pc_realtimemonitoring=22,
        uploadOperationLog = 23,
        func_exist = 24,
        AddWinClientExceptionLog = 25,
        /// <summary>
        /// Two members share this line; their values, 26 and 27, continue the same sequence as the
        /// rest.
        /// </summary>
        eAdvOrVip = 26, eGetMachineMonitorInfo = 27,
    }

    public enum ePayCode
    {
        pc_resourcemonitoring=0,
        ZhanDianLiuLiang=1,
    }

    //***   菜单功能类型   ***//
    public enum eFuncType
    {
        /// <summary>
        /// Menu pages take 0 to 26 and the 100 block starts at eTaskScheduler. Home-page
        /// customisation starts at 200, scan-result items at 300, and the popup request is 400.
        /// None is the sentinel 99999.
        /// </summary>
        HomePage = 0,            //首页
        ScanOptimize = 1,        //补天漏洞
        ProcessEx = 2,           //运行保护
        SystemProtectEx = 3,     //安全防护

        Opt_System = 4,       //补天微软系统漏洞
        Opt_ServerLeak = 5,      //补天服务器组件漏洞

        //***以下功能页面集合到服务资源状态选项卡中***//
        Monitor_System = 6,      //系统资源
        /// <summary>
        /// CPU, memory, disk and network (7–10) follow Monitor_System (6), just as 12–15 follow
        /// Monitor_Web (11), so each parent sits directly before its sub-pages in numeric order.
        /// </summary>
        Monitor_System_CPU =7,   //CPU  
        Monitor_System_Memory =8,//内存
        Monitor_System_Disk =9,  //磁盘
        Monitor_System_Network =10,//网络

        Monitor_Web = 11,             //WEB资源
        Monitor_Web_IISSite = 12,     //IIS站点
        Monitor_Web_IISPool = 13,     //IIS程池
        Monitor_Web_ApacheSite = 14,  //Apache站点
        Monitor_Web_NginxSite = 15,   //Nginx站点
        //***/以下功能页面集合到服务资源状态选项卡中***//

        Web_WordFilter_Def = 16,      //Web默认的敏感词规则

        LogManage = 17,               //日志管理
        
        ToolBox = 18,                     //工具箱
            ToolBox_response_protect_on=19,
        ToolBox_rule_http_key_check = 20,  //规则大全：Header检测，高强度获取，Web容器联动。
        ToolBox_ip_white_black_list = 21,  //IP黑白名单，单独防护。
        ToolBox_PortScan_Protect = 22,  //端口扫描防护
        ToolBox_Desktop = 23,
        ToolBox_User_CDN = 24,

        Setting_AutoScan = 25,        //扫描设置：更新补天漏洞，自动扫描日志文件，更新云安全补丁。
        Setting_ScanPath = 26,        //自动扫描路径获取规则

        /// <summary>
        /// The jump from 26 to 100 leaves room for more menu pages without renumbering the later
        /// groups.
        /// </summary>
        eTaskScheduler = 100,     //计划任务

        eQuerySessions = 101,     //登录信息
        eFindCloneAccount = 102,  //克隆账号
        eFindHideAccount = 103,   //隐藏账号

        System_Protect_DormeDor = 104,    //加固：提前安装C盘和D盘重要系统文件监防护，需要安全更新包。
        System_Preotect_OS = 105,          //系统加固
        Web_Fileup =106,              //文件上传
        Web_AntiTamper = 107,         //网页防篡改
        Web_Flow_CC = 108,            //CC流量攻击
        Web_Components = 109,         //Web组件
        Web_Flow_Leech = 110,         //盗链防护
        Web_Flow_MultiDown = 111,     //多线程下载
        Web_Redirect =112,            //IP地址跳转
        Web_Security = 113,           //Web容器安全配置
        Web_WordFilter = 114,         //敏感词规则
        System_Protect_Login = 115,   //登录保护
        eCheckFileRights = 116,       //文件权限检测
        Web_High = 117,              //Apache安全配置
        Web_HostProtect = 118,       //Web容器数组
        Web_AntiTamperFileMonitor = 119,   //网页防篡改文件监控
        System_Fortress = 120,         //系统加固堡垒机模式
        System_Protect_USB =121,    //U盘登录授权

        eCheckSafe = 198,            //系统加固检测是否安全
        eCheckIgnore = 199,          //系统加固检测是否为安全模式

        Web_Custom_Page = 200,       //首页定制
        First_User=201,                 //首页推荐
        Web_TorbeToServerPage =202,   //独立界面URL地址

        Brushing = 300,      //巡检结果项的类型(扫描按钮的显示)
        BootScan = 301,
        FileScan = 302,
        KillAD = 303,
        Repair = 304,
        RestoreOut = 305,
        RestoreIn = 306,
        POP_MICROPC_PROTECT = 400,   //白名单设置弹窗(POPUPDIALOG)

        /// <summary>
        /// None is a large sentinel rather than 0, so default(eFuncType) is HomePage, not None.
        /// </summary>
        None = 99999,

        /// <summary>
        /// These two members are declared last but numbered 203 and 204, right after
        /// Web_TorbeToServerPage (202); a non-ASCII identifier is valid C#. Any new 2xx member must
        /// skip these two numbers.
        /// </summary>
        牧马人 = 203, MultiServerManager = 204,
    }

    public enum eWebserverType
    {
        /// <summary>
        /// Numbering starts at 1, so default(eWebserverType) is 0, a value with no name. MsSql and
        /// MySql share this enum with the web servers.
        /// </summary>
        IIS = 1,
        Apache = 2,
        Nginx = 3,
        Other = 4,
        MsSql = 5,
        MySql = 6,
    }

    //***   获取、添加、修改、删除操作的正文内容类型   ***//
    public enum xml_op_code
    {
        eAdd = 0,
        eRemote = 1, 
        eModify = 2,
    }

    public enum OperationLogType
    {
        /// <summary>
        /// The distinct values are 0–10 and 9999. The two alias lines add more names for Add,
        /// Modify, Delete, Open and Close; for example, OP_UPDATE and eModifyRule both equal 2.
        /// </summary>
        Login = 0, //登录
        Add = 1, //添加
        Modify = 2, //修改
        Delete = 3, //删除
        Open = 4, //开启
        Close = 5, //关闭
        Restart = 6, //重启
        Scan = 7, //扫描
        ReSet = 8,//重置
        Import = 9,//导入
        Export = 10,//导出
        /// <summary>
        /// Undefine is set far from the 0–10 block, so new operation kinds can follow Export (10)
        /// without meeting it.
        /// </summary>
        Undefine= 9999, //未定义      
        OP = Add, OP_UPDATE = Modify, OP_DELETE = Delete, SERVICE_START = Open, SERVICE_CLOSE = Close,
        eAddRule = Add, eModifyRule = Modify, eRuleRemove = Delete, eSwitchStart = Open, eSwitchClose = Close,
    }

    public enum eMultiOperateType
    {
        /// <summary>
        /// The thousands digit names the target: 1xxx groups, 2xxx servers, 3xxx web containers and
        /// 4xxx IP lists. GetData (9998) and Nomal (9999) stand apart from all of them.
        /// </summary>
        Group_Add = 1000,
        Group_Refer = 1001,
        Group_Rename = 1002,
        Group_Delete = 1003,
        Group_Move=1004,

        Server_Add = 2000,
        Server_Rename = 2001,
        Server_Delete = 2002,
        Server_Update = 2003,
        Server_Reset = 2004,
        Server_Manage = 2005,
        Server_Remote = 2006,
        Server_Scan = 2007,
        Server_NotifyManage = 2008,
        Server_CommonSet = 2009,
        /// <summary>
        /// Switchable features take three consecutive numbers, in the order base, On, Off. For
        /// example, Server_Protect_OS is 2010, Server_Protect_OS_On is 2011 and
        /// Server_Protect_OS_Off is 2012; Fortress, Port_Scan and Self_Protect follow the same
        /// pattern, with Port_Scan adding Set at 2023.
        /// </summary>
        Server_Protect_OS = 2010,
        Server_Protect_OS_On = 2011,
        Server_Protect_OS_Off = 2012,
        Server_RuleImport = 2013,
        Server_Fortress=2014,
        Server_Fortress_On=2015,
        Server_Fortress_Off=2016,
        Server_Protect_OS_Except=2017,
        Server_Pam_Config=2018,

        Server_Modify_Port=2019,

        Server_Port_Scan=2020,
        Server_Port_Scan_On=2021,
        Server_Port_Scan_Off = 2022,
        Server_Port_Scan_Set = 2023,

        Server_Self_Protect = 2024,
        Server_Self_Protect_On = 2025,
        Server_Self_Protect_Off = 2026,
        /// <summary>
        /// Server_High_Protect_Off (2027) has no base or On member beside it. The Web_Monitor
        /// triple follows at 2028–2030.
        /// </summary>
        Server_High_Protect_Off = 2027,
        Server_Web_Monitor=2028,
        Server_Web_Monitor_On=2029,
        Server_Web_Monitor_Off = 2030,

        Web_Manage = 3000,
        Web_ResetIIS=3001,
        Web_ResetApache=3002,
        Web_ResetNginx=3003,
        Web_ResetOther=3004,

        IPList_BlackWhite_Meuns=4000,
        IPList_Manage_WhiteList=4001,
        IPList_Manage_BlackList=4002,
        IPList_Import_WhiteList=4003,
        IPList_Import_BlackList = 4004,

        GetData=9998,
        Nomal = 9999,
    }

    public enum eRecNotifyMode
    {
        RecNotify=0,
        RecNotNotify=1,
        NoRec=2,
    }

    /// <summary>
    /// 消息通知和预警枚举类型
    /// </summary>
    public static class eAlertNotify
    {
        /// <summary>
        /// The base is 1 and each flag is that bit shifted left, so a message type is a set of
        /// flags combined with | and tested with &amp;. For example, Web_CC | Web_Leech = 1 | 8 =
        /// 9.
        /// </summary>
        const ulong MSSSAGE_PUSH_BASE = 0x0000000000000001;
        /// <summary>
        /// Normal is 0, the empty set. Since (x &amp; Normal) is always 0, testing for a normal
        /// message must use x == Normal.
        /// </summary>
        public const ulong Normal = 0;  //正常消息
        //Web攻击
        public const ulong Web_CC = MSSSAGE_PUSH_BASE;  //CC流量攻击
        public const ulong Web_Background = MSSSAGE_PUSH_BASE << 1;  //后台转入
        public const ulong Web_Sensitive = MSSSAGE_PUSH_BASE << 2;  //敏感关键词
        public const ulong Web_Leech = MSSSAGE_PUSH_BASE << 3;  //资技盗链
        public const ulong Web_MultiDown = MSSSAGE_PUSH_BASE << 4;  //多线程下载
        public const ulong Web_MalformFile = MSSSAGE_PUSH_BASE << 5;  //畸形文件
        public const ulong Web_FileParseVul = MSSSAGE_PUSH_BASE << 6;  //文件解析漏洞
        public const ulong Web_ApplicationVal = MSSSAGE_PUSH_BASE << 7;  //应用漏洞攻击
        /// <summary>
        /// Bit 8 (256) keeps its place, so the later web flags keep their numbers.
        /// </summary>
        public const ulong Web_Overflow = MSSSAGE_PUSH_BASE << 8;  //Web组件溢出(已取消)
        public const ulong Web_SqlInject = MSSSAGE_PUSH_BASE << 9;  //SQL注入
        public const ulong Web_XssInject = MSSSAGE_PUSH_BASE << 10;  //XSS注入
        public const ulong Web_FileDownload = MSSSAGE_PUSH_BASE << 11;  //文本文件下载
        public const ulong Web_MethodProtect = MSSSAGE_PUSH_BASE << 12;  //可疑请求方法
        public const ulong Web_HttpRequestProtect = MSSSAGE_PUSH_BASE << 13;  //拦截恶意HTTP请求
        public const ulong Web_ActiveDefense = MSSSAGE_PUSH_BASE << 14; //主动防御拦截资源监控功能
        /// <summary>
        /// Web flags use bits 0–15, host-intrusion flags bits 20–21 and resource-monitor flags bits
        /// 30–34. The bits between the groups are unassigned.
        /// </summary>
        public const ulong Web_DenyScanner = MSSSAGE_PUSH_BASE << 15; //拒绝扫描器访问

        //主机入侵
        public const ulong OS_Login = MSSSAGE_PUSH_BASE << 20;  //登录入侵
        public const ulong OS_AttackPwd = MSSSAGE_PUSH_BASE << 21;  //弱口令破解
        //主机资源
        public const ulong Monitor_Web = MSSSAGE_PUSH_BASE << 30;  //JAVA内存溢出
        public const ulong Monitor_Cpu = MSSSAGE_PUSH_BASE << 31;  //cpu
        /// <summary>
        /// Shifts of 32 and above need 64 bits. Because the base is a ulong, MSSSAGE_PUSH_BASE
        /// &lt;&lt; 32 is 4294967296, whereas a 32-bit int masks the shift count to 5 bits and 1
        /// &lt;&lt; 32 would give 1.
        /// </summary>
        public const ulong Monitor_Memory = MSSSAGE_PUSH_BASE << 32;  //memory
        public const ulong Monitor_Disk = MSSSAGE_PUSH_BASE << 33;  //disk
        public const ulong Monitor_NetWork = MSSSAGE_PUSH_BASE << 34;  //network
     
    }

    public enum eServiceType
    {
        /// <summary>
        /// The values are written in hex but numbered 1 to 10 in sequence, not as bit flags. Since
        /// 3 equals 1 | 2, these values cannot be combined with |.
        /// </summary>
        eWebService = 0x0001,
        eLoginService = 0x0002,
        eFtpService = 0x0003,
        eDBService = 0x0004,
        ePOP3Service = 0x0005,
        eSMTPService = 0x0006,
        eIMAPService = 0x0007,
        eDockerService = 0x0008,
        eMQService = 0x0009,
        eDCacheSservice = 0x000A,

        /// <summary>
        /// 254 and 255 sit at the top of the byte range, away from the 1–10 block.
        /// </summary>
        eSelfService = 254,
        eProcessService = 255, //以子进程形式运行的服务
    }

    /// <summary>
    /// 独立防护插件枚举类型
    /// </summary>
    public static class PROTECT_METHOD
    {
        /// <summary>
        /// The first flag is BASE &lt;&lt; 1 = 2, so bit 0 (value 1) is never assigned. The flags
        /// run from 2 up to PROTECT_METHOD_IIS_NET = 512 and combine with | in the same way as
        /// eAlertNotify.
        /// </summary>
        const ulong PROTECT_METHOD_BASE = 0x0000000000000001;
        public const ulong PROTECT_METHOD_PLUGIN = PROTECT_METHOD_BASE << 1;               //插件模块
        public const ulong PROTECT_METHOD_YSHTTP = PROTECT_METHOD_BASE << 2;                //协议代理模块
        public const ulong PROTECT_METHOD_COMPILE = PROTECT_METHOD_BASE << 3;               //编译模块
        public const ulong PROTECT_METHOD_ASVE = PROTECT_METHOD_BASE << 4;                   //ASVE代理模块
        public const ulong PROTECT_METHOD_CLOSEPORT = PROTECT_METHOD_BASE << 5;           //封端口模块
        public const ulong PROTECT_METHOD_SUPPORT_RESTART = PROTECT_METHOD_BASE << 6;    //服务重启模块(与2.1引擎保持一致)
        public const ulong PROTECT_METHOD_PORT_CRACK = PROTECT_METHOD_BASE << 7; //封端口代理模块
        public const ulong PROTECT_METHOD_JAVA_PLUGIN = PROTECT_METHOD_BASE << 8;             //java协议插件
        public const ulong PROTECT_METHOD_IIS_NET = PROTECT_METHOD_BASE << 9;                     //IIS.net模块
    }

    /// <summary>
    /// 独立防护服务操作枚举类型
    /// </summary>
    public enum eServiceOpCode
    {
        /// <summary>
        /// Numbered 0 to 15 in sequence. Apart from eGetWebSites (0) and eRestartService (3), the
        /// codes form on/off pairs, such as eInstallPlugin (1) with eUnInstallPlugin (2), or
        /// eEnableIISNet (14) with eCloseIISNet (15).
        /// </summary>
        eGetWebSites = 0,      //获取所有Web的站点及安装的模块列表
        eInstallPlugin = 1,      //对选中的站点进行安装模块operator=0
        eUnInstallPlugin = 2,      //对选中的站点进行卸载模块
        eRestartService = 3,      //重启服务
        eInstallAsveRule = 4,      //安装ASVE.dll的规则
        eUnInstallAsveRule = 5,      //卸载ASVE.dll的规则
        eInstallYSHttp = 6,      //安装ysHttp服务
        eUninstallYSHttp = 7,      //卸载ysHttp服务
        eInstallCompile = 8,      //安装编译模块
        eUninstallCompile = 9,      //卸载编译模块
        eClosePort = 10,      //封端口模块
        eEnablePort = 11,       //解除封端口
        eEnablePortCrack = 12,   //端口爆破模块
        eClosePortCrack = 13,   //端口爆破模块
        eEnableIISNet = 14,    //IIS.net模块
        eCloseIISNet = 15,    //IIS.net模块

        Normal = 9999,
        /// <summary>
        /// Start and Stop equal eInstallPlugin (1) and eUnInstallPlugin (2), so they cannot appear
        /// as separate switch cases beside those members.
        /// </summary>
        Start = eInstallPlugin, Stop = eUnInstallPlugin,
    }

    public enum eIPListType
    {
        /// <summary>
        /// BlackList is 0 and is therefore the default of an unassigned field of this type.
        /// </summary>
        BlackList=0,                    //IP黑名单
        WhiteList=1,                    //IP白名单
    }

    //单机版Notify消息的枚举
    public enum eNotifyType
    {
        /// <summary>
        /// Only this member has an explicit value; each later one is the previous value plus 1.
        /// Inserting a member shifts every number after it; for example, CloudLoginSuccess is 13
        /// with the current order.
        /// </summary>
        SignleConnectSuccess= 0,    //控制端与"单机引擎"连接成功
        SignleLoginFail,                            //控制端登录"单机引擎"失败
        SignleDisconnnet,                           //控制端与"单机引擎"连接失败
        SignleOffLine,                                 //单机引擎状态为离线
        SignleOnLine,                                  //单机引擎状态为在线
        PasswordAgainChangedNotify,                //密码发生变化通知
        FuncRightsChangedNotify,                      //功能权限发生变化
        XmlDocumentChangedNotify,

        MultiServerUpdtNotify,
        MonitorCPUNotify,                                 //监控CPU发生变化
        MonitorMemortNotify,                              //监控物理内存发生变化
        MonitorNetworkNotify,
        ServerMessageTypeChangedNotify,                //推送消息类型发生变化

        //云控版Notify消息的枚举
        CloudLoginSuccess,     //登录成功
        CloudLoginFail,        //登录失败
        CloudResetLoginFail,     //重新登陆失败
        CloudResetLoginSuccess,   //重新登陆成功
        CloudDisconnect,        //与云控断开

        NotifySysPowerChange,              //系统加固状态发生变化
        /// <summary>
        /// After an alias, counting continues from the alias's value. NotifyFuncPower equals
        /// NotifySysPowerChange (18), so NotifyAntiTamperRuleChange is 19; NotifyStateChange (19)
        /// then makes ScanWebFixedItemsChange 20, so neither a gap nor a clash arises.
        /// </summary>
        NotifyFuncPower = NotifySysPowerChange,
        NotifyAntiTamperRuleChange,                //网页防篡改规则发生变化
        NotifyStateChange = NotifyAntiTamperRuleChange,

        ScanWebFixedItemsChange,              //自动扫描Web发生变化，修复项目发生变化
        ScanWebIgnoreItemsChange,         //自动扫描Web发生变化，忽略项目发生变化

        CloudServerOnLine, //服务器在线
        CloudServerOffLine,    //服务器离线
        CloudServerDisconnnet,        //与服务器断开

        RecMessageNotify,                                 //通知引擎在线是离线已经断开，消息列表发生变化

        ProtectLevelChange,                  //防护等级发生变化
        CloudServerinfoChangeNotify,         //服务器基本信息发生变化推送，新增，修改，移除
        CloudGroupChangeNotify,               //服务器分组发生变化推送，新增，修改，移除
        CloudServerIpListChangeNotify,        //服务器IP名单信息发生变化推送，新增，修改，移除

        WindowSizeChangeNotify,                   //窗口大小发生变化，与最大化变化有区分

        ClientFuncNavgateNotify,         //跳转到菜单的相关功能页面

        ClientCheckUpdtCompletedNotify,        //检查更新包是否有新的包执行完成
        ClientExecUpdtBeginNotify,        //执行更新包开始
        ClientExecUpdtCompletedNotify,          //执行更新包完毕

        ServerCheckVersionCompletedNotify,          //推送检查更新包执行完成
        ServerSendUpdtCompletedNotify,          //推送执行更新包发送完毕

        RpcServiceInfoChangedNotify,                        //服务配置改变通知

        ProcessProtectWebJumpNotify,                 //进程保护的Web内嵌页面跳转URL

        WindowsMessageNotice,                   //Windows通知条
        WebToolBoxNotice,                        //Web工具箱通知条
        Simple,                                         //PC端最简界面

        TorbeToAllPowerChange,            //客户端载入的所有权限发生变化

        FortressEnableNotice,           //堡垒机发生堡垒机策略发生变化,1不是最后一个堡垒机管理员,0是最后一个堡垒机管理员
        MultiServerManager_Complete,
        NoneRemind,
        SSHPortChanged,
        POPUPDIALOG,                    //请求主窗口弹出功能设置对话框(Target为功能类型,Notification为机器ID)
        PROGRESSSTATUSCHANGED,          //进度状态变化(Sender为状态名)
        /// <summary>
        /// NotifyFuncOpenTipPower is the last implicitly numbered member, at 49.
        /// </summary>
        NotifyFuncOpenTipPower,

        /// <summary>
        /// These aliases give more names to earlier values; for example, UPDATE_SERVER_STATUS is
        /// SignleOffLine (3). A member added after them without a value would be 3 + 1 = 4 and
        /// collide with SignleOnLine, so new implicit members belong before this block.
        /// </summary>
        NotifyCPU = MonitorCPUNotify, OnMemoryMonitored = MonitorMemortNotify, MonitorNetworkNotifyKey = MonitorNetworkNotify,
        CheckServerVersionCompleted = ServerCheckVersionCompletedNotify, CHECK_SERVER_VERSION_COMPLETED = ServerCheckVersionCompletedNotify,
        ServerSendUpdtCompleted = ServerSendUpdtCompletedNotify, UPDATE_SERVER_VERSION_COMPLETED = ServerSendUpdtCompletedNotify,
        ServerOffLine = CloudServerOffLine, UPDATE_LOGIN_CENTER_STATUS = CloudServerOffLine, UPDATE_SERVER_STATUS = SignleOffLine,
    }

    public enum eColumnType
    {
        Add=0,
        Data=1,
        Nomal=2,
        /// <summary>
        /// MainText is a second name for Data (1).
        /// </summary>
        MainText = Data,
    }

    public enum eClientType
    {
        Common = 0,
        G01 = 1,
        OEM = 2,
        LocalLockStand = 3,
    }

    public enum OSType
    {
        /// <summary>
        /// Platforms take 0–5 and None is 6, so default(OSType) is ePLANTFORM_WINDOWS, not None.
        /// OS_WINDOWS and WIN are further names for 0.
        /// </summary>
        ePLANTFORM_WINDOWS = 0,
        ePLANTFORM_LINUX = 1,
        ePLANTFORM_AIX = 2,
        ePLANTFORM_SOLARIS = 3,
        ePLANTFORM_HPUX = 4,
        ePLANTFORM_FREEBSD = 5,
        None = 6,
        OS_WINDOWS = ePLANTFORM_WINDOWS, WIN = ePLANTFORM_WINDOWS,
    }

    public enum eCloudMonitorType
    {
        /// <summary>
        /// These values are separate from eNotifyType: MonitorCPU here is 0, while
        /// eNotifyType.MonitorCPUNotify is 9, so a value cannot be cast from one type to the other.
        /// </summary>
        MonitorCPU = 0,
        MonitorMemory = 1,
        MonitorNetwork = 2,
    }

    public enum eOnLineStatus
    {
        /// <summary>
        /// XmlDocumentHelper compares the integer MachineInfo.onlineStatus with (Int32)Online, so 1
        /// is the only value treated as online there.
        /// </summary>
        Offline = 0,
        Online = 1,
    }

    public enum AsyncStatus
    {
        /// <summary>
        /// Normal (0) is the default value; ExecAsync and ExecCompleted follow at 1 and 2.
        /// </summary>
        Normal=0,
        ExecAsync=1,
        ExecCompleted=2,
    }
}
