namespace De.Lantavo.Common.FileSystem {
    /// <summary>
    /// The kind of storage a mailbox module works on.
    /// </summary>
    public enum LantavoDeviceType
    {
        /// <summary>
        /// A folder of the local file system.
        /// </summary>
        FileSystem
    }
}
