/*
 * Bindable record for one IP range entry: begin and end addresses held as uint, a selection flag,
 * a timeout in minutes, an address string and a description. Each setter returns early on an equal
 * value, so PropertyChanged is raised only on real changes.
 */
namespace PC.Common
{
    public class IpScopeEx : BaseVO
    {
        /// <summary>
        /// 起始IP
        /// </summary>
        public uint AddrBegin { get { return addrBegin; } set { if (addrBegin == value) return; addrBegin = value; OnPropertyChanged("AddrBegin"); } }
        /// <summary>
        /// Both range ends and TimeOut default to 0.
        /// </summary>
        private uint addrBegin = 0;
        /// <summary>
        /// 结束IP
        /// </summary>
        public uint AddrEnd { get { return addrEnd; } set { if (addrEnd == value) return; addrEnd = value; OnPropertyChanged("AddrEnd"); } }
        private uint addrEnd = 0;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return isChecked; } set { if (isChecked == value) return; isChecked = value; OnPropertyChanged("IsChecked"); } }
        private bool isChecked = false;
        /// <summary>
        /// 超时时间分钟
        /// </summary>
        public uint TimeOut { get { return timeOut; } set { if (timeOut == value) return; timeOut = value; OnPropertyChanged("TimeOut"); } }
        private uint timeOut = 0;
        /// <summary>
        /// IP地址
        /// </summary>
        public string IPAddress { get { return ipAddress; } set { if (ipAddress == value) return; ipAddress = value; OnPropertyChanged("IPAddress"); } }
        /// <summary>
        /// String == compares by value, so setting an equal string raises no event; both strings
        /// start null.
        /// </summary>
        private string ipAddress = null;
        /// <summary>
        /// 描述
        /// </summary>
        public string Desc { get { return desc; } set { if (desc == value) return; desc = value; OnPropertyChanged("Desc"); } }
        private string desc = null;

    }
}
