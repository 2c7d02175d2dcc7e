namespace De.Lantavo.Common {
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs callbacks through the dispatcher the application sets; without one they run at once on the
    /// calling thread.
    /// </summary>
    public static class LantavoDispatcherHelper
    {
        #region Properties

        /// <summary>
        /// Gets or sets the dispatcher of the application; null to run callbacks on the calling thread.
        /// </summary>
        public static ILantavoDispatcher Dispatcher { get; set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Runs a callback at normal priority.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <returns>A task that completes when the callback has run, faulted when it threw.</returns>
        public static Task RunNormalPriorityAsync(Action callback)
        {
            var dispatcher = Dispatcher;
            if (dispatcher != null)
            {
                return dispatcher.RunAsync(false, callback);
            }

            try
            {
                callback();
                return LantavoTaskExtensions.CreateCompletedTask();
            }
            catch (Exception ex)
            {
                return Task.FromException(ex);
            }
        }

        #endregion // Methods
    }
}
