namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The colour space that colour management uses for a job file.
    /// </summary>
    public enum LantavoColorManagementColorSpace
    {
        /// <summary>Not specified.</summary>
        NotSpecified,

        /// <summary>CMYK.</summary>
        CMYK,

        /// <summary>RGB.</summary>
        RGB,

        /// <summary>Monochrome.</summary>
        Monochrome,

        /// <summary>Colour.</summary>
        Color
    }
}
