namespace PC.Common
{
    /// <summary>
    /// 站点信息: one web site of a server, as WebSiteViewModel builds it from the agent's service info.
    /// </summary>
    public class WebSiteInfo
    {
        public string Key { get; set; }
        public string ServerKey { get; set; }
        public string SiteName { get; set; }
        public string Path { get; set; }
        public string Port { get; set; }
        public eWebserverType WebType { get; set; }
    }
}
