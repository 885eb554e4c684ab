/*
 * Bindable description of one service. Each property keeps its value in a backing field and raises
 * OnPropertyChanged only when the new value differs, so bound views refresh on real changes and
 * not on repeated assignments. Strings compare by value, the uint fields by number, and rpc_vo by
 * the comparison its type provides.
 */
using JRpc.ServiceManager;

namespace PC.Common
{
    public class ServiceInfoVO : BaseVO
    {
        #region 属性

        private string _command;
        /// <summary>
        ///command
        /// </summary>
        public string command
        {
            get { return _command; }
            set
            {
                // Assigning the same text again leaves the field untouched and raises nothing.
                if (_command != value)
                {
                    _command = value;
                    // The notification names match the property names exactly, so renaming a
                    // property means renaming its string too, or bound listeners stop seeing
                    // changes.
                    OnPropertyChanged("command");
                }
            }
        }

        private string _desc;
        /// <summary>
        ///desc
        /// </summary>
        public string desc
        {
            get { return _desc; }
            set
            {
                if (_desc != value)
                {
                    _desc = value;
                    OnPropertyChanged("desc");
                }
            }
        }

        private string _name;
        /// <summary>
        ///name
        /// </summary>
        public string name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("name");
                }
            }
        }

        /// <summary>
        /// The uint fields start at 0, so setting 0 on a fresh object raises no notification.
        /// </summary>
        private uint _port;
        /// <summary>
        /// port
        /// </summary>
        public uint port
        {
            get { return _port; }
            set
            {
                if (_port != value)
                {
                    _port = value;
                    OnPropertyChanged("port");
                }
            }
        }

        private uint _protect_method;
        /// <summary>
        /// protect_method
        /// </summary>
        public uint protect_method
        {
            get { return _protect_method; }
            set
            {
                if (_protect_method != value)
                {
                    _protect_method = value;
                    OnPropertyChanged("protect_method");
                }
            }
        }

        private uint _protect_status;
        /// <summary>
        /// protect_status
        /// </summary>
        public uint protect_status
        {
            get { return _protect_status; }
            set
            {
                if (_protect_status != value)
                {
                    _protect_status = value;
                    OnPropertyChanged("protect_status");
                }
            }
        }

        private uint _service_type;
        /// <summary>
        /// service_type
        /// </summary>
        public uint service_type
        {
            get { return _service_type; }
            set
            {
                if (_service_type != value)
                {
                    _service_type = value;
                    OnPropertyChanged("service_type");
                }
            }
        }

        /// <summary>
        /// service_type_s is stored separately from service_type. Setting one neither updates the
        /// other nor raises the other's notification.
        /// </summary>
        private string _service_type_s;
        /// <summary>
        /// service_type_s
        /// </summary>
        public string service_type_s
        {
            get { return _service_type_s; }
            set
            {
                if (_service_type_s != value)
                {
                    _service_type_s = value;
                    OnPropertyChanged("service_type_s");
                }
            }
        }

        private string _version;
        /// <summary>
        /// version
        /// </summary>
        public string version
        {
            get { return _version; }
            set
            {
                if (_version != value)
                {
                    _version = value;
                    OnPropertyChanged("version");
                }
            }
        }

        /// <summary>
        /// Starts with a non-empty label, so a view bound to it shows text before anything is
        /// assigned.
        /// </summary>
        private string _restartServiceName = "重启服务";
        public string RestartServiceName
        {
            get { return _restartServiceName; }
            set
            {
                if (_restartServiceName != value)
                {
                    _restartServiceName = value;
                    OnPropertyChanged("RestartServiceName");
                }
            }
        }

        /// <summary>
        /// Holds a ServiceInfoRpc from JRpc.ServiceManager. A notification fires only when a
        /// different value is assigned under the type's != comparison, not when members of the
        /// current object change.
        /// </summary>
        private ServiceInfoRpc _rpc_vo;
        public ServiceInfoRpc rpc_vo
        {
            get
            {
                return _rpc_vo;
            }
            set
            {
                if (_rpc_vo != value)
                {
                    _rpc_vo = value;
                    OnPropertyChanged("rpc_vo");
                }
            }
        }
        #endregion
    }
}
