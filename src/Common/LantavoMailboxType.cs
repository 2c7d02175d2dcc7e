namespace De.Lantavo.Common {
    using System.Runtime.Serialization;

    /// <summary>
    /// A mailbox type (module) of the server, from which new mailboxes are made.
    /// </summary>
    [DataContract]
    public class LantavoMailboxType
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id of the type; the mailboxes made from it carry it as their type id.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the type.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the fields a new mailbox of this type must be given.
        /// </summary>
        [DataMember]
        public LantavoMailboxSetupFields RequiredFields { get; set; }

        #endregion
    }
}
