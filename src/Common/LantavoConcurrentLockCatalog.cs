namespace De.Lantavo.Common {
    using System.Collections.Concurrent;
    using System.Threading;

    /// <summary>
    /// One lock per key. A lock is not bound to a thread: any thread may release a lock that another
    /// thread acquired.
    /// </summary>
    /// <typeparam name="T">The key type.</typeparam>
    public class LantavoConcurrentLockCatalog<T>
    {
        #region Fields

        private readonly ConcurrentDictionary<T, SemaphoreSlim> _locks = new ConcurrentDictionary<T, SemaphoreSlim>();

        #endregion // Fields

        #region Methods

        /// <summary>
        /// Waits until the lock of <paramref name="key"/> is free and takes it.
        /// </summary>
        /// <param name="key">The key.</param>
        public void AcquireLock(T key)
        {
            _locks.GetOrAdd(key, x => new SemaphoreSlim(1, 1)).Wait();
        }

        /// <summary>
        /// Frees the lock of <paramref name="key"/>.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <exception cref="SemaphoreFullException">The lock is not held.</exception>
        public void ReleaseLock(T key)
        {
            _locks.GetOrAdd(key, x => new SemaphoreSlim(1, 1)).Release();
        }

        #endregion // Methods
    }
}
