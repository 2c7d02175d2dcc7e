namespace De.Lantavo.Common.Localization {
    using System.Globalization;

    /// <summary>
    /// The culture that localized texts are taken from.
    /// </summary>
    public class LantavoLocalizationCulture
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoLocalizationCulture class.
        /// </summary>
        /// <param name="culture">The culture.</param>
        public LantavoLocalizationCulture(CultureInfo culture)
        {
            Culture = culture;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the culture.
        /// </summary>
        public CultureInfo Culture { get; }

        #endregion // Properties
    }
}
