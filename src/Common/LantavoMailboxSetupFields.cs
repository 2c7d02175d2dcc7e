namespace De.Lantavo.Common {
    /// <summary>
    /// The fields a new mailbox of a type must be given.
    /// </summary>
    [System.Flags]
    public enum LantavoMailboxSetupFields
    {
        /// <summary>
        /// No field.
        /// </summary>
        None = 0,

        /// <summary>
        /// The naming schema of its files.
        /// </summary>
        NamingScheme = 1,
    }
}
