using PC.Common;

namespace DormeDor
{
    public partial class MultiManage
    {
        partial void ShowWinMstsc(MachineInfo param_server)
        {
            WindowHelper.ShowWinMstsc(param_server);
        }
    }
}
