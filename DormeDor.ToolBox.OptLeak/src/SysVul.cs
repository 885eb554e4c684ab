using System.Collections.Generic;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 返回漏洞信息
    /// </summary>
    /// <param name="para"></param>
    public delegate void SysVulDelegate(List<SysVulVO> para);
}
