namespace De.Lantavo.Common {
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs callbacks on the thread of a dispatcher (the UI thread).
    /// </summary>
    public interface ILantavoDispatcher
    {
        /// <summary>
        /// Queues a callback; low priority runs it after input and rendering work.
        /// </summary>
        /// <param name="isLowPriority">true for background priority, false for normal priority.</param>
        /// <param name="callback">The callback; null does nothing.</param>
        /// <returns>A task that completes when the callback has run.</returns>
        Task RunAsync(bool isLowPriority, Action callback);

        /// <summary>
        /// Queues an asynchronous callback.
        /// </summary>
        /// <param name="isLowPriority">true for background priority, false for normal priority.</param>
        /// <param name="callback">The callback; null does nothing.</param>
        /// <returns>A task that completes when the callback's task has completed.</returns>
        Task RunAsync(bool isLowPriority, Func<Task> callback);

        /// <summary>
        /// Queues a callback with a result.
        /// </summary>
        /// <typeparam name="TResult">The result type.</typeparam>
        /// <param name="isLowPriority">true for background priority, false for normal priority.</param>
        /// <param name="callback">The callback; null yields the default result.</param>
        /// <returns>A task with the callback's result.</returns>
        Task<TResult> RunAsync<TResult>(bool isLowPriority, Func<TResult> callback);

        /// <summary>
        /// Queues an asynchronous callback with a result.
        /// </summary>
        /// <typeparam name="TResult">The result type.</typeparam>
        /// <param name="isLowPriority">true for background priority, false for normal priority.</param>
        /// <param name="callback">The callback; null yields the default result.</param>
        /// <returns>A task with the result of the callback's task.</returns>
        Task<TResult> RunAsync<TResult>(bool isLowPriority, Func<Task<TResult>> callback);
    }
}
