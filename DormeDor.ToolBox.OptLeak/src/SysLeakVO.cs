using PC.Common;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// All patch groups of one server plus the two status lines of the scan pages.
    /// </summary>
    public class SysLeakVO : BaseVO
    {
        /// <summary>
        /// The group slots raise no change notification when assigned; only changes inside a group
        /// reach bound views.
        /// </summary>
        public LeakItemVO HighRiskLeak { get; set; }

        public LeakItemVO OptionalLeak { get; set; }

        public LeakItemVO ExpiredLeak { get; set; }

        public LeakItemVO IgnoreLeak { get; set; }

        public LeakItemVO InstalledLeak { get; set; }

        public LeakItemVO TimeoutLeak { get; set; }

        private string message;
        public string Message
        {
            get { return message; }
            set
            {
                if (message != value)
                {
                    message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        /// <summary>
        /// A second status line, notified on its own so the two lines change independently.
        /// </summary>
        private string message2;
        public string Message2
        {
            get { return message2; }
            set
            {
                if (message2 != value)
                {
                    message2 = value;
                    OnPropertyChanged("Message2");
                }
            }
        }
    }
}
