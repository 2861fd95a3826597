/*
 * Each comparer built here treats two items as equal when the keys that keySelector picks from
 * them are equal. Create wraps the selector and a key comparer in the private KeyComparer. Its
 * Equals and GetHashCode pass the selected keys to the same key comparer, which keeps hashing
 * consistent with equality.
 */
using System;
using System.Collections.Generic;

namespace Alririo.Collections
{
    /// <summary>
    /// Builds an equality comparer that compares items by a key.
    /// </summary>
    public static class AnonymousEqualityComparer
    {
        public static IEqualityComparer<T> Create<T, TKey>(Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer = null)
        {
            // A null comparer falls back to EqualityComparer<TKey>.Default, so the keys' own
            // Equals and GetHashCode decide.
            return new KeyComparer<T, TKey>(keySelector, comparer ?? EqualityComparer<TKey>.Default);
        }

        private sealed class KeyComparer<T, TKey> : IEqualityComparer<T>
        {
            private readonly Func<T, TKey> keySelector;
            private readonly IEqualityComparer<TKey> comparer;

            public KeyComparer(Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer)
            {
                this.keySelector = keySelector;
                this.comparer = comparer;
            }

            public bool Equals(T x, T y)
            {
                return comparer.Equals(keySelector(x), keySelector(y));
            }

            public int GetHashCode(T obj)
            {
                // Equal keys give equal hashes, so items judged equal land in the same bucket of a
                // dictionary or set.
                return comparer.GetHashCode(keySelector(obj));
            }
        }
    }
}
