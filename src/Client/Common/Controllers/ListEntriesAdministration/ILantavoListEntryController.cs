namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Administers the list entries of one kind.
    /// </summary>
    public interface ILantavoListEntryController<T>
    {
    }
}
