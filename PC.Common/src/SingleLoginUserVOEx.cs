/*
 * Extends the physical-server login record with an online status integer and a WarningWindowEx2
 * value for the offline reason, both notifying only on real changes. Being [Serializable], it
 * serializes these fields with the base ones, so _notify's type must be serializable too.
 */
using System;

namespace PC.Common
{
    /// <summary>
    /// 服务器登录信息
    /// </summary>
    [Serializable]
    public class SingleLoginUserVOEx : SingleLoginUserVO
    {
        #region 属性
        /// <summary>
        /// 服务器在线状态 0不在线，1在线
        /// </summary>
        private int _onlineStatus;
        /// <summary>
        /// 服务器在线状态 0不在线，1在线
        /// </summary>
        public int onlineStatus
        {
            get
            {
                return _onlineStatus;
            }
            set
            {
                // Only 0 and 1 are described; any other int is stored unchecked.
                if (_onlineStatus != value)
                {
                    _onlineStatus = value;
                    OnPropertyChanged("onlineStatus");
                }
            }
        }

        /// <summary>
        /// 不在线原因
        /// </summary>
        private WarningWindowEx2 _notify;
        /// <summary>
        /// 不在线原因
        /// </summary>
        public WarningWindowEx2 notify
        {
            get { return _notify; }
            set
            {

                // _notify compares by reference unless WarningWindowEx2 overloads !=.
                if (_notify != value)
                {
                    _notify = value;
                    OnPropertyChanged("notify");
                }
            }
        }
        #endregion

    }
}
