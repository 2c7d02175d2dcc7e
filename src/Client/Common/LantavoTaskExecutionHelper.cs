namespace De.Lantavo.Client.Common {
    using System;
    using System.Threading.Tasks;
    using De.Lantavo.Common;

    /// <summary>
    /// Runs a worker on the thread pool, one run at a time: a trigger during a run makes the worker run once more afterwards.
    /// </summary>
    public class LantavoTaskExecutionHelper
    {
        #region Fields

        private readonly object _lock = new object();

        private readonly string _name;

        private Func<Task> _worker;

        private Task _running;

        private bool _pending;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoTaskExecutionHelper"/> class.
        /// </summary>
        /// <param name="name">The name, for tracing.</param>
        public LantavoTaskExecutionHelper(string name)
        {
            this._name = name;
        }

        /// <summary>
        /// Sets the worker.
        /// </summary>
        /// <param name="worker">The worker.</param>
        /// <returns>This instance.</returns>
        public LantavoTaskExecutionHelper SetWorker(Func<Task> worker)
        {
            this._worker = worker;
            return this;
        }

        /// <summary>
        /// Runs the worker, or, while it runs, once more after the current run.
        /// </summary>
        public void Trigger()
        {
            lock (this._lock)
            {
                if (this._running != null)
                {
                    this._pending = true;
                    return;
                }

                this._running = Task.Run(this.RunAsync);
            }
        }

        private async Task RunAsync()
        {
            while (true)
            {
                try
                {
                    if (this._worker != null)
                    {
                        await this._worker();
                    }
                }
                catch (Exception ex)
                {
                    LantavoTracer.TraceException(ex, "The worker of {0} failed.", this._name);
                }

                lock (this._lock)
                {
                    if (!this._pending)
                    {
                        this._running = null;
                        return;
                    }

                    this._pending = false;
                }
            }
        }
    }
}
