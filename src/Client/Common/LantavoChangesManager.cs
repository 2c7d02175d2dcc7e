namespace De.Lantavo.Client.Common {
    using System.Collections.Generic;
    using System.Linq;
    using De.Lantavo.Common;

    /// <summary>
    /// Hands the changes that the server reports to the executors registered for them.
    /// </summary>
    public class LantavoChangesManager : ILantavoChangesManager
    {
        #region Fields

        private readonly object _lock = new object();

        private readonly Dictionary<LantavoChanges, List<LantavoTaskExecutionHelper>> _executors = new Dictionary<LantavoChanges, List<LantavoTaskExecutionHelper>>();

        #endregion

        #region ILantavoChangesManager Members

        /// <inheritdoc />
        public void Register(LantavoChanges changes, LantavoTaskExecutionHelper executor)
        {
            lock (this._lock)
            {
                if (!this._executors.TryGetValue(changes, out var executors))
                {
                    executors = new List<LantavoTaskExecutionHelper>();
                    this._executors.Add(changes, executors);
                }

                executors.Add(executor);
            }
        }

        /// <inheritdoc />
        public void ReportChanges(LantavoChanges changes)
        {
            LantavoTracer.TraceInfo("Changes reported: {0}", changes);
            List<LantavoTaskExecutionHelper> executors;
            lock (this._lock)
            {
                executors = this._executors.TryGetValue(changes, out var registered) ? registered.ToList() : new List<LantavoTaskExecutionHelper>();
            }

            foreach (var executor in executors)
            {
                executor.Trigger();
            }
        }

        #endregion
    }
}
