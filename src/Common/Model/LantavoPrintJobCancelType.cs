namespace De.Lantavo.Common.Model {

    /// <summary>
    /// How the processing of a print job is interrupted.
    /// </summary>
    public enum LantavoPrintJobCancelType
    {
        /// <summary>The job is canceled on request.</summary>
        Cancel,

        /// <summary>The job is aborted because of an error.</summary>
        Abort
    }
}
