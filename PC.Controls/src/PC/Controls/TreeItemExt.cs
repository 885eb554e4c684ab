using System.Collections.ObjectModel;
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 树节点. JTreeView shows DisplayName and the children in SubItems; IsExpanded is bound two-way
    /// to the node, so expanding it runs the lazy load of JPathTreeView.
    /// </summary>
    public class TreeItemExt : BaseVO
    {
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName { get { return displayName; } set { if (displayName == value) return; displayName = value; OnPropertyChanged("DisplayName"); } }
        private string displayName;

        /// <summary>
        /// 标识
        /// </summary>
        public string Key { get { return key; } set { if (key == value) return; key = value; OnPropertyChanged("Key"); } }
        private string key;

        /// <summary>
        /// 路径
        /// </summary>
        public string Path { get { return path; } set { if (path == value) return; path = value; OnPropertyChanged("Path"); } }
        private string path;

        /// <summary>
        /// 节点类型
        /// </summary>
        public eTreeItemType JType { get { return jType; } set { if (jType == value) return; jType = value; OnPropertyChanged("JType"); } }
        private eTreeItemType jType;

        /// <summary>
        /// 是否展开
        /// </summary>
        public bool IsExpanded { get { return isExpanded; } set { if (isExpanded == value) return; isExpanded = value; OnPropertyChanged("IsExpanded"); } }
        private bool isExpanded;

        /// <summary>
        /// 子节点是否已加载
        /// </summary>
        public bool IsLoaded { get { return isLoaded; } set { if (isLoaded == value) return; isLoaded = value; OnPropertyChanged("IsLoaded"); } }
        private bool isLoaded;

        /// <summary>
        /// 是否显示刷新按钮
        /// </summary>
        public bool IsShowRefresh { get { return isShowRefresh; } set { if (isShowRefresh == value) return; isShowRefresh = value; OnPropertyChanged("IsShowRefresh"); } }
        private bool isShowRefresh;

        /// <summary>
        /// 是否显示搜索框
        /// </summary>
        public bool IsShowSearch { get { return isShowSearch; } set { if (isShowSearch == value) return; isShowSearch = value; OnPropertyChanged("IsShowSearch"); } }
        private bool isShowSearch;

        /// <summary>
        /// 子节点; null shows no expander arrow.
        /// </summary>
        public ObservableCollection<TreeItemExt> SubItems { get { return subItems; } set { if (subItems == value) return; subItems = value; OnPropertyChanged("SubItems"); } }
        private ObservableCollection<TreeItemExt> subItems;

        /// <summary>
        /// 附加数据
        /// </summary>
        public object Tag { get { return tag; } set { if (tag == value) return; tag = value; OnPropertyChanged("Tag"); } }
        private object tag;
    }
}
