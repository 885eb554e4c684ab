using System;
using PC.Common;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// One patch row. Tag holds the JRpc.Vulfix object the row was converted from.
    /// </summary>
    public class SysVulVO : BaseVO
    {
        public UInt32 nID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Date text shown in the lists (sorted descending).
        /// </summary>
        public string LeakTime { get; set; }

        /// <summary>
        /// Parsed date, used for the install order (ascending).
        /// </summary>
        public DateTime LeakTimeEx { get; set; }

        public object Tag { get; set; }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        private string stateDesc;
        public string StateDesc
        {
            get { return stateDesc; }
            set
            {
                if (stateDesc != value)
                {
                    stateDesc = value;
                    OnPropertyChanged("StateDesc");
                }
            }
        }
    }
}
