namespace De.Lantavo.Common {
    /// <summary>
    /// The kind of a mailbox request.
    /// </summary>
    public enum LantavoMailboxRequestType
    {
        /// <summary>
        /// Asks for the mailbox's root.
        /// </summary>
        GetRoot,

        /// <summary>
        /// Asks for the parent of a folder.
        /// </summary>
        GetParent,

        /// <summary>
        /// Asks for the files and folders in a folder.
        /// </summary>
        GetChildren,

        /// <summary>
        /// Checks that the mailbox can be reached.
        /// </summary>
        TestMailboxConnection,

        /// <summary>
        /// Hands on the result of a sign-in.
        /// </summary>
        SetAuthenticationResult,

        /// <summary>
        /// Checks whether a file name is taken and suggests a free one.
        /// </summary>
        TestPath,
    }
}
