namespace De.Lantavo.Common.Model {
    /// <summary>
    /// How a job file is scaled.
    /// </summary>
    public enum LantavoScaleBy
    {
        /// <summary>Not specified.</summary>
        NotSpecified,

        /// <summary>By a factor.</summary>
        ScaleByPercent
    }
}
