namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoImageEntry.
    /// </summary>
    public class LantavoImagePresetController : ILantavoListEntryController<LantavoImageEntry>, ILantavoListEntryProvider<LantavoImageEntry>
    {
    }
}
