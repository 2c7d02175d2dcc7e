namespace De.Lantavo.Common.Model {
    /// <summary>
    /// How the server handles a submitted job.
    /// </summary>
    public enum LantavoSubmissionMode
    {
        /// <summary>The server keeps the job without printing it.</summary>
        SubmitOnly,

        /// <summary>The server queues the job for printing.</summary>
        Queued,

        /// <summary>The server prints the job at once.</summary>
        SubmitImmediate
    }
}
