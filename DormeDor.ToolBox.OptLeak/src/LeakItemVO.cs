using System.Collections.ObjectModel;
using PC.Common;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// A group of patches with its header state; Helper.ResetCount refreshes the counters.
    /// </summary>
    public class LeakItemVO : BaseVO
    {
        private string display;
        public string Display
        {
            get { return display; }
            set
            {
                if (display != value)
                {
                    display = value;
                    OnPropertyChanged("Display");
                }
            }
        }

        private bool isExpand;
        public bool IsExpand
        {
            get { return isExpand; }
            set
            {
                if (isExpand != value)
                {
                    isExpand = value;
                    OnPropertyChanged("IsExpand");
                }
            }
        }

        /// <summary>
        /// Nullable, leaving room for a third state besides all and none; it starts as false rather
        /// than null.
        /// </summary>
        private bool? isAllChecked = false;
        public bool? IsAllChecked
        {
            get { return isAllChecked; }
            set
            {
                // Comparing bool? values treats null as a value of its own, so a move between null
                // and false still notifies.
                if (isAllChecked != value)
                {
                    isAllChecked = value;
                    OnPropertyChanged("IsAllChecked");
                }
            }
        }

        private int count;
        public int Count
        {
            get { return count; }
            set
            {
                if (count != value)
                {
                    count = value;
                    OnPropertyChanged("Count");
                }
            }
        }

        private int checkedCount;
        public int CheckedCount
        {
            get { return checkedCount; }
            set
            {
                if (checkedCount != value)
                {
                    checkedCount = value;
                    OnPropertyChanged("CheckedCount");
                }
            }
        }

        /// <summary>
        /// A plain auto-property: replacing the collection raises no notification, and only changes
        /// inside it reach bound lists.
        /// </summary>
        public ObservableCollection<SysVulVO> SubItems { get; set; }
    }
}
