namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The colour mode of a page.
    /// </summary>
    public enum LantavoColorMode
    {
        /// <summary>Not specified.</summary>
        NotSpecified,

        /// <summary>Grey or black and white.</summary>
        Monochrome,

        /// <summary>Coloured.</summary>
        Color,

        /// <summary>Coloured and monochrome parts.</summary>
        Mixed
    }
}
