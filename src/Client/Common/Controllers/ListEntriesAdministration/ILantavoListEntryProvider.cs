namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the list entries of one kind.
    /// </summary>
    public interface ILantavoListEntryProvider<T>
    {
    }
}
