// Web-filter modules whose code is not in this source. 001's JWebSettingUI edits their white list
// and block message through their MainViewModel, and MainSettingUI opens their MainUI as a tab.
using DormeDor.ProcessEx.Protect;
using DormeDor.Web.Security;
using PC.Common;

namespace DormeDor.Web.Redirect
{
    public class MainViewModel : WebSettingViewModel
    {
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Redirect, "white_list") { }
    }

    public class MainUI : WebSettingHostUI
    {
        public MainUI(string machineId) : base(machineId, eFuncType.Web_Redirect) { }
    }
}

namespace DormeDor.Flow.Collapsar
{
    public class MainViewModel : WebSettingViewModel
    {
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Flow_CC, "white_list") { }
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
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_WordFilter, "white_list") { }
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
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Flow_Leech, "white_list") { }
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
        public MainViewModel(string machineId) : base(machineId, eFuncType.Web_Flow_MultiDown, "white_list") { }
    }

    public class MainUI : WebSettingHostUI
    {
        public MainUI(string machineId) : base(machineId, eFuncType.Web_Flow_MultiDown) { }
    }
}
