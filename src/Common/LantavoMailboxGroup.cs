namespace De.Lantavo.Common {
    /// <summary>
    /// The group of a mailbox.
    /// </summary>
    public enum LantavoMailboxGroup
    {
        /// <summary>
        /// Local mailboxes, folders of this machine such as removable drives. Its value is the mailbox
        /// type id that local mailboxes carry.
        /// </summary>
        Local = -1,

        /// <summary>
        /// A storage place of the device, kept by the server.
        /// </summary>
        DeviceAccount = 0,

        /// <summary>
        /// A website or mail service that the server sends to.
        /// </summary>
        Website = 1,
    }
}
