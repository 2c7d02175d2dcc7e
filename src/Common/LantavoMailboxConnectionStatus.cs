namespace De.Lantavo.Common {
    /// <summary>
    /// The result of the last connection check of a mailbox.
    /// </summary>
    public enum LantavoMailboxConnectionStatus
    {
        /// <summary>
        /// Not checked yet, or the result is out of date.
        /// </summary>
        NotChecked,

        /// <summary>
        /// A request is under way.
        /// </summary>
        Checking,

        /// <summary>
        /// The last request was answered.
        /// </summary>
        Connected,

        /// <summary>
        /// The last request failed.
        /// </summary>
        NotConnected,
    }
}
