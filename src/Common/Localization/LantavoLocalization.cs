namespace De.Lantavo.Common.Localization {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The current localization culture and the texts of the library.
    /// </summary>
    public static class LantavoLocalization
    {
        #region Properties

        /// <summary>
        /// Gets the current localization culture: the UI culture of the calling thread.
        /// </summary>
        public static LantavoLocalizationCulture CurrentCulture
        {
            get { return new LantavoLocalizationCulture(CultureInfo.CurrentUICulture); }
        }

        /// <summary>
        /// Gets the library's texts.
        /// </summary>
        internal static ResourceManager Texts { get; } =
            new ResourceManager("De.Lantavo.Common.Localization.LantavoTexts", typeof(LantavoLocalization).Assembly);

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Formats a text with the current localization culture.
        /// </summary>
        /// <param name="format">The composite format string.</param>
        /// <param name="args">The format arguments.</param>
        /// <returns>The formatted text.</returns>
        public static string Format(string format, params object[] args)
        {
            return string.Format(CurrentCulture.Culture, format, args);
        }

        #endregion // Methods
    }
}
