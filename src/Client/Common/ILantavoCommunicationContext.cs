namespace De.Lantavo.Client.Common {
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using De.Lantavo.ServiceInterface;

    /// <summary>
    /// Runs calls of the controllers on the channel to the server.
    /// </summary>
    public interface ILantavoCommunicationContext
    {
        /// <summary>
        /// Gets or sets the channel to the server; null while the client is not logged on. Set by the connection controller.
        /// </summary>
        ILantavoService Service { get; set; }

        /// <summary>
        /// Runs the call synchronously. Throws <see cref="InvalidOperationException"/> when not connected, and passes on the
        /// call's exceptions (e.g. <see cref="TimeoutException"/>).
        /// </summary>
        /// <param name="action">The call.</param>
        /// <param name="callText">The call as text, for tracing.</param>
        /// <param name="callerName">The calling member, for tracing.</param>
        void Execute(Action<ILantavoService> action, string callText, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Runs the call synchronously and returns its result, as <see cref="Execute(Action{ILantavoService},string,string)"/>.
        /// </summary>
        TResult Execute<TResult>(Func<ILantavoService, TResult> func, string callText, [CallerMemberName] string callerName = null);

        /// <summary>
        /// Runs the call on the thread pool, as <see cref="Execute{TResult}"/>.
        /// </summary>
        Task<TResult> ExecuteAsync<TResult>(Func<ILantavoService, TResult> func, string callText, [CallerMemberName] string callerName = null);
    }
}
