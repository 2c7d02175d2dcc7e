namespace De.Lantavo.Client.Common.Controllers {
    using System.Collections.ObjectModel;
    using De.Lantavo.Common;

    /// <summary>
    /// Provides the available mailboxes that the signed-in user may use, filtered by a text.
    /// </summary>
    public interface ILantavoFilteredMailboxesProvider
    {
        /// <summary>
        /// Gets the filtered mailboxes.
        /// </summary>
        ObservableCollection<LantavoMailboxInfo> FilteredMailboxes { get; }

        /// <summary>
        /// Gets or sets the text the mailbox names must contain.
        /// </summary>
        string MailboxFilter { get; set; }
    }
}
