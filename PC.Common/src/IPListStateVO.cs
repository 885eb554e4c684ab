/*
 * Holds flags for the remote-assistance firewall IP lists: whether the newer RPC service is used,
 * whether the black and white lists have been loaded, and whether an add, delete or import is
 * marked for each list. Every setter stores the value and calls OnPropertyChanged with the
 * property's own name only when the value actually changes. Assigning the same value twice
 * therefore raises a single notification.
 */
namespace PC.Common
{
    /// <summary>
    /// 远程协助配置防火墙状态
    /// </summary>
    public class IPListStateVO : BaseVO
    {
        /// <summary>
        /// 是否使用新的rpc服务
        /// </summary>
        public bool? isNewRpc
        {
            get
            {
                return _isNewRpc;
            }
            set
            {
                // Nullable comparison: moving between null, true and false each counts as a
                // change.
                if (_isNewRpc != value)
                {
                    _isNewRpc = value;
                    OnPropertyChanged("isNewRpc");
                }
            }
        }
        /// <summary>
        /// Null until assigned, giving a third state besides true and false.
        /// </summary>
        private bool? _isNewRpc = null;

        /// <summary>
        /// 黑名单是否已从服务器获取
        /// </summary>
        public bool is_Loaded_IpBlackList { get { return _is_Loaded_IpBlackList; } set { if (_is_Loaded_IpBlackList != value) { _is_Loaded_IpBlackList = value; OnPropertyChanged("is_Loaded_IpBlackList"); } } }
        /// <summary>
        /// Starts false; this class never sets it, so a list stays marked loaded until a caller
        /// assigns false.
        /// </summary>
        private bool _is_Loaded_IpBlackList = false;

        /// <summary>
        /// 白名单是否已从服务器获取
        /// </summary>
        public bool is_Loaded_IpWhiteList { get { return _is_Loaded_IpWhiteList; } set { if (_is_Loaded_IpWhiteList != value) { _is_Loaded_IpWhiteList = value; OnPropertyChanged("is_Loaded_IpWhiteList"); } } }
        private bool _is_Loaded_IpWhiteList = false;

        //往黑名单执行添加
        public bool is_exec_add_black_list { get { return _is_exec_add_black_list; } set { if (_is_exec_add_black_list != value) { _is_exec_add_black_list = value; OnPropertyChanged("is_exec_add_black_list"); } } }
        /// <summary>
        /// The six is_exec flags form add, delete and import groups for each list. The string
        /// passed to OnPropertyChanged must stay identical to the property name for bindings to
        /// update.
        /// </summary>
        private bool _is_exec_add_black_list = false;
        //黑名单执行删除
        public bool is_exec_delete_black_list { get { return _is_exec_delete_black_list; } set { if (_is_exec_delete_black_list != value) { _is_exec_delete_black_list = value; OnPropertyChanged("is_exec_delete_black_list"); } } }
        private bool _is_exec_delete_black_list = false;
        //黑名单执行导入
        public bool is_exec_import_black_list { get { return _is_exec_import_black_list; } set { if (_is_exec_import_black_list != value) { _is_exec_import_black_list = value; OnPropertyChanged("is_exec_import_black_list"); } } }
        private bool _is_exec_import_black_list = false;

        //白名单执行添加
        public bool is_exec_add_white_list { get { return _is_exec_add_white_list; } set { if (_is_exec_add_white_list != value) { _is_exec_add_white_list = value; OnPropertyChanged("is_exec_add_white_list"); } } }
        private bool _is_exec_add_white_list = false;
        //白名单执行删除
        public bool is_exec_delete_white_list { get { return _is_exec_delete_white_list; } set { if (_is_exec_delete_white_list != value) { _is_exec_delete_white_list = value; OnPropertyChanged("is_exec_delete_white_list"); } } }
        private bool _is_exec_delete_white_list = false;
        //白名单执行导入
        public bool is_exec_import_white_list { get { return _is_exec_import_white_list; } set { if (_is_exec_import_white_list != value) { _is_exec_import_white_list = value; OnPropertyChanged("is_exec_import_white_list"); } } }
        private bool _is_exec_import_white_list = false;
    }
}
