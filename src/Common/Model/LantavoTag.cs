namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// A tag that marks entries, e.g. a medium or a print mode.
    /// </summary>
    [DataContract]
    public class LantavoTag
    {
        #region Properties

        /// <summary>
        /// Gets or sets the tag id.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the tag.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tag is shown.
        /// </summary>
        [DataMember]
        public bool IsVisible { get; set; }

        /// <summary>
        /// Gets or sets the tag type.
        /// </summary>
        [DataMember]
        public LantavoTagType TagType { get; set; }

        #endregion // Properties
    }
}
