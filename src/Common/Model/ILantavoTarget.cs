namespace De.Lantavo.Common.Model {
    /// <summary>
    /// A printer that jobs can be sent to.
    /// </summary>
    public interface ILantavoTarget
    {
        /// <summary>
        /// Gets the id of the target.
        /// </summary>
        long Id { get; }

        /// <summary>
        /// Gets the name shown for the target.
        /// </summary>
        string DisplayName { get; }
    }
}
