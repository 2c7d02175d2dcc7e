namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoPsPreset.
    /// </summary>
    public class LantavoPsPresetController : ILantavoListEntryController<LantavoPsPreset>, ILantavoPsPresetProvider
    {
    }
}
