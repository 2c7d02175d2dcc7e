namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The steps a job file passes through while it is prepared; in this order.
    /// </summary>
    public enum LantavoPreparationStatuses
    {
        /// <summary>Added to the job item, not yet sent.</summary>
        NotPrepared,

        /// <summary>Sent to the server, which detects its pages.</summary>
        Uploading,

        /// <summary>The job pages are built from the detected pages.</summary>
        Prepared,

        /// <summary>Ready for submission.</summary>
        Ready,

        /// <summary>The detection has finished and the file changes no more.</summary>
        FinishedDetection,

        /// <summary>Left out of the job: the file could not be read or is of an unknown type.</summary>
        Excluded
    }
}
