namespace De.Lantavo.Common.Model {

    /// <summary>
    /// The options of the PostScript engine, shared by the whole process.
    /// </summary>
    public static class LantavoPsSetting
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether binding of procedure names is suppressed until they are run.
        /// </summary>
        public static bool SuppressDelayBind { get; set; }

        /// <summary>
        /// Gets or sets the mode of the minimum line width (0: the device's default).
        /// </summary>
        public static int MinimumLineWidthMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether text is aligned to whole pixels.
        /// </summary>
        public static bool AlignToPixels { get; set; }

        /// <summary>
        /// Gets or sets the anti-aliasing of graphics.
        /// </summary>
        public static LantavoPsAlphaBits GraphicsAlphaBits { get; set; } = LantavoPsAlphaBits.One;

        /// <summary>
        /// Gets or sets the anti-aliasing of text.
        /// </summary>
        public static LantavoPsAlphaBits TextAlphaBits { get; set; } = LantavoPsAlphaBits.One;

        #endregion // Properties
    }
}
