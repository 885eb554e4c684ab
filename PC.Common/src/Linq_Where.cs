/*
 * Adds a Distinct overload that treats elements as duplicates when a selected key is equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PC.Common
{
    /// <summary>
    /// Both equality and hash come from the key through EqualityComparer&lt;V&gt;.Default, which
    /// keeps them consistent so that items with equal keys land in the same bucket. The selector is
    /// called on every comparison and every hash.
    /// </summary>
    public class CommonEqualityComparer<T, V> : IEqualityComparer<T>
    {
        private Func<T, V> keySelector;

        public CommonEqualityComparer(Func<T, V> keySelector)
        {
            this.keySelector = keySelector;
        }

        public bool Equals(T x, T y)
        {
            return EqualityComparer<V>.Default.Equals(keySelector(x), keySelector(y));
        }

        public int GetHashCode(T obj)
        {
            return EqualityComparer<V>.Default.GetHashCode(keySelector(obj));
        }
    }

    public static class DistinctExtensions
    {
        /// <summary>
        /// 按字段去重
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="V"></typeparam>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <returns></returns>
        /// <example>
        /// return powers.Distinct(p => p.PowerID);
        /// </example>
        public static IEnumerable<T> Distinct<T, V>(this IEnumerable<T> source, Func<T, V> keySelector)
        {
            // Execution is deferred like any Distinct call, so the selector runs only when the
            // result is enumerated.
            return source.Distinct(new CommonEqualityComparer<T, V>(keySelector));
        }
    }
}
