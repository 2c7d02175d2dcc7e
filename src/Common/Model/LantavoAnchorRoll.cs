namespace De.Lantavo.Common.Model {
    /// <summary>
    /// Where a job file is anchored on a roll medium.
    /// </summary>
    public enum LantavoAnchorRoll
    {
        /// <summary>Not specified.</summary>
        NotSpecified,

        /// <summary>At the position set by hand.</summary>
        Manually
    }
}
