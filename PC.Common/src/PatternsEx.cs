using System.Collections.Generic;

namespace PC.Common
{
    /// <summary>
    /// 正则表达式集合
    /// </summary>
    public static class PatternsEx
    {
        private const string IP = @"(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)(\.(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)){3}";

        /// <summary>
        /// A single address "a.b.c.d" or a range "a.b.c.d-e.f.g.h".
        /// </summary>
        public static readonly List<string> PatternsIPList = new List<string> { "^" + IP + "$", "^" + IP + "-" + IP + "$" };
    }
}
