namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoHpglPreset.
    /// </summary>
    public class LantavoHpglPresetController : ILantavoListEntryController<LantavoHpglPreset>, ILantavoHpglPresetProvider
    {
    }
}
