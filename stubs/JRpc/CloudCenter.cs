// Stand-in for the cloud centre (the web service at https://{center}/client/{api}): accounts from
// cloud_accounts.json next to the assembly; groups and servers kept in memory.
namespace JRpc
{
    internal static class CloudCenter
    {
        /// <summary>Agent address ("tcp:addr:port") of the server a session names; null when unknown.</summary>
        internal static string AddressOfSession(string session) { return null; }
    }
}
