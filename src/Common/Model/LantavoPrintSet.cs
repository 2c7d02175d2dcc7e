namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// A set of print jobs that the server offers to the clients.
    /// </summary>
    [DataContract]
    public class LantavoPrintSet
    {
        /// <summary>
        /// Gets or sets the print set's id.
        /// </summary>
        [DataMember]
        public long PrintSetId { get; set; }

        /// <summary>
        /// Gets or sets the print set's name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
    }
}
