namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Helpers for dictionaries.
    /// </summary>
    public static class LantavoDictionaryExtensions
    {
        #region Methods

        /// <summary>
        /// Gets a copy of the keys, so the dictionary may be changed while the result is walked.
        /// </summary>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <typeparam name="TValue">The value type.</typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns>The keys.</returns>
        public static IEnumerable<TKey> GetKeys<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return dictionary.Keys.ToList();
        }

        /// <summary>
        /// Finds the key of the first entry that holds <paramref name="value"/>.
        /// </summary>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <typeparam name="TValue">The value type.</typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="value">The value.</param>
        /// <param name="key">The key, or the default when no entry holds the value.</param>
        /// <returns>Whether an entry holds the value.</returns>
        public static bool TryGetKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value, out TKey key)
        {
            EqualityComparer<TValue> comparer = EqualityComparer<TValue>.Default;
            return dictionary.TryGetKey(x => comparer.Equals(x, value), out key);
        }

        /// <summary>
        /// Finds the key of the first value that matches a predicate.
        /// </summary>
        /// <typeparam name="TKey">The key type.</typeparam>
        /// <typeparam name="TValue">The value type.</typeparam>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="valuePredicate">The predicate.</param>
        /// <param name="key">The key found; default when none matches.</param>
        /// <returns>True when a value matches.</returns>
        public static bool TryGetKey<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, Func<TValue, bool> valuePredicate, out TKey key)
        {
            foreach (var pair in dictionary)
            {
                if (valuePredicate(pair.Value))
                {
                    key = pair.Key;
                    return true;
                }
            }

            key = default(TKey);
            return false;
        }

        #endregion // Methods
    }
}
