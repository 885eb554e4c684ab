/*
 * Bindable server-group records: BaseServerGroup carries an id, name and sub count, and
 * ServerGroup adds an open count and a collection of MachineInfo for new servers. Each setter
 * stores the value and raises OnPropertyChanged only when it differs from the stored one.
 */
using System.Collections.ObjectModel;

namespace PC.Common
{
    /// <summary>
    /// 服务器分组信息
    /// </summary>
    public class BaseServerGroup : BaseVO
    {
        #region 属性：
        private string _id;
        public string id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("id");
                }
            }
        }

        private string _name;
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

        private int _subCount;
        public int subCount
        {
            get { return _subCount; }
            set
            {
                // Counts compare by value, so setting the same count again triggers no refresh.
                if(_subCount != value)
                {
                    _subCount = value;
                    OnPropertyChanged("subCount");
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 服务器分组信息
    /// </summary>
    public class ServerGroup : BaseServerGroup
    {
        #region 属性：
        private int _openCount;
        public int openCount
        {
            get { return _openCount; }
            set
            {
                // openCount is stored apart from subCount; nothing here keeps it within the sub
                // count.
                if (_openCount != value)
                {
                    _openCount = value;
                    OnPropertyChanged("openCount");
                }
            }
        }

        /// <summary>
        /// 新服务器列表
        /// </summary>
        private ObservableCollection<MachineInfo> _promotionMachineList;
        public ObservableCollection<MachineInfo> promotionMachineList
        {
            get
            {
                return _promotionMachineList;
            }
            set
            {
                // Only replacing the whole collection notifies through this property; adding or
                // removing items is reported by ObservableCollection's own CollectionChanged event
                // instead.
                if (_promotionMachineList != value)
                {
                    _promotionMachineList = value;
                    OnPropertyChanged("promotionMachineList");
                }
            }
        }
        #endregion
    }
}
