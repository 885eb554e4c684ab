/*
 * Plain data holder for one account's identity, credentials, access token, login history and
 * platform type. It has only auto-properties, with no logic and no change notification.
 */
namespace PC.Common
{
    /// <summary>
    /// 用户信息对象
    /// </summary>
    public class CloudUser
    {
        public string userid { get; set; }
        public string userName { get; set; }
        public bool isMainAccount { get; set; }

        public string password { get; set; }
        public string accessToken { get; set; }

        public string ip { get; set; }
        public string lastLoginIp { get; set; }
        public string lastLoginTime { get; set; }
        public uint platformType { get; set; }
    }
}
