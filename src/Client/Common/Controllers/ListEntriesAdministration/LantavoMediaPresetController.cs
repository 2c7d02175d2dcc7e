namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoMediaPreset.
    /// </summary>
    public class LantavoMediaPresetController : ILantavoListEntryController<LantavoMediaPreset>
    {
    }
}
