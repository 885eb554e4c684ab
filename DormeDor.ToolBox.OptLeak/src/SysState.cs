namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 返回引擎状态
    /// </summary>
    /// <param name="tmp_state"></param>
    public delegate void SysStateDelegate(eVulEngineState tmp_state);
}
