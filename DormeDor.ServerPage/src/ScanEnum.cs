namespace DormeDor.ServerPage
{
    /// <summary>
    /// 风险等级（风险图标）
    /// </summary>
    public enum eRiskType
    {
        /// <summary>
        /// Each member has an explicit number, so renumbering changes any value already stored or
        /// compared as an integer.
        /// </summary>
        Risk = 0,       //风险
        Prompt = 1,     //提示
        Safety = 2,     //安全
        Ignore = 3,     //忽略
        Insulate = 4,   //隔离
    }

    /// <summary>
    /// 扫描状态
    /// </summary>
    public enum eScanState
    {
        NerverScan = 0,      //从未扫描
        OnLineScaning = 1,   //在线扫描中
        OffLineScaning = 2,  //离线扫描中
        CancelScan = 3,      //取消扫描
        ScanScore = 4,       //扫描完成(评分)
    }

    /// <summary>
    /// Web扫描结果类型
    /// </summary>
    public enum eScanWebType
    {
        WebShell = 0,     //WebShell
        WebTrojan = 1,    //网页木马
        WebAnti = 2,      //篡改
        /// <summary>
        /// WebIgnore and WebInsulate carry the same numbers, 3 and 4, as Ignore and Insulate in
        /// eRiskType.
        /// </summary>
        WebIgnore = 3,    //已忽略
        WebInsulate = 4,  //已隔离
    }
}
