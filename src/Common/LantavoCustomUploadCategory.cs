namespace De.Lantavo.Common {
    /// <summary>
    /// The kind of files uploaded into a mailbox.
    /// </summary>
    public enum LantavoCustomUploadCategory
    {
        /// <summary>
        /// Documents, stored as they are.
        /// </summary>
        Document,
    }
}
