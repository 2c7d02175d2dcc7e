namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// A printer of the server that jobs can be sent to.
    /// </summary>
    [DataContract]
    public class LantavoTarget : ILantavoTarget
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id of the target.
        /// </summary>
        [DataMember]
        public long Id { get; set; }

        /// <summary>
        /// Gets or sets the name shown for the target.
        /// </summary>
        [DataMember]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the target is the printer of the host the server runs on.
        /// </summary>
        [DataMember]
        public bool IsHostPrinter { get; set; }

        #endregion // Properties
    }
}
