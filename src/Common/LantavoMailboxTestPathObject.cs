namespace De.Lantavo.Common {
    using System.Runtime.Serialization;

    /// <summary>
    /// What a scan-to-file destination test checks: whether the file name is taken in the folder of a
    /// mailbox, and which free name the naming schema gives.
    /// </summary>
    [DataContract]
    public class LantavoMailboxTestPathObject
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="LantavoMailboxTestPathObject"/> class.</summary>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="fileDestinationFolder">The folder in the mailbox.</param>
        /// <param name="fileName">The file name without extension.</param>
        /// <param name="outputFileTypeExtension">The extension without the dot.</param>
        /// <param name="doIncrementFileName">True when a taken name is to be replaced by a numbered one.</param>
        /// <param name="namingSchema">The naming schema for numbered names.</param>
        /// <param name="namingSchemaCounter">The counter numbered names start from.</param>
        public LantavoMailboxTestPathObject(int mailboxId, string fileDestinationFolder, string fileName, string outputFileTypeExtension, bool doIncrementFileName, string namingSchema, int namingSchemaCounter)
        {
            MailboxId = mailboxId;
            FileDestinationFolder = fileDestinationFolder;
            FileName = fileName;
            OutputFileTypeExtension = outputFileTypeExtension;
            DoIncrementFileName = doIncrementFileName;
            NamingSchema = namingSchema;
            NamingSchemaCounter = namingSchemaCounter;
        }

        #endregion

        #region Properties

        /// <summary>Gets the mailbox id.</summary>
        [DataMember]
        public int MailboxId { get; private set; }

        /// <summary>Gets the folder in the mailbox.</summary>
        [DataMember]
        public string FileDestinationFolder { get; private set; }

        /// <summary>Gets the file name without extension.</summary>
        [DataMember]
        public string FileName { get; private set; }

        /// <summary>Gets the extension without the dot.</summary>
        [DataMember]
        public string OutputFileTypeExtension { get; private set; }

        /// <summary>Gets a value indicating whether a taken name is to be replaced by a numbered one.</summary>
        [DataMember]
        public bool DoIncrementFileName { get; private set; }

        /// <summary>Gets the naming schema for numbered names.</summary>
        [DataMember]
        public string NamingSchema { get; private set; }

        /// <summary>Gets the counter numbered names start from.</summary>
        [DataMember]
        public int NamingSchemaCounter { get; private set; }

        #endregion
    }
}
