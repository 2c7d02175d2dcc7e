namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The standard sizes of a page preview. The names are part of the preview file names.
    /// </summary>
    [DataContract]
    public enum LantavoStandardPreviewSize
    {
        /// <summary>No standard size; a pixel size is given instead.</summary>
        [EnumMember]
        Undefined,

        /// <summary>A small preview.</summary>
        [EnumMember]
        Small,

        /// <summary>A middle-sized preview.</summary>
        [EnumMember]
        Middle,

        /// <summary>A large preview.</summary>
        [EnumMember]
        Large
    }
}
