namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// The settings of a scan to a file in a mailbox.
    /// </summary>
    [DataContract]
    public class LantavoScanSetting
    {
        #region Properties

        /// <summary>Gets or sets the id of the mailbox the file is stored in.</summary>
        [DataMember]
        public int FileMailboxId { get; set; }

        /// <summary>Gets or sets the folder in the mailbox.</summary>
        [DataMember]
        public string FileDestinationFolder { get; set; }

        /// <summary>Gets or sets the file name without extension.</summary>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>Gets or sets a value indicating whether a taken name is replaced by a numbered one.</summary>
        [DataMember]
        public bool DoIncrementFileName { get; set; }

        /// <summary>Gets or sets the file format.</summary>
        [DataMember]
        public LantavoFileFormatOutputSetting FileFormatOutputSetting { get; set; }

        #endregion
    }
}
