/*
 * Holds one machine's remark record as plain string properties, serialized to JSON when the remark
 * form saves and parsed back when it loads. Lv1 to Lv10 carry the user-entered fields in text-box
 * order, and the other properties describe the machine itself.
 */
using System;

namespace DormeDor
{
    public class RemarkInfoModel
    {
        /// <summary>
        /// Empty for Windows machines; otherwise the part of the OS enum name after its first
        /// underscore, as set by the save handler.
        /// </summary>
        public string OsType
        {
            get;
            set;
        }
        /// <summary>
        /// Copied from the machine info's softwareVersion on save and never read back into the
        /// form.
        /// </summary>
        public string Version
        {
            get;
            set;
        }
        /// <summary>
        /// Taken from the machine info's name on save; loading ignores it.
        /// </summary>
        public string HostName
        {
            get;
            set;
        }
        /// <summary>
        /// Taken from the machine info's ip on save; loading ignores it.
        /// </summary>
        public string IpAddr
        {
            get;
            set;
        }
        /// <summary>
        /// Set to a fixed literal on every save, so it is not user-editable.
        /// </summary>
        public string Company
        {
            get;
            set;
        }
        /// <summary>
        /// 所属单位
        /// </summary>
        public string Lv1
        {
            get;
            set;
        }
        /// <summary>
        /// 保护单位
        /// </summary>
        public string Lv2
        {
            get;
            set;
        }
        /// <summary>
        /// 物理位置
        /// </summary>
        public string Lv3
        {
            get;
            set;
        }
        /// <summary>
        /// 省
        /// </summary>
        public string Lv4
        {
            get;
            set;
        }
        /// <summary>
        /// 市
        /// </summary>
        public string Lv5
        {
            get;
            set;
        }
        /// <summary>
        /// 用途分组
        /// </summary>
        public string Lv6
        {
            get;
            set;
        }
        /// <summary>
        /// 安全域
        /// </summary>
        public string Lv7
        {
            get;
            set;
        }
        /// <summary>
        /// 服务器用途
        /// </summary>
        public string Lv8
        {
            get;
            set;
        }
        /// <summary>
        /// 备用字段1
        /// </summary>
        public string Lv9
        {
            get;
            set;
        }
        /// <summary>
        /// 备用字段2
        /// </summary>
        public string Lv10
        {
            get;
            set;
        }
    }
}
