using System;
using System.Security.Cryptography;
using System.Text;

namespace DormeDor.Desktop
{
    /// <summary>
    /// Password value of an .rdp file ("password 51:b:"): the UTF-16 password protected with DPAPI
    /// for the current user, written as hex, which mstsc.exe reads back on the same account.
    /// </summary>
    internal static class RdpAPI
    {
        public static string Encrypt(string password)
        {
            byte[] data = ProtectedData.Protect(Encoding.Unicode.GetBytes(password ?? string.Empty), null, DataProtectionScope.CurrentUser);
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }
    }
}
