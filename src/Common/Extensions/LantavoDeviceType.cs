namespace De.Lantavo.Common.Extensions {
    /// <summary>
    /// The kind of storage a mailbox module, which extends the mailboxes to a storage of this
    /// machine, works on.
    /// </summary>
    public enum LantavoDeviceType
    {
        /// <summary>
        /// A folder of the local file system.
        /// </summary>
        FileSystem
    }
}
