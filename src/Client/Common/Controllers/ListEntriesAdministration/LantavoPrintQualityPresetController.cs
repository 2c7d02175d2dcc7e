namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoPrintQualityPreset.
    /// </summary>
    public class LantavoPrintQualityPresetController : ILantavoListEntryController<LantavoPrintQualityPreset>, ILantavoPrintQualityPresetProvider
    {
    }
}
