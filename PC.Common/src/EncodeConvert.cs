/*
 * Extension methods that re-encode a byte array and decode the result into a .NET string. Null or
 * empty input returns an empty string without touching any encoder.
 */
using System;

using System.Text;

namespace PC.Common
{
    /// <summary>
    /// 编码转换类
    /// </summary>
    public static class EncodeConvert
    {
        /// <summary>
        /// UTF8转Unicode
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ConvertUTF8ToUnicode(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }
            // Converting UTF-8 to UTF-16 and decoding that gives the same text as decoding the
            // UTF-8 directly. Malformed sequences become replacement characters.
            byte[] result = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, bytes);
            string str = Encoding.Unicode.GetString(result);
            return str;
        }

        /// <summary>
        /// 字符串转换
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="sourceEncode"></param>     //源编码
        /// <param name="targetEncode"></param>     //目标编码
        /// <returns></returns>
        public static string ConvertEncode(this byte[] bytes, Encoding sourceEncode, Encoding targetEncode)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }
            // Characters the target encoding cannot represent are replaced by its fallback, so the
            // returned text can differ from the source. A null encoding makes Encoding.Convert
            // throw.
            byte[] result = Encoding.Convert(sourceEncode, targetEncode, bytes);
            string str = targetEncode.GetString(result);
            return str;
        }
    }
}
