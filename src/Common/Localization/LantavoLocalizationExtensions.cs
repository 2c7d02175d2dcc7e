namespace De.Lantavo.Common.Localization {
    using System;
    using System.Globalization;

    /// <summary>
    /// Localized texts for keys and enum values.
    /// </summary>
    public static class LantavoLocalizationExtensions
    {
        #region Methods

        /// <summary>
        /// Gets the localized text of a key; the key itself when it has no text.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <param name="key">The key, e.g. _EditorString_Ready.</param>
        /// <returns>The text.</returns>
        public static string GetLocalizedStringForKey(this CultureInfo culture, string key)
        {
            return LantavoLocalization.Texts.GetString(key, culture) ?? key;
        }

        /// <summary>
        /// Gets the localized text of an enum value. Its key is _{purpose}_{enum type}_{value}, followed by
        /// _{context} when a context is given and has its own text; the value's name when there is no text.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <param name="value">The enum value.</param>
        /// <param name="purpose">The purpose of the text.</param>
        /// <param name="context">The grammatical context.</param>
        /// <returns>The text.</returns>
        public static string GetLocalizedStringForEnum(this CultureInfo culture, Enum value, LantavoLocalizationPurpose purpose, LantavoLocalizationContext context = LantavoLocalizationContext.None)
        {
            var key = string.Format(CultureInfo.InvariantCulture, "_{0}_{1}_{2}", purpose, value.GetType().Name, value);
            string text = null;
            if (context != LantavoLocalizationContext.None)
            {
                text = LantavoLocalization.Texts.GetString(key + "_" + context, culture);
            }

            return text ?? LantavoLocalization.Texts.GetString(key, culture) ?? value.ToString();
        }

        #endregion // Methods
    }
}
