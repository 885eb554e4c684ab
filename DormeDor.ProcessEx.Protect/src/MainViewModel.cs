using PC.Common;

namespace DormeDor.ProcessEx.Protect
{
    /// <summary>
    /// Per-machine jump request of the 应用防护 toolbox: a feature set here before MainSettingUI
    /// loads is opened as its tab, then the request goes back to None.
    /// </summary>
    public class MainViewModel : DialogViewModel
    {
        public eFuncType RequestFuncType { get; set; } = eFuncType.None;

        public MainViewModel(string machineId)
            : base(machineId)
        {
        }
    }
}
