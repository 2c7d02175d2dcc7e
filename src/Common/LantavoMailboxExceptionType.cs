namespace De.Lantavo.Common {
    /// <summary>
    /// The kind of a failed mailbox request.
    /// </summary>
    public enum LantavoMailboxExceptionType
    {
        /// <summary>
        /// Any other failure.
        /// </summary>
        Unknown,

        /// <summary>
        /// The path is too long.
        /// </summary>
        PathTooLong,

        /// <summary>
        /// The folder does not exist.
        /// </summary>
        FolderNotFound,

        /// <summary>
        /// Access to the folder was denied.
        /// </summary>
        AccessDenied,

        /// <summary>
        /// The mailbox needs a sign-in first.
        /// </summary>
        AuthenticationNeeded,
    }
}
