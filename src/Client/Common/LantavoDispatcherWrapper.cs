namespace De.Lantavo.Client.Common {
    using System;
    using System.Threading.Tasks;
    using System.Windows.Threading;
    using De.Lantavo.Common;

    /// <summary>
    /// An <see cref="Dispatcher"/> wrapper that runs callbacks on the underlying dispatcher.
    /// </summary>
    public sealed class LantavoDispatcherWrapper : ILantavoDispatcher {
        /// <summary>
        /// Every callback is queued on this one dispatcher, so callers always run on the thread
        /// that owns it, whichever thread they call from.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoDispatcherWrapper"/> class based on the current dispatcher.
        /// </summary>
        public LantavoDispatcherWrapper() : this(Dispatcher.CurrentDispatcher) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoDispatcherWrapper"/> class.
        /// </summary>
        public LantavoDispatcherWrapper(Dispatcher dispatcher) {
            if (dispatcher == null) {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => dispatcher));
            }

            _dispatcher = dispatcher;
        }

        public Dispatcher Dispatcher => _dispatcher;

        /// <inheritdoc />
        public Task RunAsync(bool isLowPriority, Action callback) {
            // A null callback does nothing and yields a completed task rather than throwing.
            if (callback != null) {
                // Background priority runs after input and rendering work, so low-priority
                // callbacks don't stall the UI.
                DispatcherPriority priority = (isLowPriority ? DispatcherPriority.Background : DispatcherPriority.Normal);
                return _dispatcher.InvokeAsync(callback, priority).Task;
            }
            return LantavoTaskExtensions.CreateCompletedTask();
        }

        /// <inheritdoc />
        public Task RunAsync(bool isLowPriority, Func<Task> callback) {
            if (callback != null) {
                DispatcherOperation<Task> dispatcherOperation = _dispatcher.InvokeAsync(callback, isLowPriority ? DispatcherPriority.Background : DispatcherPriority.Normal);
                // Unwrap makes the returned task finish when the inner task finishes, not merely
                // when the callback has returned that task.
                return dispatcherOperation.Task.Unwrap();
            }
            return LantavoTaskExtensions.CreateCompletedTask();
        }

        /// <inheritdoc />
        public Task<TResult> RunAsync<TResult>(bool isLowPriority, Func<TResult> callback) {
            if (callback != null) {
                DispatcherPriority priority = (isLowPriority ? DispatcherPriority.Background : DispatcherPriority.Normal);
                return _dispatcher.InvokeAsync(callback, priority).Task;
            }
            // With no callback the result is default(TResult), e.g. null for reference types or 0
            // for int.
            return LantavoTaskExtensions.CreateCompletedTask<TResult>(default(TResult));
        }

        /// <inheritdoc />
        public Task<TResult> RunAsync<TResult>(bool isLowPriority, Func<Task<TResult>> callback) {
            if (callback != null) {
                DispatcherOperation<Task<TResult>> dispatcherOperation = _dispatcher.InvokeAsync(callback, isLowPriority ? DispatcherPriority.Background : DispatcherPriority.Normal);
                // Without Unwrap the caller would get a Task<Task<TResult>> that completes before
                // the inner work ends.
                return dispatcherOperation.Task.Unwrap();
            }
            return LantavoTaskExtensions.CreateCompletedTask<TResult>(default(TResult));
        }
    }
}
