namespace De.Lantavo.Common {
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using De.Lantavo.Common.FileSystem;

    /// <summary>
    /// The server's answer to a mailbox request.
    /// </summary>
    [DataContract]
    public class LantavoMailboxResponse
    {
        #region Properties

        /// <summary>Gets or sets the type of the request answered.</summary>
        [DataMember]
        public LantavoMailboxRequestType RequestType { get; set; }

        /// <summary>Gets or sets the mailbox id.</summary>
        [DataMember]
        public int MailboxId { get; set; }

        /// <summary>Gets or sets the root or parent asked for.</summary>
        [DataMember]
        public LantavoMailboxObject MailboxObject { get; set; }

        /// <summary>Gets or sets the children asked for.</summary>
        [DataMember]
        public List<LantavoMailboxObject> MailboxObjects { get; set; }

        /// <summary>Gets or sets a value indicating whether the tested file name is taken.</summary>
        [DataMember]
        public bool PathExists { get; set; }

        /// <summary>Gets or sets the free path suggested for a taken name, as shown to the user.</summary>
        [DataMember]
        public string SuggestedUniqueName { get; set; }

        /// <summary>Gets or sets the path of the taken name.</summary>
        [DataMember]
        public string OriginalFilePath { get; set; }

        /// <summary>Gets or sets the naming schema the suggestion was made with.</summary>
        [DataMember]
        public string NewNamingSchema { get; set; }

        /// <summary>Gets or sets the counter of the suggestion.</summary>
        [DataMember]
        public int NewNamingSchemaCounter { get; set; }

        #endregion
    }
}
