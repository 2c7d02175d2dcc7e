namespace De.Lantavo.Common.Model {
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A medium of a target with the print modes it offers.
    /// </summary>
    [DataContract]
    public class LantavoMediaInfoSubset
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the medium.
        /// </summary>
        [DataMember]
        public LantavoMediaInfoIdentifier Identifier { get; set; }

        /// <summary>
        /// Gets or sets the type of the medium.
        /// </summary>
        [DataMember]
        public LantavoMediaType MediaType { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the medium.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the print modes of the medium.
        /// </summary>
        [DataMember]
        public List<LantavoPrintModeSubset> PrintModeSubsets { get; set; }

        #endregion // Properties
    }
}
