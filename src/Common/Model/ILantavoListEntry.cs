namespace De.Lantavo.Common.Model {
    /// <summary>
    /// An entry of a list that may belong to one user only.
    /// </summary>
    public interface ILantavoListEntry
    {
        /// <summary>
        /// Gets a value indicating whether only its owner may use the entry.
        /// </summary>
        bool IsPrivate { get; }

        /// <summary>
        /// Gets the id of the owner; 0 for none.
        /// </summary>
        int UserId { get; }
    }
}
