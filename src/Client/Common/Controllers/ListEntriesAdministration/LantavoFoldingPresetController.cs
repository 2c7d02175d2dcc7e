namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoFoldingPreset.
    /// </summary>
    public class LantavoFoldingPresetController : ILantavoListEntryController<LantavoFoldingPreset>, ILantavoFoldingPresetProvider
    {
    }
}
