namespace De.Lantavo.Common.Localization {

    /// <summary>
    /// What a localized text is used for; it selects the group of texts.
    /// </summary>
    public enum LantavoLocalizationPurpose
    {
        /// <summary>A text for general use.</summary>
        Generic,

        /// <summary>A text shown in an editor or a status display.</summary>
        EditorString
    }
}
