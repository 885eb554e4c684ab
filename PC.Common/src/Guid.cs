using System;

namespace PC.Common
{
    /// <summary>
    /// 标识
    /// </summary>
    public static class Guid
    {
        /// <summary>
        /// 获取新的GUID标识
        /// </summary>
        /// <returns></returns>
        public static String NewGuid()
        {
            // Result is 32 uppercase hex characters, the hyphenated form with its hyphens removed.
            return System.Guid.NewGuid().ToString().ToUpper().Replace("-", "");
        }
    }
}
