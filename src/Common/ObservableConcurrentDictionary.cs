namespace De.Lantavo.Common {
    using System.Collections.Concurrent;

    /// <summary>
    /// A thread-safe dictionary with the plain Add and Remove of a dictionary. It holds only the members of
    /// the observable concurrent dictionary that the client uses; nothing observes it.
    /// </summary>
    /// <typeparam name="TKey">The key type.</typeparam>
    /// <typeparam name="TValue">The value type.</typeparam>
    public class ObservableConcurrentDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        #region Methods

        /// <summary>
        /// Adds an entry; does nothing when the key is present.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(TKey key, TValue value)
        {
            TryAdd(key, value);
        }

        /// <summary>
        /// Removes the entry of <paramref name="key"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Whether an entry was removed.</returns>
        public bool Remove(TKey key)
        {
            TValue value;
            return TryRemove(key, out value);
        }

        #endregion // Methods
    }
}
