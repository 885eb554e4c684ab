namespace PC.Controls
{
    /// <summary>
    /// IpAddressEx2.OperateType: 0 adds the address; JMultiIPListUISetting's combo index is the value.
    /// </summary>
    public enum eIpScopeEx2OperateType
    {
        Add = 0
    }
}
