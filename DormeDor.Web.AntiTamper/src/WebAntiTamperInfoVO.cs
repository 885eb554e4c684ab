/*
 * Bindable record for one protected web path. It holds site host, path, on/off state, description,
 * delete and create permissions, a folder flag, a sub-item list and an untyped tag, and each one
 * raises change notification through BaseVO only when its value differs. A separate set of rights
 * keywords is parsed from comma text by SetRight, written back by GetRight, and exposed as Right*
 * flags for binding.
 */
using System.Collections.ObjectModel;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
namespace DormeDor.Web.AntiTamper
{
    public class WebAntiTamperInfoVO : BaseVO
    {
        #region 变量
        /// <summary>
        /// Each new instance gets its own key from PC.Common.Guid.NewGuid; the setter lets a stored
        /// key replace it.
        /// </summary>
        String key = PC.Common.Guid.NewGuid();
        private string siteHost;
        private string webAntiPath;
        /// <summary>
        /// A new record starts switched on; every other flag starts false.
        /// </summary>
        private bool _is_open = true;
        private string desc;
        private bool allowDel;
        private bool allowCreate;
        private bool isFolder;
        /// <summary>
        /// Starts null. Code that edits the list, such as WebAntiEdit2ViewModel, needs it assigned
        /// first.
        /// </summary>
        private ObservableCollection<string> subItems;
        private object tag;
        #endregion 变量

        #region 属性
        public string Key
        {
            get { return key; }
            set
            {
                // Strings compare by value here, so assigning the same text again raises nothing.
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

        public ObservableCollection<string> SubItems
        {
            get { return subItems; }
            set
            {
                // Compared by reference. Assigning a different collection with equal contents
                // still notifies, while changes made inside the same collection raise no SubItems
                // notice.
                if (subItems != value)
                {
                    subItems = value;
                    this.OnPropertyChanged("SubItems");
                }
            }
        }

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

        #region 权限
        /// <summary>
        /// Keywords of the rights text (reserve3): the mode words "integer" and "warn", then read,
        /// write, delete, rename, create, execute and link.
        /// </summary>
        private static readonly string[] RightKeys = { "integer", "warn", "read", "write", "del", "rename", "create", "exec", "link" };
        /// <summary>
        /// Never null, because the Rights setter replaces null with an empty list.
        /// </summary>
        private List<string> rights = new List<string>();

        /// <summary>
        /// The keywords held, in RightKeys order; public so a JSON copy keeps them.
        /// </summary>
        public List<string> Rights
        {
            get { return rights; }
            set
            {
                // Any list is stored as given, including words outside RightKeys and repeats;
                // GetRight then writes them out unchanged.
                rights = value ?? new List<string>();
                // An empty property name, when passed on to PropertyChanged, tells WPF bindings
                // that all properties changed, so RightInfo and every Right* flag are read again.
                // Adding to the list in place raises nothing; assign a new list or call SetRight
                // instead.
                this.OnPropertyChanged(string.Empty);
            }
        }

        public string RightInfo { get { return GetRight(); } }
        /// <summary>
        /// Each flag is an exact, case-sensitive lookup in rights. The two mode words, integer and
        /// warn, have no flag of their own.
        /// </summary>
        public bool RightRead { get { return rights.Contains("read"); } }
        public bool RightWrite { get { return rights.Contains("write"); } }
        public bool RightDel { get { return rights.Contains("del"); } }
        public bool RightRename { get { return rights.Contains("rename"); } }
        public bool RightCreate { get { return rights.Contains("create"); } }
        public bool RightExec { get { return rights.Contains("exec"); } }
        public bool RightLink { get { return rights.Contains("link"); } }

        /// <summary>
        /// Keeps the keywords found in the text; e.g. "integer,read,del" holds integer, read and
        /// del. Unknown words are dropped.
        /// </summary>
        public void SetRight(string reserve3)
        {
            // Null text is treated as empty, which gives no rights.
            reserve3 = reserve3 ?? string.Empty;
            // Matching is by case-sensitive substring and follows RightKeys order. "del,read"
            // gives [read, del], "readonly" gives [read], and "READ" gives nothing. Each keyword
            // appears at most once.
            Rights = RightKeys.Where(A => reserve3.Contains(A)).ToList();
        }

        public string GetRight()
        {
            // Joined with commas and no spaces, and an empty list gives an empty string. For
            // example, [warn, write] gives "warn,write", which SetRight turns back into the same
            // list.
            return string.Join(",", rights);
        }
        #endregion 权限
    }
}
