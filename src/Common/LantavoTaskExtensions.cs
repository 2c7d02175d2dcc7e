namespace De.Lantavo.Common {
    using System.Threading.Tasks;

    /// <summary>
    /// Helpers for tasks.
    /// </summary>
    public static class LantavoTaskExtensions
    {
        #region Methods

        /// <summary>
        /// Creates a task that has already completed.
        /// </summary>
        /// <returns>The completed task.</returns>
        public static Task CreateCompletedTask()
        {
            return CreateCompletedTask<object>(null);
        }

        /// <summary>
        /// Creates a task that has already completed with the given result.
        /// </summary>
        /// <typeparam name="TResult">The result type.</typeparam>
        /// <param name="result">The result.</param>
        /// <returns>The completed task.</returns>
        public static Task<TResult> CreateCompletedTask<TResult>(TResult result)
        {
            return Task.FromResult(result);
        }

        /// <summary>
        /// Blocks until the task has completed and passes on its exception, not wrapped.
        /// </summary>
        /// <param name="task">The task.</param>
        public static void WaitSync(this Task task)
        {
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Does not wait for the task: a fault it ends with is traced under the label.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="label">The label of the trace, naming where the task was started.</param>
        public static void WaitNot(this Task task, string label)
        {
            task.ContinueWith(
                x => LantavoTracer.TraceException(x.Exception, "Task not waited for failed: {0}", label),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        #endregion // Methods
    }
}
