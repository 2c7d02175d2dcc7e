namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The type of a file as the server detects it from its content.
    /// </summary>
    public enum LantavoFileType
    {
        /// <summary>Not a type the server can read.</summary>
        Unknown,

        /// <summary>A PNG image.</summary>
        Png,

        /// <summary>A JPEG image.</summary>
        Jpeg
    }
}
