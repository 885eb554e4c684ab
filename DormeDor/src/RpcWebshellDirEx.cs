using PC.Common;
using System;
using System.Collections.ObjectModel;

namespace DormeDor
{
    /// <summary>
    /// Bindable record for one protected website folder; every setter raises a change notification
    /// only when the value actually differs, so re-assigning the same value never triggers bound UI
    /// updates.
    /// </summary>
    public class RpcWebshellDirEx : BaseVO
    {

        private string webPath = "";
        /// <summary>
        /// 网站路径
        /// </summary>
        public string WebPath
        {
            get
            {
                return webPath;
            }
            set
            {
                if (this.webPath != value)
                {
                    this.webPath = value;
                    base.OnPropertyChanged("WebPath");
                }

            }
        }
        private string path = "";
        /// <summary>
        /// 文件路径
        /// </summary>
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                if (this.path != value)
                {
                    this.path = value;
                    base.OnPropertyChanged("Path");
                }

            }
        }

        /// <summary>
        /// Defaults to 131072 (bit 17) for new items until a caller assigns another type value.
        /// </summary>
        private uint type = 131072u;
        /// <summary>
        /// 文件类型
        /// </summary>
        public uint Type
        {
            get
            {
                return type;
            }
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    base.OnPropertyChanged("Type");
                }

            }
        }

        private bool isChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    base.OnPropertyChanged("IsChecked");
                }
            }
        }

        private bool isWebSite;
        /// <summary>
        /// 是否是网站
        /// </summary>
        public bool IsWebSite
        {
            get
            {
                return isWebSite;
            }
            set
            {
                if (isWebSite != value)
                {
                    isWebSite = value;
                    base.OnPropertyChanged("IsWebSite");
                }
            }
        }


        /// <summary>
        /// Starts null, not empty; bindings and callers must handle a missing collection. Replacing
        /// the collection raises "FileChecked", but edits inside it raise only the collection's own
        /// events.
        /// </summary>
        private ObservableCollection<CheckKeyValue> fileChecked;

        /// <summary>
        /// 文件类型
        /// </summary>
        public ObservableCollection<CheckKeyValue> FileChecked
        {
            get
            {
                return this.fileChecked;
            }
            set
            {
                if (this.fileChecked != value)
                {
                    this.fileChecked = value;
                    // The string must match the property name exactly, or bound views will not
                    // refresh.
                    base.OnPropertyChanged("FileChecked");
                }
            }
        }
    }
}
