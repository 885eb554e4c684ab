/*
 * Holds the user name, password, remember-password flag and creation time entered for a cloud
 * login, plus a CPU count string, as a serializable value object derived from BaseVO. Each of the
 * four backed properties compares the incoming value with its field and, only when they differ,
 * stores it and calls OnPropertyChanged with the property's own name, so bound views hear of each
 * real change once. Cpu_Num is an auto-property and raises no notification.
 */
using System;


namespace PC.Common
{
    /// <summary>
    /// 云端登录信息
    /// </summary>
    [Serializable]
    public class CloudLoginUserVO : BaseVO
    {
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
                // String != compares contents, so assigning an equal string again, or null over
                // null, leaves the field alone and raises nothing.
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
                // Only a true/false flip reaches OnPropertyChanged.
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
                // DateTime inequality compares ticks only, so a value differing just in its Kind
                // counts as unchanged and is not stored.
                if (createTime != value)
                {
                    createTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }

        /// <summary>
        /// 物理机cpu数量
        /// </summary>
        public string Cpu_Num { get; set; }
    }
}
