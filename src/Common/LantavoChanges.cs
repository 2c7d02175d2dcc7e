namespace De.Lantavo.Common {

    /// <summary>
    /// The kinds of server-side data whose change the server reports to the clients.
    /// </summary>
    public enum LantavoChanges
    {
        /// <summary>The mailboxes changed.</summary>
        Mailboxes
    }
}
