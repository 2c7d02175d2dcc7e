namespace De.Lantavo.Client.Common {
    using System;
    using System.Runtime.CompilerServices;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using De.Lantavo.Common;
    using De.Lantavo.ServiceInterface;

    /// <summary>
    /// Runs the calls of the controllers on the channel that the connection controller set after log on.
    /// </summary>
    public class LantavoStandardCommunicationContext : ILantavoCommunicationContext
    {
        #region ILantavoCommunicationContext Members

        /// <inheritdoc />
        public ILantavoService Service { get; set; }

        /// <inheritdoc />
        public void Execute(Action<ILantavoService> action, string callText, [CallerMemberName] string callerName = null)
        {
            this.Execute<object>(service =>
            {
                action(service);
                return null;
            }, callText, callerName);
        }

        /// <inheritdoc />
        public TResult Execute<TResult>(Func<ILantavoService, TResult> func, string callText, [CallerMemberName] string callerName = null)
        {
            // Read once, so a log off on another thread cannot swap the channel during the call.
            var service = this.Service;
            if (service == null)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat("Not logged on: {0} was not sent (from {1}).", callText, callerName));
            }

            LantavoTracer.TraceDebug("{0}: {1}", callerName, callText);
            try
            {
                return func(service);
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex, "{0}: {1} failed.", callerName, callText);
                if (ex is CommunicationException || ex is TimeoutException)
                {
                    // The channel is of no more use. Aborting it closes it, which tells the connection controller
                    // that the connection is lost (Mono does not fault the channel of a server that went away).
                    ((ICommunicationObject)service).Abort();
                }

                throw;
            }
        }

        /// <inheritdoc />
        public Task<TResult> ExecuteAsync<TResult>(Func<ILantavoService, TResult> func, string callText, [CallerMemberName] string callerName = null)
        {
            return Task.Run(() => this.Execute(func, callText, callerName));
        }

        #endregion
    }
}
