/*
 * Dialog view model for editing the SubItems list of one WebAntiTamperInfoVO. The caller assigns
 * Source. The first load copies each sub-item into ItemSource as a Data row, and the view edits
 * ItemSource. Save writes the Data rows back into Source.SubItems and accepts the dialog, while
 * close rejects it.
 */
using PC.Common;
using System.Collections.ObjectModel;
using System.Linq;
using PC.Controls;
namespace DormeDor.Web.AntiTamper
{
    internal class WebAntiEdit2ViewModel : DialogViewModel
    {
        #region 属性
        public TreeItemExt SelectItem { set; get; }
        private ObservableCollection<PC.Common.ListBoxItemExVO> itemSource;

        public ObservableCollection<PC.Common.ListBoxItemExVO> ItemSource
        {
            get { return itemSource; }
            set
            {
                if (itemSource != value)
                {
                    itemSource = value;
                    RaisePropertyChanged("ItemSource");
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
                    RaisePropertyChanged("MachineIdEx");
                }
            }
        }

        private WebAntiTamperInfoVO source;

        public WebAntiTamperInfoVO Source
        {
            get { return source; }
            set
            {
                if (source != value)
                {
                    source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        #endregion 属性

        #region 构造函数
        public WebAntiEdit2ViewModel(string machineId)
            : base(machineId)
        {
            MachineIdEx = machineId;
            // ItemSource is created here and later only cleared and refilled, so the view binds to
            // one collection for the dialog's whole life.
            ItemSource = new ObservableCollection<PC.Common.ListBoxItemExVO>();
        }

        #endregion 构造函数

        protected override void AddToCacheList()
        {
        }

        protected override void execute_ViewModel_Loaded(object param)
        {
            // Loading happens once. The flag is set before the Source checks, so a Source assigned
            // after the first load is never copied in.
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;
            if (this.Source == null)
            {
                return;
            }
            // An empty SubItems list leaves ItemSource as it is, which is normally the empty
            // collection from the constructor.
            if (Source.SubItems == null || Source.SubItems.Count == 0)
            {
                return;
            }
            ItemSource.Clear();
            // ToList copies the sub-items first. For example, SubItems ["a","b"] gives two Data
            // rows, "a" then "b".
            Source.SubItems.ToList().ForEach(A =>
            {
                this.ItemSource.Add(new ListBoxItemExVO() { type = eColumnType.Data, item = A });
            });
        }

        /// <summary>
        /// Replaces the stored entries in place with the current Data entries, in list order, then
        /// closes the dialog as accepted.
        /// </summary>
        protected override void execute_Save(object param)
        {
            // Source and Source.SubItems must be non-null here. The same collection instance is
            // refilled rather than replaced, so anything holding that ObservableCollection sees
            // the new rows. Rows of any type other than Data are not written back.
            Source.SubItems.Clear();
            ItemSource.Where(A => A.type == eColumnType.Data).Select(A => A.item).ToList().ForEach(A =>
            {
                Source.SubItems.Add(A);
            });
            this.DialogResult = true;
        }

        protected override void execute_Closed(object param)
        {
            // Closing without saving reports the dialog as not accepted and leaves Source.SubItems
            // unchanged, since only execute_Save writes to it.
            base.DialogResult = false;
        }
    }
}
