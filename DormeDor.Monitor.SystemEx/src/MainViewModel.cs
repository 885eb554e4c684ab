using PC.Common;

namespace DormeDor.Monitor.SystemEx
{
    /// <summary>
    /// The machine's system monitor screen: holds the mask that MainUI shows. The CPU, memory,
    /// disk and network view models set SubMask before ShowMaskEx and clear it before
    /// RemoveMaskEx, as in the web monitor's MainViewModel.
    /// </summary>
    public class MainViewModel : DialogViewModel
    {
        public MainViewModel(string machineId)
            : base(machineId)
        {
        }

        /// <summary>
        /// Set while a sub view waits for the server; the mask is removed only when it is clear.
        /// </summary>
        internal bool SubMask { get; set; }

        internal void ShowMaskEx()
        {
            this.ShowMask = true;
        }

        internal void RemoveMaskEx()
        {
            if (SubMask)
            {
                return;
            }
            this.ShowMask = false;
        }
    }
}
