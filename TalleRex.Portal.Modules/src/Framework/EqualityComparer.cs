using System;
using System.Collections.Generic;

namespace TalleRex.Portal
{
    /// <summary>
    /// Treats two items as equal when the keys the selector reads from them are equal
    /// (used with Intersect/Except to compare accounts by Id or name).
    /// </summary>
    public class EqualityComparer<T, TKey> : IEqualityComparer<T>
    {
        private readonly Func<T, TKey> keySelector;

        public EqualityComparer(Func<T, TKey> keySelector)
        {
            this.keySelector = keySelector;
        }

        public bool Equals(T x, T y)
        {
            return System.Collections.Generic.EqualityComparer<TKey>.Default.Equals(keySelector(x), keySelector(y));
        }

        public int GetHashCode(T obj)
        {
            TKey key = keySelector(obj);
            return key == null ? 0 : key.GetHashCode();
        }
    }
}
