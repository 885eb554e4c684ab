/*
 * Window base that exposes a machine identifier and the hardware data looked up from it, and
 * forces a garbage collection through GC2 when the window closes.
 */
using System;
using System.Windows;
using PC.Common;

namespace PC.Common
{
    public class BaseWindow : Window, IDisposable
    {
        /// <summary>
        /// 释放
        /// </summary>
        protected bool isDispose = false;

        #region 业务属性

        /// <summary>
        /// 机器标识
        /// </summary>
        public string machineId
        {
            get;
            set;
        }

        /// <summary>
        /// 硬件信息
        /// </summary>
        public string[] hids
        {
            get
            {
                // Evaluated on every read, so it always follows the current machineId; nothing is
                // cached.
                return Resource.getHids(machineId);
            }
        }

        #endregion 业务属性

        #region 基础方法

        /// <summary>
        /// Closing runs Dispose, including any subclass override, before the base raises Closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            //释放
            this.Dispose();
            base.OnClosed(e);
        }

        #endregion 基础方法

        #region 释放资源方法

        public virtual void Dispose()
        {
            //强制回收
            GC2.Collect();
        }

        #endregion 释放资源方法
    }
}
