namespace De.Lantavo.Common.Model {

    /// <summary>
    /// A list entry that can be private to the user who owns it.
    /// </summary>
    public interface ILantavoListEntry
    {
        /// <summary>
        /// Gets a value indicating whether only the owner may see the entry.
        /// </summary>
        bool IsPrivate { get; }

        /// <summary>
        /// Gets the id of the owning user; 0 means no authenticated user.
        /// </summary>
        int UserId { get; }
    }
}
