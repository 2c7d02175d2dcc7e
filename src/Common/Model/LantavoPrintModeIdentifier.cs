namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// Identifies a print mode by its tag.
    /// </summary>
    [DataContract]
    public class LantavoPrintModeIdentifier
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id of the tag.
        /// </summary>
        [DataMember]
        public int TagId { get; set; }

        /// <summary>
        /// Gets or sets the type of the tag.
        /// </summary>
        [DataMember]
        public LantavoTagType TagType { get; set; }

        #endregion // Properties
    }
}
