namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoColorProfile.
    /// </summary>
    public class LantavoColorProfileController : ILantavoListEntryController<LantavoColorProfile>, ILantavoColorProfileProvider
    {
    }
}
