namespace De.Lantavo.Common.Model {
    /// <summary>
    /// How a job file is placed on the medium.
    /// </summary>
    public enum LantavoPlacementMode
    {
        /// <summary>Not specified.</summary>
        NotSpecified,

        /// <summary>At a fixed position.</summary>
        Fid
    }
}
