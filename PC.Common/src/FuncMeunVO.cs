/*
 * Bindable entry for the main function menu. Each setter raises BaseVO's OnPropertyChanged only
 * when the new value differs. SubItems holds child entries of the same type, so a menu forms a
 * tree whose nodes each carry a Key, texts, an image path, a function type, a visibility and an
 * arbitrary Tag.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;


namespace PC.Common
{
    /// <summary>
    /// 主菜单对象
    /// </summary>
    public class FuncMeunVO : BaseVO
    {
        /// <summary>
        /// Each instance gets a fresh GUID in "N" format (32 hex digits, no hyphens), so keys
        /// differ between entries unless the setter overwrites them.
        /// </summary>
        private string key = System.Guid.NewGuid().ToString("N");
        private string funcName;
        private string funcDesc;
        private string imagePath;
        private eFuncType fType;
        /// <summary>
        /// Starts as an empty ObservableCollection, so children can be added without a null check
        /// and bound views see each add or remove. Only replacing the whole collection raises
        /// SubItems.
        /// </summary>
        private ObservableCollection<FuncMeunVO> subItems = new ObservableCollection<FuncMeunVO>();


        /// <summary>
        /// Left at the enum default, which is Visibility.Visible.
        /// </summary>
        private Visibility _showOpen;
        private object tag;

        /// <summary>
        /// 标识符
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

        public string FuncName
        {
            get { return funcName; }
            set
            {
                if (funcName != value)
                {
                    funcName = value;
                    OnPropertyChanged("FuncName");
                }
            }
        }
        public string FuncDesc
        {
            get { return funcDesc; }
            set
            {
                if (funcDesc != value)
                {
                    funcDesc = value;
                    OnPropertyChanged("FuncDesc");
                }
            }
        }
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                if (imagePath != value)
                {
                    imagePath = value;
                    OnPropertyChanged("ImagePath");
                }
            }
        }
        public eFuncType FType
        {
            get { return fType; }
            set
            {
                if (fType != value)
                {
                    fType = value;
                    OnPropertyChanged("FType");
                }
            }
        }
        public ObservableCollection<FuncMeunVO> SubItems
        {
            get { return subItems; }
            set
            {
                if (subItems != value)
                {
                    subItems = value;
                    OnPropertyChanged("SubItems");
                }
            }
        }

        /// <summary>
        /// 是否显示，在企业版和ios版其作用
        /// </summary>
        public Visibility ShowOpen
        {
            get { return _showOpen; }
            set
            {
                if (_showOpen != value)
                {
                    _showOpen = value;
                    OnPropertyChanged("ShowOpen");
                }
            }
        }

        public object Tag
        {
            get { return tag; }
            set
            {
                // For object this comparison is by reference. Assigning a new boxed value equal to
                // the current one, for example a second boxed 5, still counts as a change and
                // raises Tag.
                if (tag != value)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }
    }
}
