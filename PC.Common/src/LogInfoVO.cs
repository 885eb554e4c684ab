/*
 * Bindable log information entry: a keyword string plus flags saying whether it is an IP address
 * or a file, identified by a Key. Each setter stores the value and calls OnPropertyChanged only on
 * a real change.
 */
using System;

namespace PC.Common
{
    /// <summary>
    /// 日志信息
    /// </summary>
    public class LogInfoVO : BaseVO
    {
        #region 属性

        /// <summary>
        /// 键值
        /// </summary>
        private string key=Guid.NewGuid().ToString();
        /// <summary>
        /// 键值
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                // key starts as a fresh GUID string for each instance, so new entries get distinct
                // keys; assigning Key replaces it and no duplicate check is made here.
                if (key != value)
                {
                    key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        /// <summary>
        /// 内容
        /// </summary>
        private string keyWord;
        /// <summary>
        /// 内容
        /// </summary>
        public string KeyWord
        {
            get { return keyWord; }
            set
            {
                if (keyWord != value)
                {
                    keyWord = value;
                    OnPropertyChanged("KeyWord");
                }
            }
        }

        /// <summary>
        /// 是否IP地址
        /// </summary>
        private bool isIPAddress;
        /// <summary>
        /// 是否IP地址
        /// </summary>
        public bool IsIPAddress
        {
            get { return isIPAddress; }
            set
            {
                // IsIPAddress and IsFile are independent flags; nothing here stops both being true
                // at once.
                if (isIPAddress != value)
                {
                    isIPAddress = value;
                    OnPropertyChanged("IsIPAddress");
                }
            }
        }

        /// <summary>
        /// 是否文件
        /// </summary>
        private bool isFile;
        /// <summary>
        /// 是否文件
        /// </summary>
        public bool IsFile
        {
            get { return isFile; }
            set
            {
                if (isFile != value)
                {
                    isFile = value;
                    OnPropertyChanged("IsFile");
                }
            }
        }
        #endregion

    }
}
