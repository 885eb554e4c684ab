/*
 * An extension method that decodes a string in which each group of three characters carries two
 * base64 characters. It drops the first character of each group and base64-decodes the joined
 * pairs as UTF-8. Any failure returns the input unchanged.
 */
namespace DormeDor.Web.Security
{
    using System;
    using System.Text;
    /// <summary>
    /// 系统秘钥类
    /// </summary>
    #region 系统秘钥类
    static class Security
    {
        static readonly char[] SecretKey = new char[] { 'K', 'E', 'Y', '_', 'P', 'L', 'A', 'C', 'E', 'H', 'O', 'L', 'D', 'E', 'R' };

        internal static string Decryption(this string para)
        {
            if (String.IsNullOrEmpty(para))
            {
                return String.Empty;
            }
            var org_para = para;
            try
            {
                var tmp_para = String.Empty;
                // The loop consumes exactly three characters per pass. If the length is not a
                // multiple of 3, Substring throws at the short tail and the catch returns the
                // original string.
                while (true)
                {
                    if (String.IsNullOrEmpty(para))
                    {
                        break;
                    }
                    // Characters 1 and 2 of each group are kept and character 0 is dropped; for
                    // example "#SG#Vs#bG#8=" gives "SGVsbG8=", which decodes to "Hello".
                    tmp_para += para.Substring(1, 2);
                    para = para.Substring(3);
                }
                byte[] fileData = Convert.FromBase64String(tmp_para);
                tmp_para = System.Text.Encoding.UTF8.GetString(fileData);
                return tmp_para;
            }
            catch
            {
                return org_para;
            }
        }
    }
    #endregion
}
