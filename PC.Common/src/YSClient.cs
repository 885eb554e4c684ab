/*
 * Holds client-wide configuration in static properties and loads it from files under the client's
 * base folder. CheckConfig is the entry point: when config.xml exists it runs LoadConfig, which
 * fills ClientConfig, the OEM branding settings, the window preferences and the hidden-module
 * string in a fixed order. The parsed config.xml is kept in CONFIG_DOCUMENT and read by the get*
 * accessors, which return null before it is loaded. Other helpers read or rewrite other_config.xml
 * on every call, save encrypted preference and notify-mode files, and restart the client or run
 * the updater.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Diagnostics;
using System.IO;

namespace PC.Common
{
    public static class YSClient
    {
        private const string OEM_CONFIG_NAME = "OEM.config";
        /// <summary>
        /// 存储保护配置文件
        /// </summary>
        private const string DormeDorConfigName = "YSClient.Config";
        /// <summary>
        /// 存储保护通知模式的配置文件
        /// </summary>
        private const string FILENOTIFYNAME = "NOTIFYSETTING.INI";
        /// <summary>
        /// 配置文件
        /// </summary>
        private const string CONFIG_NAME = "config.xml";
        /// <summary>
        /// Not cached: the module, intranet and USB helpers below each reload this file from disk
        /// on every call.
        /// </summary>
        public const string OtherConfigName = "other_config.xml";
        /// <summary>
        /// 功能权限配置路径
        /// </summary>
        private const string ModuleConfigXpath = "/root/module_config";
        /// <summary>
        /// intranet内网配置配置路径
        /// </summary>
        private const string IntranetConfigXpath = "/root/intranet";
        /// <summary>
        /// usb配置路径
        /// </summary>
        private const string UsbConfigXpath = "/root/usb_control";
        /// <summary>
        /// 广告图片配置文件
        /// </summary>
        public const string ADVersion = "ad_version.ver";
        /// <summary>
        /// 广告图片路径
        /// </summary>
        public const string ADFolder = "ad_images";

        /// <summary>
        /// config.xml配置文档
        /// </summary>
        private static XmlDocument CONFIG_DOCUMENT = null;
        /// <summary>
        /// G01草稿函数第一次使用
        /// </summary>
        public static bool G01FirstOpen
        {
            get;
            set;
        }
        /// <summary>
        /// 发行方属性配置
        /// </summary>
        public static OEMConfigVO OEMConfig { get; private set; }

        /// <summary>
        /// 发行方属性配置
        /// </summary>
        private static void LoadOEMConfig()
        {
            // The encrypted OEM file is read only when present; a missing file or a null result
            // leaves a fresh default object, so every later step can assume OEMConfig is non-null.
            string path = Resource.GetFullPath(OEM_CONFIG_NAME);
            if (File.Exists(path))
            {
                OEMConfig = FileOperate.ReadDecryptFile<OEMConfigVO>(path);
            }

            if (OEMConfig == null)
            {
                OEMConfig = new OEMConfigVO();
            }

            // A stored title equal, ignoring case, to the G01 default literal discards the whole
            // loaded configuration, not just its title; the title and images are then re-derived
            // below.
            if (!string.IsNullOrEmpty(OEMConfig.Title) && OEMConfig.Title.ToLower() == "网防G01".ToLower())
            {
                OEMConfig = new OEMConfigVO();
            }
            // Non-empty text from oem.txt wins over every other title source, and it also turns a
            // non-G01 client into an OEM client.
            path = Resource.GetFullPath("oem.txt");
            string title = string.Empty;
            if (File.Exists(path))
            {
                title = FileOperate.Read(path);
            }

            // The G01 fallback title is set before the oem.txt check, so oem.txt text still
            // replaces it.
            if (ClientConfig.ClientType == eClientType.G01 && string.IsNullOrEmpty(OEMConfig.Title))
            {
                OEMConfig.Title = "网防G01";
            }
            if (!string.IsNullOrEmpty(title))
            {
                if (ClientConfig.ClientType != eClientType.G01)
                {
                    ClientConfig.ClientType = eClientType.OEM;
                }
                OEMConfig.Title = title;
            }

            // Last fallback when no file supplied a title; the choice depends on the login mode.
            if (string.IsNullOrEmpty(OEMConfig.Title))
            {
                OEMConfig.Title =(Resource.LoginMode==eLoginMode.Cloud) ? "云锁(天目)" : "云锁";
            }

            #region 加载首页logo图片
            // A path starting with the {0} placeholder is resolved against the current directory:
            // the three placeholder characters are cut off and forward slashes become backslashes,
            // so "{0}/img/a.png" becomes the current directory plus "\img\a.png". A missing file
            // clears the value so the defaults below apply.
            if (!string.IsNullOrEmpty(OEMConfig.LogoUrl) && OEMConfig.LogoUrl.IndexOf("{0}") == 0)
            {
                string imageUrl = Directory.GetCurrentDirectory() + OEMConfig.LogoUrl.Substring(3);
                imageUrl = imageUrl.Replace("/", "\\");
                if (File.Exists(imageUrl))
                {
                    OEMConfig.LogoUrl = imageUrl;
                }
                else
                {
                    OEMConfig.LogoUrl = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(OEMConfig.LogoUrl))
            {
                // Default order: logo.png in the current directory's Images folder, otherwise a
                // packaged resource from the g01 or default skin folder chosen by client type.
                string imageUrl = Path.Combine(Directory.GetCurrentDirectory(), "Images\\logo.png");
                if (File.Exists(imageUrl))
                {
                    OEMConfig.LogoUrl = imageUrl;
                }
                else
                {
                    OEMConfig.LogoUrl = string.Format(@"pack://application:,,,/Images/skin/{0}/logo.png", ClientConfig.ClientType == eClientType.G01 ? "g01" : "default");
                }
            }
            #endregion

            // A yunsuo.png file in the base folder overrides any title image from the OEM file,
            // and then goes through the same placeholder and default steps.
            path = Resource.GetFullPath("yunsuo.png");
            if (File.Exists(path))
            {
                OEMConfig.TitleImgUrl = path;
            }
            #region 加载titleimg图片
            // Same placeholder resolution and fallback order as the logo, with ico_title.png as
            // the default image.
            if (!string.IsNullOrEmpty(OEMConfig.TitleImgUrl) && OEMConfig.TitleImgUrl.IndexOf("{0}") == 0)
            {
                string imageUrl = Directory.GetCurrentDirectory() + OEMConfig.TitleImgUrl.Substring(3);
                imageUrl = imageUrl.Replace("/", "\\");
                if (File.Exists(imageUrl))
                {
                    OEMConfig.TitleImgUrl = imageUrl;
                }
                else
                {
                    OEMConfig.TitleImgUrl = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(OEMConfig.TitleImgUrl))
            {
                string imageUrl = Path.Combine(Directory.GetCurrentDirectory(), "Images\\ico_title.png");
                if (File.Exists(imageUrl))
                {
                    OEMConfig.TitleImgUrl = imageUrl;
                }
                else
                {
                    OEMConfig.TitleImgUrl = string.Format(@"pack://application:,,,/Images/skin/{0}/ico_title.png", ClientConfig.ClientType == eClientType.G01 ? "g01" : "default");
                }
            }
            #endregion

            #region 地球图片
            // Same placeholder resolution and fallback order again, for the login background
            // image.
            if (!string.IsNullOrEmpty(OEMConfig.LoginBgUrl) && OEMConfig.LoginBgUrl.IndexOf("{0}") == 0)
            {
                string imageUrl = Directory.GetCurrentDirectory() + OEMConfig.LoginBgUrl.Substring(3);
                imageUrl = imageUrl.Replace("/", "\\");
                if (File.Exists(imageUrl))
                {
                    OEMConfig.LoginBgUrl = imageUrl;
                }
                else
                {
                    OEMConfig.LoginBgUrl = string.Empty;
                }
            }
            if (string.IsNullOrEmpty(OEMConfig.LoginBgUrl))
            {
                string imageUrl = Path.Combine(Directory.GetCurrentDirectory(), "Images\\com_login_bg.png");
                if (File.Exists(imageUrl))
                {
                    OEMConfig.LoginBgUrl = imageUrl;
                }
                else
                {
                    OEMConfig.LoginBgUrl = string.Format(@"pack://application:,,,/Images/skin/{0}/com_login_bg.png", ClientConfig.ClientType == eClientType.G01 ? "g01" : "default");
                }
            }
            #endregion

            // G01 always forces its own style, overriding any StyleUrl from the OEM file; other
            // clients fall back to the common style only when none is set.
            if (ClientConfig.ClientType == eClientType.G01)
            {
                OEMConfig.StyleUrl = "Style_G01.xaml";
            }
            if (string.IsNullOrEmpty(OEMConfig.StyleUrl))
            {
                OEMConfig.StyleUrl = "Style_Common.xaml";
            }

            // Registration depends on cloud login being shown. The URL defaults below fill only
            // empty values, and only when the matching feature is enabled, except the
            // forget-password link, which is filled whenever it is empty.
            if (!OEMConfig.ShowCloudLogin)
            {
                OEMConfig.ShowLoginRegister = false;
            }
            if (OEMConfig.ShowLoginRegister && string.IsNullOrEmpty(OEMConfig.RegisterUrl))
            {
                OEMConfig.RegisterUrl = ClientConfig.ClientType == eClientType.G01 ? "http://www.govportal.example/gov/register/step1" : "http://v3.serverguard.example/register/step1";
            }
            if (string.IsNullOrEmpty(OEMConfig.ForgetPasswordUrl))
            {
                OEMConfig.ForgetPasswordUrl = ClientConfig.ClientType == eClientType.G01 ? "http://www.govportal.example/gov/forget_pwd/input_account" : "http://v3.serverguard.example/forget_pwd/input_account";
            }
            if (OEMConfig.ShowReback && string.IsNullOrEmpty(OEMConfig.RebackAPIUrl))
            {
                // Built from ClientConfig.CloudCenter, which getClientConfig reads from
                // config.xml, so this relies on LoadConfigXml having run first.
                OEMConfig.RebackAPIUrl = string.Format("https://{0}/client/leavemsg", ClientConfig.CloudCenter);
            }
            if (OEMConfig.ShowHelpCenter && string.IsNullOrEmpty(OEMConfig.HelpCenterUrl))
            {
                OEMConfig.HelpCenterUrl = ClientConfig.ClientType == eClientType.G01 ? "http://www.govportal.example/gov/help/center#/qs/qs-03" : "http://help.serverguard.example";
            }
        }

        /// <summary>
        /// 保护配置
        /// </summary>
        public static ClockLockConfigVO ClockLockConfig { get; private set; }

        /// <summary>
        /// Loads window and login preferences. A copy stored directly under the base path is copied
        /// once into the SYVIZA-DORMEDOR-2015 folder, and only when the folder copy is missing,
        /// so an existing folder copy is never overwritten.
        /// </summary>
        private static void LoadClientConfig()
        {
            string path = Resource.GetFullPath(null, DormeDorConfigName);
            string ysclient_path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", DormeDorConfigName);
            if (File.Exists(path) && !File.Exists(ysclient_path))
            {
                File.Copy(path, ysclient_path);
            }
            // Only the folder copy is read, after the one-time copy above.
            ClockLockConfig = FileOperate.ReadDecryptFile<ClockLockConfigVO>(ysclient_path);

            // A null result is replaced by the same default preferences that SaveClockLockConfig
            // uses.
            if (ClockLockConfig == null)
            {
                ClockLockConfig = new ClockLockConfigVO()
                {
                    LoginMode = "1",
                    CloseMode = "3",
                    WindowState = WindowStateEx.Normal,
                    SkinCode = "0"
                };
            }
            // A file that was read but has no window size still receives the default size from
            // Resource.
            if (ClockLockConfig.WindowSize == null)
            {
                ClockLockConfig.WindowSize = new SizeEx()
                {
                    Height = Resource.DefaultWindowSize.Height,
                    Width = Resource.DefaultWindowSize.Width,
                };
            }
        }

        /// <summary>
        /// Writes the preferences to the SYVIZA-DORMEDOR-2015 folder only. Null config and null
        /// size are first replaced with the same defaults LoadClientConfig uses, so a save before
        /// any load still writes a complete file.
        /// </summary>
        public static void SaveClockLockConfig()
        {
            if (ClockLockConfig == null)
            {
                ClockLockConfig = new ClockLockConfigVO()
                {
                    LoginMode = "1",
                    CloseMode = "3",
                    WindowState = WindowStateEx.Normal,
                    SkinCode = "0"
                };
            }
            if (ClockLockConfig.WindowSize == null)
            {
                ClockLockConfig.WindowSize = new SizeEx()
                {
                    Height = Resource.DefaultWindowSize.Height,
                    Width = Resource.DefaultWindowSize.Width,
                };
            }
            {
                string path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", DormeDorConfigName);
                FileOperate.SaveEncryptFile(ClockLockConfig, path);
            }
        }

        /// <summary>
        /// 告警通知模式
        /// </summary>
        public static eRecNotifyMode NotifyMode { get; private set; }

        /// <summary>
        /// 获取告警通知模式
        /// </summary>
        public static void getNotifyMode()
        {
            // Single mode uses the shared folder and cloud mode a folder named after the cloud
            // user; any other mode leaves the path empty, File.Exists then returns false and the
            // default RecNotify is used.
            string path = string.Empty;
            if (Resource.LoginMode == eLoginMode.Single)
            {
                path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", FILENOTIFYNAME);
            }
            else if (Resource.LoginMode == eLoginMode.Cloud)
            {
                path = Resource.GetFullPath(Resource.LoginCloudUser.userName, FILENOTIFYNAME);
            }
            if (!File.Exists(path))
            {
                NotifyMode = eRecNotifyMode.RecNotify;
                return;
            }
            // Decryption or parse failures also fall back to RecNotify, so NotifyMode always holds
            // a value after this call.
            try
            {
                NotifyMode = FileOperate.ReadDecryptFile<eRecNotifyMode>(path);
            }
            catch (Exception)
            {
                NotifyMode = eRecNotifyMode.RecNotify;
            }
        }
        /// <summary>
        /// 保存告警通知模式
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static bool SaveNotifyMode(eRecNotifyMode param)
        {
            string path = string.Empty;
            if (Resource.LoginMode == eLoginMode.Single)
            {
                path = Resource.GetFullPath("SYVIZA-DORMEDOR-2015", FILENOTIFYNAME);
            }
            else if (Resource.LoginMode == eLoginMode.Cloud)
            {
                path = Resource.GetFullPath(Resource.LoginCloudUser.userName, FILENOTIFYNAME);
            }
            // NotifyMode changes only after a successful write, so on failure the in-memory mode
            // keeps the previous value.
            bool result = FileOperate.SaveEncryptFile(param, path);
            if (result)
            {
                NotifyMode = param;
            }
            return result;
        }

        /// <summary>
        /// 隐藏的模块
        /// </summary>
        public static string HiddenModule { get; set; }

        /// <summary>
        /// 客户端配置
        /// </summary>
        public static ClientConfigVO ClientConfig { get; private set; }

        /// <summary>
        /// 检查配置文件是否存在
        /// </summary>
        /// <returns></returns>
        public static bool CheckConfig()
        {
            // The path is built by plain concatenation, which relies on the directory string
            // ending with a separator; when the file is missing nothing is loaded and false is
            // returned.
            string path = Resource.GetCurrentDirectory() + CONFIG_NAME;
            if (!File.Exists(path))
            {
                return false;
            }
            LoadConfig();
            return true;
        }

        /// <summary>
        /// 载入客户端配置
        /// </summary>
        private static void LoadConfig()
        {
            // Order matters: LoadConfigXml creates ClientConfig and sets ClientType, which
            // LoadOEMConfig reads and may change to OEM before the preferences and hidden modules
            // are loaded.
            LoadConfigXml();
            LoadOEMConfig();
            LoadClientConfig();
            LoadHiddenModuleConfig();
        }

        /// <summary>
        /// 载入config.xml文件
        /// </summary>
        private static void LoadConfigXml()
        {
            // Once a document is held, this returns at once, so a second LoadConfig does not
            // re-read config.xml or recompute client type, mode or background; a null read result
            // is not kept, so the read is tried again next time.
            if (CONFIG_DOCUMENT != null)
            {
                return;
            }
            string path = Resource.GetCurrentDirectory();
            path += CONFIG_NAME;
            CONFIG_DOCUMENT = XmlOperate.ReadXmlDocument(path);
            // On an empty document ClientConfig keeps its defaults plus the detected client type
            // and mode, so LoadOEMConfig can still read ClientConfig.ClientType.
            if (ClientConfig == null)
            {
                ClientConfig = new ClientConfigVO();
            }
            // An empty or unreadable document skips getClientConfig, leaving DNS, update host,
            // cloud center and internal IP unset, and skips the G01 background.
            if (CONFIG_DOCUMENT == null || string.IsNullOrEmpty(CONFIG_DOCUMENT.InnerXml))
            {
                getClientType();
                getClientMode();
                return;
            }

            // The type and mode come from marker files in the base folder, not from the XML, so
            // they are set in both branches.
            getClientConfig();
            getClientType();
            getClientMode();

            if (ClientConfig.ClientType == eClientType.G01)
            {
                // G01 uses a background.jpg from the current directory's Images folder when
                // present, otherwise the packaged g01 image.
                string path2 = System.IO.Path.Combine(Resource.GetCurrentDirectory(), "Images\\background.jpg");
                if (File.Exists(path2))
                {
                    ClientConfig.G01BackgroundPicPath = path2;
                }
                else
                {
                    ClientConfig.G01BackgroundPicPath = "pack://application:,,,/Images/skin/g01/background.jpg";
                }
            }
        }

        private static void LoadHiddenModuleConfig()
        {
            try
            {
                // The module_config value is stored encrypted and is decrypted through JsonHelper;
                // a blank value means nothing is hidden.
                var xmlPath = Resource.GetFullPath(OtherConfigName);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.PreserveWhitespace = true;
                xmldoc.Load(xmlPath);
                var hiddenStr = XmlDocumentHelper.getAttributeValue(xmldoc, ModuleConfigXpath, "value");
                if (string.IsNullOrWhiteSpace(hiddenStr))
                {
                    HiddenModule = string.Empty;
                }
                else
                {
                    //敏感数据加密取值
                    HiddenModule = JsonHelper.Decrypt<string>(hiddenStr);
                }
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                HiddenModule = string.Empty;
            }
        }

        /// <summary>
        /// 判断是否有ntranet内网配置
        /// </summary>
        /// <returns></returns>
        public static bool JudgeIsIntranet()
        {
            try
            {
                var xmlPath = Resource.GetFullPath(OtherConfigName);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.PreserveWhitespace = true;
                xmldoc.Load(xmlPath);
                // True only when the value attribute is exactly "1"; a missing file, element or
                // attribute, or any other value, gives false.
                var judge = XmlDocumentHelper.getAttributeValue(xmldoc, IntranetConfigXpath, "value");
                if (string.IsNullOrWhiteSpace(judge))
                {
                    return false;
                }
                else
                {
                    if (judge.ToString() == "1")
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 判断是否有ntranet内网配置
        /// </summary>
        /// <returns></returns>
        public static bool JudgeIsIntranetEx()
        {
            try
            {
                var xmlPath = Resource.GetFullPath(OtherConfigName);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.PreserveWhitespace = true;
                xmldoc.Load(xmlPath);
                // Same test as JudgeIsIntranet, but on the ex_value attribute of the same element.
                var judge = XmlDocumentHelper.getAttributeValue(xmldoc, IntranetConfigXpath, "ex_value");
                if (string.IsNullOrWhiteSpace(judge))
                {
                    return false;
                }
                else
                {
                    if (judge.ToString() == "1")
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                return false;
            }
        }
        /// <summary>
        /// 判断是否有ntranet内网配置
        /// </summary>
        /// <returns></returns>
        public static bool JudgeIsIntranetEx03()
        {
            try
            {
                var xmlPath = Resource.GetFullPath(OtherConfigName);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.PreserveWhitespace = true;
                xmldoc.Load(xmlPath);
                // Only the presence of the intranet element counts here; its attribute values are
                // not read.
                var judge = xmldoc.SelectSingleNode(IntranetConfigXpath);
                if (judge == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 判断是否显示USB管控
        /// </summary>
        /// <returns></returns>
        public static bool JudgeIsShowUsb()
        {
            try
            {
                var xmlPath = Resource.GetFullPath(OtherConfigName);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.PreserveWhitespace = true;
                xmldoc.Load(xmlPath);
                // True only when the usb_control value is exactly "1"; any read failure is logged
                // and gives false.
                var judge = XmlDocumentHelper.getAttributeValue(xmldoc, UsbConfigXpath, "value");
                if (string.IsNullOrWhiteSpace(judge))
                {
                    return false;
                }
                if (judge.ToString() == "1")
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
                return false;
            }
        }

        /// <summary>
        /// 重置内网地址标识
        /// </summary>
        /// <returns></returns>
        public static void SetIntranet()
        {
            try
            {
                // Setting value to "0" makes JudgeIsIntranet return false afterwards, while
                // JudgeIsIntranetEx03 still finds the element. The file is saved back even when
                // the element is missing.
                var xmlPath = Resource.GetFullPath(OtherConfigName);
                XmlDocument xmldoc = new XmlDocument();
                // PreserveWhitespace keeps the file's original layout when it is saved back.
                xmldoc.PreserveWhitespace = true;
                xmldoc.Load(xmlPath);
                XmlNode judge = xmldoc.SelectSingleNode(IntranetConfigXpath);
                if (judge != null)
                {
                    (judge as System.Xml.XmlElement).SetAttribute("value", "0");
                }
                xmldoc.Save(xmlPath);
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
            }
        }

        public static void SetCloudCenterAddress(string address)
        {
            try
            {
                // Edits config.xml on disk only, not CONFIG_DOCUMENT, so getCloudCenter and
                // ClientConfig keep the previously loaded address.
                string path = Resource.GetCurrentDirectory();
                path += CONFIG_NAME;
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.PreserveWhitespace = true;
                xmldoc.Load(path);
                XmlNode judge = xmldoc.SelectSingleNode("/yunsuo/Process/Data/var[@name='cloud_center']");
                if (judge == null || judge.Attributes.Count == 0)
                {
                    // If the cloud_center element is missing the method returns before saving, so
                    // nothing is written.
                    return;
                }
                (judge as System.Xml.XmlElement).SetAttribute("value", address);
                judge = xmldoc.SelectSingleNode("/yunsuo/Process/Data/var[@name='port']");
                if (judge == null || judge.Attributes.Count == 0)
                {
                    // Likewise a missing port element aborts before Save, discarding the address
                    // change made above.
                    return;
                }
                (judge as System.Xml.XmlElement).SetAttribute("value", "555");
                xmldoc.Save(path);
            }
            catch (Exception ex)
            {
                ClientLog.ConsoleLog(ex);
            }
        }

        /// <summary>
        /// 获取客户端相关参数值
        /// </summary>
        private static void getClientConfig()
        {
            // Does nothing before config.xml is parsed; each field is set to null when its var
            // element is missing or empty.
            if (CONFIG_DOCUMENT == null)
            {
                return;
            }
            ClientConfig.DNS = getDNS();
            ClientConfig.UpdateHost = getCheckUpdate();
            ClientConfig.CloudCenter = getCloudCenter();
            ClientConfig.internal_ip = getInternal_ip();
        }

        /// <summary>
        /// 检查更新的默认地址
        /// </summary>
        /// <returns></returns>
        public static string getCheckUpdate()
        {
            if (CONFIG_DOCUMENT == null)
            {
                return null;
            }
            // Each get* accessor looks up a var element by its name attribute and returns its
            // value attribute, or null when the element has no attributes or the value is empty.
            XmlNode node = CONFIG_DOCUMENT.SelectSingleNode("/yunsuo/Process/Data/var[@name='update_host']");
            if (node == null || node.Attributes.Count == 0)
            {
                return null;
            }
            string _CheckUpdate = node.Attributes["value"].Value;
            if (string.IsNullOrEmpty(_CheckUpdate))
            {
                return null;
            }
            if (_CheckUpdate.ToLower().IndexOf("http://") == -1 && _CheckUpdate.ToLower().IndexOf("https://") == -1)
            {
                _CheckUpdate = "http://" + _CheckUpdate;
            }
            return _CheckUpdate;
        }

        /// <summary>
        /// 获取配置文件当前的客户端版本
        /// </summary>
        /// <returns></returns>
        public static string getClientVer()
        {
            if (CONFIG_DOCUMENT == null)
            {
                return null;
            }
            XmlNode node = CONFIG_DOCUMENT.SelectSingleNode("/yunsuo/Process/Data/var[@name='version']");
            if (node == null || node.Attributes.Count == 0)
            {
                return null;
            }
            string _CheckUpdate = node.Attributes["value"].Value;
            if (string.IsNullOrEmpty(_CheckUpdate))
            {
                return null;
            }
            return _CheckUpdate;
        }

        /// <summary>
        /// 获取配置文件当前的内网IP
        /// </summary>
        /// <returns></returns>
        public static string getInternal_ip()
        {
            if (CONFIG_DOCUMENT == null)
            {
                return null;
            }
            XmlNode node = CONFIG_DOCUMENT.SelectSingleNode("/yunsuo/Process/Data/var[@name='internal_ip']");
            if (node == null || node.Attributes.Count == 0)
            {
                return null;
            }
            string _CheckUpdate = node.Attributes["value"].Value;
            if (string.IsNullOrEmpty(_CheckUpdate))
            {
                return null;
            }
            return _CheckUpdate;
        }

        /// <summary>
        /// 获取命名参数对应的值
        /// </summary>
        /// <returns></returns>
        public static string GetParaValue(string paraName)
        {
            if (CONFIG_DOCUMENT == null)
            {
                return null;
            }
            // General form of the accessors: paraName is placed into the name filter, so
            // GetParaValue("dns") returns the same as getDNS.
            XmlNode node = CONFIG_DOCUMENT.SelectSingleNode(string.Format("/yunsuo/Process/Data/var[@name='{0}']", paraName));
            if (node == null || node.Attributes.Count == 0)
            {
                return null;
            }
            string _CheckUpdate = node.Attributes["value"].Value;
            if (string.IsNullOrEmpty(_CheckUpdate))
            {
                return null;
            }
            return _CheckUpdate;
        }

        /// <summary>
        /// 获取配置文件当前的公有云中心
        /// </summary>
        /// <returns></returns>
        public static string getCloudCenter()
        {
            if (CONFIG_DOCUMENT == null)
            {
                return null;
            }
            XmlNode node = CONFIG_DOCUMENT.SelectSingleNode("/yunsuo/Process/Data/var[@name='cloud_center']");
            if (node == null || node.Attributes.Count == 0)
            {
                return null;
            }
            string _CheckUpdate = node.Attributes["value"].Value;
            if (string.IsNullOrEmpty(_CheckUpdate))
            {
                return null;
            }
            return _CheckUpdate;
        }

        /// <summary>
        /// 获取配置文件当前的DNS服务器
        /// </summary>
        /// <returns></returns>
        public static string getDNS()
        {
            if (CONFIG_DOCUMENT == null)
            {
                return null;
            }
            XmlNode node = CONFIG_DOCUMENT.SelectSingleNode("/yunsuo/Process/Data/var[@name='dns']");
            if (node == null || node.Attributes.Count == 0)
            {
                return null;
            }
            string _CheckUpdate = node.Attributes["value"].Value;
            if (string.IsNullOrEmpty(_CheckUpdate))
            {
                return null;
            }
            return _CheckUpdate;
        }

        /// <summary>
        /// 校验客户端更新程序是否运行
        /// </summary>
        /// <returns></returns>
        public static bool IsRunClientUpdt()
        {
            // Matched by process name without the .exe extension; any running instance returns
            // true.
            Process[] proce = Process.GetProcessesByName("YSUpdate");
            if (proce == null || proce.Length == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取客户端类型 
        /// 通用客户端：通过输入的参数区分
        /// OEM客户端：标识文件－OEM.config
        /// G01客户端：标识文件－pid.xml
        /// </summary>
        private static void getClientType()
        {
            // The base folder path is concatenated with file names, so it is expected to end with
            // a separator; a missing folder means Common.
            string folder = Resource.GetFullPath();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                ClientConfig.ClientType = eClientType.Common;
                return;
            }
            string file = folder + "pid.xml";
            // pid.xml is checked before OEM.config, so a folder holding both files is treated as
            // G01.
            if (File.Exists(file))
            {
                ClientConfig.ClientType = eClientType.G01;
                return;
            }
            file = folder + OEM_CONFIG_NAME;
            if (File.Exists(file))
            {
                ClientConfig.ClientType = eClientType.OEM;
                return;
            }
            ClientConfig.ClientType = eClientType.Common;
        }

        /// <summary>
        /// 获取客户端模式 调式模式／发布模式
        /// </summary>
        private static void getClientMode()
        {
            string folder = Resource.GetFullPath();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                ClientConfig.IsDebugMode = false;
                return;
            }
            // Debug mode is on only when a file named test exists in the base folder.
            folder += "test";
            if (!File.Exists(folder))
            {
                ClientConfig.IsDebugMode = false;
                return;
            }
            ClientConfig.IsDebugMode = true;
        }

        /// <summary>
        /// 重启云锁客户端
        /// </summary>
        /// <param name="msg">重启前提示的消息</param>
        public static void RunClient(string msg = "")
        {
            // The optional message is shown modally, so the restart waits until it is dismissed.
            if (!string.IsNullOrEmpty(msg))
            {
                MessageBox.Show(Application.Current.MainWindow, msg);
            }

            //启动
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + Process.GetCurrentProcess().ProcessName + ".exe");
            // A BaseMainWindow is closed through BaseClose; any other main window through Close,
            // and nothing is closed when there is no main window.
            if (Application.Current.MainWindow is BaseMainWindow)
            {
                (Application.Current.MainWindow as BaseMainWindow).BaseClose();
            }
            else
            {
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Close();
                }
            }
        }

        /// <summary>
        /// 运行升级程序
        /// </summary>
        /// <returns></returns>
        public static bool run_update_proc_and_wait_exit()
        {
            string proc_name = "YSUpdate.exe";
            string cur_dir = Resource.GetCurrentDirectory();
            try
            {
                // UseShellExecute is false and the working directory is set to the client
                // directory for the started updater.
                ProcessStartInfo info = new ProcessStartInfo(proc_name);
                info.RedirectStandardOutput = false;
                info.WindowStyle = ProcessWindowStyle.Normal;
                info.UseShellExecute = false;
                info.WorkingDirectory = cur_dir;
                Process proc = Process.Start(info);
                // After the started process exits, the loop polls once a second until no process
                // with the updater's name remains, so true means none is left running.
                proc.WaitForExit();
                proc.Close();
                Process[] ps;
                do
                {
                    System.Threading.Thread.Sleep(1000);
                    ps = Process.GetProcessesByName(proc_name.ToLower().Replace(".exe", ""));
                } while (ps != null && ps.Length > 0);

                return true;
            }
            catch
            {
                return false;
            }

        }
    }
}
