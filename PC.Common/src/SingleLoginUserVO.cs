/*
 * Serializable, bindable login record for one physical server: display name, machine ID, IP with
 * and without port, port, user name, password and its repeat, remember flag and creation time,
 * plus runtime state for authorisation, server OS and CPU count. Each backed property stores a new
 * value and calls OnPropertyChanged with its own name only when it differs from the stored one.
 * With [Serializable], every field, the password fields included, is written out when the object
 * is serialized.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using JRpc;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;

namespace PC.Common
{
    /// <summary>
    /// 物理机登录信息
    /// </summary>
    [Serializable]
    public class SingleLoginUserVO : BaseVO
    {
        #region 属性
        /// <summary>
        /// 键值---由UserName和Ip组成。
        /// </summary>
        private string _key;
        /// <summary>
        /// 键值---由UserName和Ip组成。
        /// </summary>
        public string key
        {
            get
            {
                return _key;
            }
            set
            {
                // key is not recomputed when UserName or ip change; whoever sets those must update
                // key too.
                if (_key != value)
                {
                    _key = value;
                    OnPropertyChanged("key");
                }
            }
        }

        /// <summary>
        /// 服务器名称
        /// </summary>
        private string displayName;

        /// <summary>
        /// 服务器名称
        /// </summary>
        public string DisplayName
        {
            get
            {
                return displayName;
            }
            set
            {
                if (displayName != value)
                {
                    displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// 服务器Key
        /// </summary>
        private string _machineId;

        /// <summary>
        /// 服务器Key
        /// </summary>
        public string machineId
        {
            get
            {
                return _machineId;
            }
            set
            {
                if (_machineId != value)
                {
                    _machineId = value;
                    OnPropertyChanged("machineId");
                }
            }
        }

        /// <summary>
        /// IP及端口
        /// </summary>
        private string _full_ip;

        /// <summary>
        /// IP及端口
        /// </summary>
        public string full_ip
        {
            get
            {
                return _full_ip;
            }
            set
            {
                // full_ip is kept apart from ip and Port: setting either of those does not rewrite
                // it.
                if (_full_ip != value)
                {
                    _full_ip = value;
                    OnPropertyChanged("full_ip");
                }
            }
        }

        /// <summary>
        /// 机器IP
        /// </summary>
        private string _ip;

        /// <summary>
        /// 机器IP
        /// </summary>
        public string ip
        {
            get
            {
                return _ip;
            }
            set
            {
                if (_ip != value)
                {
                    _ip = value;
                    OnPropertyChanged("ip");
                }
            }
        }

        /// <summary>
        /// 端口
        /// </summary>
        private int port = 5555;

        /// <summary>
        /// 端口
        /// </summary>
        public int Port
        {
            get { return port; }
            set
            {
                // A record created without a port reports 5555, and assigning 5555 again raises
                // nothing.
                if (port != value)
                {
                    port = value;
                    OnPropertyChanged("Port");
                }
            }
        }

        /// <summary>
        /// 用户名(注册时是第一个管理员用户名)
        /// </summary>
        private string _userName;
        /// <summary>
        /// 用户名(注册时是第一个管理员用户名)
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        private string _passWord;
        /// <summary>
        /// 密码
        /// </summary>
        public string PassWord
        {
            get
            {
                return _passWord;
            }
            set
            {
                if (_passWord != value)
                {
                    _passWord = value;
                    OnPropertyChanged("PassWord");
                }
            }
        }

        /// <summary>
        /// 重复密码
        /// </summary>
        private string _passwordAgain = string.Empty;

        /// <summary>
        /// 重复密码
        /// </summary>
        public string PasswordAgain
        {
            get
            {
                return _passwordAgain;
            }
            set
            {
                // _passwordAgain starts as an empty string, not null, so string calls on it do not
                // throw before first assignment; nothing here compares it with PassWord.
                if (_passwordAgain != value)
                {
                    _passwordAgain = value;
                    OnPropertyChanged("PasswordAgain");
                }
            }
        }

        /// <summary>
        /// 是否记住密码
        /// </summary>
        private bool isRember;
        /// <summary>
        /// 是否记住密码
        /// </summary>
        public bool IsRember
        {
            get
            {
                return isRember;
            }
            set
            {
                // Only a true/false flip notifies.
                if (isRember != value)
                {
                    isRember = value;
                    OnPropertyChanged("IsRember");
                }
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        private DateTime createTime;
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get
            {
                return createTime;
            }
            set
            {
                // DateTime inequality compares ticks only, ignoring Kind.
                if (createTime != value)
                {
                    createTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }

        #region 动态属性
        //-----------------------------------------------动态属性------------------------
        
        /// <summary>
        /// 授权状态。
        /// </summary>
        private bool allowDrives = true;
        /// <summary>
        /// 授权状态。
        /// </summary>
        public bool AllowDrives
        {
            get { return allowDrives; }
            set
            {

                // allowDrives starts true, so a record counts as authorised until something sets
                // it false.
                if (allowDrives != value)
                {
                    allowDrives = value;
                    OnPropertyChanged("AllowDrives");
                }
            }
        }

        /// <summary>
        /// 服务器操作系统
        /// </summary>
        private OSType serverOS = OSType.None;
        /// <summary>
        /// 服务器操作系统
        /// </summary>
        public OSType ServerOS
        {
            get { return serverOS; }
            set
            {

                // serverOS stays OSType.None until assigned.
                if (serverOS != value)
                {
                    serverOS = value;
                    OnPropertyChanged("ServerOS");
                }
            }
        }

        /// <summary>
        /// Plain auto-property: changing it notifies no binding.
        /// </summary>
        public string Cpu_Num { get; set; }
        
        #endregion

        #endregion
    }
}
