namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common;

    /// <summary>
    /// Hands the changes that the server reports to the executors registered for them.
    /// </summary>
    public interface ILantavoChangesManager
    {
        /// <summary>
        /// Registers an executor that is triggered whenever the given change is reported.
        /// </summary>
        /// <param name="changes">The kind of change.</param>
        /// <param name="executor">The executor.</param>
        void Register(LantavoChanges changes, LantavoTaskExecutionHelper executor);

        /// <summary>
        /// Reports a change: triggers every executor registered for it.
        /// </summary>
        /// <param name="changes">The kind of change.</param>
        void ReportChanges(LantavoChanges changes);
    }
}
