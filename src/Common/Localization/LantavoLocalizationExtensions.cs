namespace De.Lantavo.Common.Localization {
    using System;
    using System.Collections.Generic;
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

        /// <summary>
        /// Adds the localized message of an open api code, e.g. "Error E12"; nothing for code 0.
        /// </summary>
        /// <param name="culture">The culture.</param>
        /// <param name="messages">The messages to add to.</param>
        /// <param name="code">The open api code; 0 means none.</param>
        /// <param name="codeType">The code letter: E error, U door open, J paper jam.</param>
        /// <param name="isWarning">true when the code reports a warning rather than an error.</param>
        /// <param name="statusKey">The key of a status text put in front of the message, or null.</param>
        public static void AddLocalizedOpenApiCodeMessage(this CultureInfo culture, ICollection<string> messages, long code, char codeType, bool isWarning = false, string statusKey = null)
        {
            if (code == 0)
            {
                return;
            }

            var message = string.Format(culture, culture.GetLocalizedStringForKey(isWarning ? "_EditorString_OpenApiWarning" : "_EditorString_OpenApiError"), codeType, code);
            if (statusKey != null)
            {
                message = string.Format(culture, "{0}: {1}", culture.GetLocalizedStringForKey(statusKey), message);
            }

            messages.Add(message);
        }

        #endregion // Methods
    }
}
