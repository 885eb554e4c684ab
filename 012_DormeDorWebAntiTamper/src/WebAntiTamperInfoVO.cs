using System.Collections.ObjectModel;
using PC.Common;
using System;
namespace DormeDor.Web.AntiTamper
{
    /// <summary>
    /// One protected-path record. Every setter raises a change notification only when the value
    /// actually changes.
    /// </summary>
    public class WebAntiTamperInfoVO : BaseVO
    {
        #region 变量
        /// <summary>
        /// Each new instance gets a fresh key, which is replaced when a stored key is assigned.
        /// </summary>
        String key = PC.Common.Guid.NewGuid();
        private string siteHost;
        private string webAntiPath;
        /// <summary>
        /// New records start switched on.
        /// </summary>
        private bool _is_open = true;
        private string desc;
        private bool allowDel;
        private bool allowCreate;
        private bool isFolder;
        private ObservableCollection<string> subItems;
        private object tag;
        #endregion 变量

        #region 属性
        public string Key
        {
            get { return key; }
            set
            {
                if (key != value)
                {
                    key = value;
                    this.OnPropertyChanged("Key");
                }
            }
        }
        public string SiteHost
        {
            get { return siteHost; }
            set
            {
                if (siteHost != value)
                {
                    siteHost = value;
                    this.OnPropertyChanged("SiteHost");
                }
            }
        }

        public string WebAntiPath
        {
            get { return webAntiPath; }
            set
            {
                if (webAntiPath != value)
                {
                    webAntiPath = value;
                    this.OnPropertyChanged("WebAntiPath");
                }
            }
        }

        public bool is_open
        {
            get { return _is_open; }
            set
            {
                if (_is_open != value)
                {
                    _is_open = value;
                    this.OnPropertyChanged("is_open");
                }
            }
        }

        public string Desc
        {
            get { return desc; }
            set
            {
                if (desc != value)
                {
                    desc = value;
                    this.OnPropertyChanged("Desc");
                }
            }
        }

        public bool AllowDel
        {
            get { return allowDel; }
            set
            {
                if (allowDel != value)
                {
                    allowDel = value;
                    this.OnPropertyChanged("AllowDel");
                }
            }
        }

        public bool AllowCreate
        {
            get { return allowCreate; }
            set
            {
                if (allowCreate != value)
                {
                    allowCreate = value;
                    this.OnPropertyChanged("AllowCreate");
                }
            }
        }

        public bool IsFolder
        {
            get { return isFolder; }
            set
            {
                if (isFolder != value)
                {
                    isFolder = value;
                    this.OnPropertyChanged("IsFolder");
                }
            }
        }

        /// <summary>
        /// May be null. Editors check for null before reading the entries and clear them in place
        /// when saving.
        /// </summary>
        public ObservableCollection<string> SubItems
        {
            get { return subItems; }
            set
            {
                if (subItems != value)
                {
                    subItems = value;
                    this.OnPropertyChanged("SubItems");
                }
            }
        }

        /// <summary>
        /// Free slot for caller data; it is compared by reference only.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set
            {
                if (tag != value)
                {
                    tag = value;
                    this.OnPropertyChanged("Tag");
                }
            }
        }
        #endregion 属性
    }
}
