namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoColorProfile.
    /// </summary>
    public interface ILantavoColorProfileProvider
    {
    }
}
