namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// A print mode offered for a medium.
    /// </summary>
    [DataContract]
    public class LantavoPrintModeSubset
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the print mode.
        /// </summary>
        [DataMember]
        public LantavoPrintModeIdentifier Identifier { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the print mode.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        #endregion // Properties
    }
}
