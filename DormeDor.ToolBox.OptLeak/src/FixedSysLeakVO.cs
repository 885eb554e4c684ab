using System;
using System.Collections.Generic;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// State of one fix run: the queue of patches still to send, the ids installed and the
    /// progress figures.
    /// </summary>
    public class FixedSysLeakVO : SysLeakVO
    {
        /// <summary>
        /// The lists, the index and the count are plain auto-properties and raise no change
        /// notification, unlike the counters that follow.
        /// </summary>
        public List<UInt32> FixedIds { get; set; }

        public List<SysVulVO> FixedItems { get; set; }

        public int FixedIndex { get; set; }

        public int FixedCount { get; set; }

        private int fixedSuccessCount;
        public int FixedSuccessCount
        {
            get { return fixedSuccessCount; }
            set
            {
                // Notifies only on an actual change, so writing the same count again does not
                // refresh bound views; the other setters keep the same rule.
                if (fixedSuccessCount != value)
                {
                    fixedSuccessCount = value;
                    OnPropertyChanged("FixedSuccessCount");
                }
            }
        }

        private int fixedFailedCount;
        public int FixedFailedCount
        {
            get { return fixedFailedCount; }
            set
            {
                if (fixedFailedCount != value)
                {
                    fixedFailedCount = value;
                    OnPropertyChanged("FixedFailedCount");
                }
            }
        }

        private int progressValue;
        public int ProgressValue
        {
            get { return progressValue; }
            set
            {
                if (progressValue != value)
                {
                    progressValue = value;
                    OnPropertyChanged("ProgressValue");
                }
            }
        }

        private int progressMaxValue;
        public int ProgressMaxValue
        {
            get { return progressMaxValue; }
            set
            {
                if (progressMaxValue != value)
                {
                    progressMaxValue = value;
                    OnPropertyChanged("ProgressMaxValue");
                }
            }
        }
    }
}
