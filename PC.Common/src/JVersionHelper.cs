/*
 * Parses loosely formatted version text into System.Version and compares two such strings.
 */
using System;
using System.Linq;

namespace PC.Common
{
    /// <summary>
    /// 版本转换成Verison类型
    /// </summary>
    public static class JVersionHelper
    {
        /// <summary>
        /// 将版本号"1.0.1.3"转成Verison 类型
        /// </summary>
        /// <param name="para"></param>
        /// <returns></returns>
        public static Version GetVersion(this string para)
        {
            if (string.IsNullOrEmpty(para))
            {
                return null;
            }

            // Only the text after the last underscore is kept, so "setup_1.0.1" becomes "1.0.1".
            if (para.IndexOf("_") != -1)
            {
                string[] version_split = para.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
                para = version_split[version_split.Length - 1];
            }
            //判断是否是4位版本号
            string[] split = para.Split(new char[]{'.'},StringSplitOptions.RemoveEmptyEntries);
            // Empty pieces are dropped before counting, so "1..0.1" counts as three parts; any
            // count other than three or four yields null.
            if (split.Length != 3 && split.Length != 4)
            {
                return null;
            }

            if (split.Length == 3)
            {
                para = string.Join(".", split)+".0";
            }
            else
            {
                para = string.Join(".", split);
            }
            Version v = new Version(para);
            return v;
        }

        /// <summary>
        /// 比较版本大小
        /// </summary>
        /// <param name="verNum1">版本1，如:1.0.1</param>
        /// <param name="verNum2">版本2，如:1.0.2</param>
        /// <returns>当版本2大于版本1,返回true,相等或小于都返回false</returns>
        public static bool JudgeVersion(this string verNum1, string verNum2)
        {
            if (string.IsNullOrEmpty(verNum1) || string.IsNullOrEmpty(verNum2))
            {
                return false;
            }
            Version v1 = verNum1.GetVersion();
            Version v2 = verNum2.GetVersion();
            if (v1 == null || v2 == null)
            {
                return false;
            }
            if (v2 > v1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
