/*
 * Bindable description of one web service: its key, display name, eWebserverType and the
 * ServiceInfoRpc object it stands for. Each setter raises OnPropertyChanged with the property's
 * name only when the value actually changes, so a bound view gets one notification per real
 * change.
 */
using System;
using JRpc.ServiceManager;

namespace PC.Common
{
    public class WebServiceVO : BaseVO
    {
        private string key;
        /// <summary>
        /// key
        /// </summary>
        public string Key
        {
            get { return key; }
            set
            {
                if (key != value)
                {
                    key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        private string name;
        /// <summary>
        /// 服务名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Enum values compare by value, so setting the same type again raises nothing.
        /// </summary>
        private eWebserverType type;
        /// <summary>
        /// 类应类型
        /// </summary>
        public eWebserverType Type
        {
            get { return type; }
            set
            {
                if (type != value)
                {
                    type = value;
                    OnPropertyChanged("Type");
                }
            }
        }



        /// <summary>
        /// Compared by reference, so a different instance raises a change even when it holds the
        /// same data.
        /// </summary>
        private ServiceInfoRpc webServiceRpc;
        /// <summary>
        /// 客户端提供的WebService
        /// </summary>
        public ServiceInfoRpc WebServiceRpc
        {
            get { return webServiceRpc; }
            set
            {
                if (webServiceRpc != value)
                {
                    webServiceRpc = value;
                    OnPropertyChanged("WebServiceRpc");
                }
            }
        }
    }
}
