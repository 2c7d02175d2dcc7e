namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// Identifies a medium of a target.
    /// </summary>
    [DataContract]
    public class LantavoMediaInfoIdentifier
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id of the medium.
        /// </summary>
        [DataMember]
        public long MediaId { get; set; }

        #endregion // Properties
    }
}
