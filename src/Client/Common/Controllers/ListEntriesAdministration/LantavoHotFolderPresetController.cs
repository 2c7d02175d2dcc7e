namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoHotFolderPreset.
    /// </summary>
    public class LantavoHotFolderPresetController : ILantavoListEntryController<LantavoHotFolderPreset>, ILantavoHotFolderPresetProvider
    {
    }
}
