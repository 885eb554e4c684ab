// Toolbox features whose code is not in this source and whose screen nothing here describes:
// MainSettingUI only creates their MainUI (and the jump sets IsFromJump on High's view model).
using PC.Common;
using System.Windows.Controls;

namespace DormeDor.ToolBox.High
{
    public class MainUI : UserControl
    {
        public MainUI(string machineId) { }
    }
}

namespace DormeDor.ToolBox.High.ViewModel
{
    public class MainViewModel : DialogViewModel
    {
        public bool IsFromJump { get; set; }

        public MainViewModel(string machineId) : base(machineId) { }
    }
}

namespace DormeDor.ToolBox.HttpResponseProtect
{
    public class MainUI : UserControl
    {
        public MainUI(string machineId) { }
    }
}

namespace DormeDor.ToolBox.CDN
{
    public class MainUI : UserControl
    {
        public MainUI(string machineId) { }
    }
}
