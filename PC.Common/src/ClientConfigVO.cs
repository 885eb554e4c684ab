/*
 * Holds a client's settings: the client type, a debug switch, the update and cloud-center host
 * strings, a preferred DNS string, the internal IP and a background image path. Every member is a
 * plain get/set with no validation and no change notification, so any value, including null, is
 * stored exactly as given.
 */
using System.Net.Sockets;

namespace PC.Common
{
    public class ClientConfigVO
    {
        private eClientType clientType;

        public eClientType ClientType
        {
            get { return clientType; }
            set { clientType = value; }
        }

        /// <summary>
        /// 是否调试模式
        /// </summary>
        public bool IsDebugMode
        {
            get;
            set;
        }

        /// <summary>
        /// 升级服务器主机地址
        /// </summary>
        public string UpdateHost
        {
            get;
            set;
        }

        /// <summary>
        /// 云中心服务器主机地址
        /// </summary>
        public string CloudCenter
        {
            get;
            set;
        }

        /// <summary>
        /// 优选DNS地址
        /// </summary>
        public string DNS
        {
            get;
            set;
        }

        /// <summary>
        /// 客户端 内网IP
        /// </summary>
        public string internal_ip
        {
            get;
            set;
        }

        /// <summary>
        /// G01 背景图片路径
        /// </summary>
        public string G01BackgroundPicPath
        {
            get; set;
        }
    }
}
