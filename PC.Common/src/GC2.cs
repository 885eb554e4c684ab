/*
 * Forces a garbage collection and discards any exception, so callers such as window disposal are
 * not interrupted.
 */
using System;

namespace PC.Common
{
    /// <summary>
    /// 内存管理GC
    /// </summary>
    public static class GC2
    {
        public static void Collect()
        {
            try
            {
                GC.Collect();
            }
            catch
            {

            }
        }
    }
}
