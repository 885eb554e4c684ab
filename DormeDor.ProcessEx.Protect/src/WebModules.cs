// Web-filter modules whose code is not in this source. 001's JWebSettingUI edits the white list
// and block message of each through its MainViewModel (stored in the module's own configuration,
// see WebSettingViewModel), and MainSettingUI opens its MainUI as a tab. JWebSettingUI refuses
// Web_Redirect, so Redirect's page has nothing to offer and stays empty.
using DormeDor.ProcessEx.Protect;
using DormeDor.Web.Security;
using PC.Common;
using System.Windows.Controls;

namespace DormeDor.Web.Redirect
{
    public class MainViewModel : WebSettingViewModel
    {
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Redirect) { }
    }

    public class MainUI : UserControl
    {
        public MainUI(string machineId) { }
    }
}

namespace DormeDor.Flow.Collapsar
{
    public class MainViewModel : WebSettingViewModel
    {
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Flow_CC) { }
    }

    public class MainUI : WebSettingHostUI
    {
        public MainUI(string machineId) : base(machineId, eFuncType.Web_Flow_CC) { }
    }
}

namespace DormeDor.ToolBox.WordFilter
{
    public class MainViewModel : WebSettingViewModel
    {
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_WordFilter) { }
    }

    public class MainUI : WebSettingHostUI
    {
        public MainUI(string machineId) : base(machineId, eFuncType.Web_WordFilter) { }
    }
}

namespace DormeDor.ToolBox.Leech
{
    public class MainViewModel : WebSettingViewModel
    {
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Flow_Leech) { }
    }

    public class MainUI : WebSettingHostUI
    {
        public MainUI(string machineId) : base(machineId, eFuncType.Web_Flow_Leech) { }
    }
}

namespace DormeDor.ToolBox.MultiDown
{
    public class MainViewModel : WebSettingViewModel
    {
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Flow_MultiDown) { }
    }

    public class MainUI : WebSettingHostUI
    {
        public MainUI(string machineId) : base(machineId, eFuncType.Web_Flow_MultiDown) { }
    }
}
