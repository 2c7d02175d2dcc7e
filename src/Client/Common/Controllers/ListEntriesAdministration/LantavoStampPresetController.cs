namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoStampPreset.
    /// </summary>
    public class LantavoStampPresetController : ILantavoListEntryController<LantavoStampPreset>, ILantavoStampPresetProvider, ILantavoStampPresetController
    {
    }
}
