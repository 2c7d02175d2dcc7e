namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The tag types of print modes, as values of <see cref="LantavoTagType"/>.
    /// </summary>
    public static class LantavoPrintModeTagType
    {
        #region Constants

        /// <summary>
        /// The tag type of a print mode that has no print-mode tag.
        /// </summary>
        public const LantavoTagType HasNoPrintModeTag = LantavoTagType.Unknown;

        #endregion // Constants
    }
}
