/*
 * Holds the state of a dialog that creates or edits one web anti-tamper rule and writes the result
 * into item. In basic mode the path comes from item2; in advanced mode it comes from item3, and
 * the Data rows of ItemSource become the rule's sub-items. canExecute_Save enables saving only
 * when the path for the current mode is present, and execute_Save copies the values into item and
 * sets DialogResult to true, while closing sets it to false. In EditMode item keeps its existing
 * path, and only that path is checked.
 */
using PC.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PC.Controls;
using System.Collections.ObjectModel;
using System.Linq;


using System.Windows;

namespace DormeDor.Web.AntiTamper
{
    public class WebAntiEditViewModel : DialogViewModel
    {
        private ObservableCollection<ListBoxItemExVO> itemSource;
        public ObservableCollection<ListBoxItemExVO> ItemSource
        {
            get { return itemSource; }
            set
            {
                if (itemSource != value)
                {
                    itemSource = value;
                    this.RaisePropertyChanged("ItemSource");
                }
            }
        }

        private string machineIdEx;
        public string MachineIdEx
        {
            get { return machineIdEx; }
            set
            {
                if (machineIdEx != value)
                {
                    machineIdEx = value;
                    this.RaisePropertyChanged("MachineIdEx");
                }
            }
        }


        /// <summary>
        /// The rule that saving fills in and the caller reads back; item2 and item3 contribute only
        /// their WebAntiPath.
        /// </summary>
        private WebAntiTamperInfoVO _item;
        public WebAntiTamperInfoVO item
        {
            get { return _item; }
            set
            {
                if (_item != value)
                {
                    _item = value;
                    this.RaisePropertyChanged("item");
                }
            }
        }

        private WebAntiTamperInfoVO _item2;
        public WebAntiTamperInfoVO item2
        {
            get { return _item2; }
            set
            {
                if (_item2 != value)
                {
                    _item2 = value;
                    this.RaisePropertyChanged("item2");
                }
            }
        }

        private  WebAntiTamperInfoVO _item3;
        public WebAntiTamperInfoVO item3
        {
            get { return _item3; }
            set
            {
                if (_item3 != value)
                {
                    _item3 = value;
                    this.RaisePropertyChanged("item3");
                }
            }
        }


        /// <summary>
        /// A plain auto-property without change notification; it picks which branch canExecute_Save
        /// and execute_Save take.
        /// </summary>
        public bool isAdvancedSetting
        {
            get;
            set;
        }
        public TreeItemExt SelectItem
        {
            get;
            set;
        }
        /// <summary>
        /// Editing an existing rule: its path stays as it is and only the other settings change.
        /// </summary>
        public bool EditMode
        {
            get;
            set;
        }
        /// <summary>
        /// All three rules start with AllowCreate and AllowDel set to true; machineId goes to the
        /// base class and is also kept in MachineIdEx.
        /// </summary>
        public WebAntiEditViewModel(string machineId)
            : base(machineId)
        {
            MachineIdEx = machineId;
            item = new WebAntiTamperInfoVO()
            {
                AllowCreate = true,
                AllowDel = true,
            };
            item2 = new WebAntiTamperInfoVO()
            {
                AllowCreate = true,
                AllowDel = true,
            };
            item3 = new WebAntiTamperInfoVO()
            {
                AllowCreate = true,
                AllowDel = true,
            };
            ItemSource = new ObservableCollection<ListBoxItemExVO>();
        }

        protected override void AddToCacheList()
        {
        }
        protected override void execute_Save(object param)
        {
            if (isAdvancedSetting)
            {
                if (!EditMode)
                {
                    this.item.WebAntiPath = item3.WebAntiPath;
                }
                // SubItems is replaced rather than appended to, so saving twice does not duplicate
                // entries; only rows of type Data are copied, in list order.
                this.item.SubItems = new ObservableCollection<string>();
                ItemSource.Where(A=>A.type == eColumnType.Data).Select(A=>A.item).ToList().ForEach((string A)=>{
                    this.item.SubItems.Add(A);
                });
            }
            else if (!EditMode)
            {
                this.item.WebAntiPath = item2.WebAntiPath;
            }
            // IsFolder is recomputed from the final path in every branch, EditMode included.
            this.item.IsFolder = Helper.IsFolder(item.WebAntiPath);
            DialogResult = true;
        }

        protected override bool canExecute_Save(object param)
        {
            // In EditMode the check uses item's own path in both modes, matching execute_Save,
            // which leaves that path alone.
            if (EditMode)
            {
                return item != null && !string.IsNullOrEmpty(item.WebAntiPath);
            }
            if (isAdvancedSetting)
            {
                // For example, in advanced mode with item3.WebAntiPath empty, saving stays
                // disabled even if item2 has a path.
                if(item3 == null || string.IsNullOrEmpty(item3.WebAntiPath))
                {
                    return false;
                }
                return true;
            }
            if (item2 == null || string.IsNullOrEmpty(item2.WebAntiPath))
            {
                return false;
            }
            return true;
        }
        protected override void execute_Closed(object param)
        {
            DialogResult = false;
        }
    }
}
