namespace De.Lantavo.Common {
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs callbacks on the thread of the application's user interface.
    /// </summary>
    public interface ILantavoDispatcher
    {
        /// <summary>
        /// Queues a callback.
        /// </summary>
        /// <param name="isLowPriority">True to run it after input and rendering work.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>A task that completes when the callback has run.</returns>
        Task RunAsync(bool isLowPriority, Action callback);
    }
}
