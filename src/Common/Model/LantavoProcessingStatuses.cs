namespace De.Lantavo.Common.Model {

    /// <summary>
    /// The processing status of a print job object. Done and Aborted are final.
    /// </summary>
    public enum LantavoProcessingStatuses
    {
        /// <summary>The object is being processed.</summary>
        Processing,

        /// <summary>The object is done.</summary>
        Done,

        /// <summary>The processing was aborted.</summary>
        Aborted
    }
}
