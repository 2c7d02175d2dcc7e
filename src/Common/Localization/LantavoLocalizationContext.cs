namespace De.Lantavo.Common.Localization {

    /// <summary>
    /// The grammatical context a localized text is used in.
    /// </summary>
    public enum LantavoLocalizationContext
    {
        /// <summary>No particular context.</summary>
        None,

        /// <summary>The text is the base form of a noun.</summary>
        BaseNoun
    }
}
