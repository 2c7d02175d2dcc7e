namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoFontEntry.
    /// </summary>
    public class LantavoFontPresetController : ILantavoListEntryController<LantavoFontEntry>, ILantavoFontPresetProvider, ILantavoListEntryProvider<LantavoFontEntry>
    {
    }
}
