namespace De.Lantavo.Common.Model {

    /// <summary>
    /// The type of a tag.
    /// </summary>
    public enum LantavoTagType
    {
        /// <summary>The type is not known.</summary>
        Unknown,

        /// <summary>A new entry.</summary>
        New
    }
}
