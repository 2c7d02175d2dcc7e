namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoEmailPrintPreset.
    /// </summary>
    public class LantavoEmailPrintPresetController : ILantavoListEntryController<LantavoEmailPrintPreset>, ILantavoEmailPrintPresetProvider
    {
    }
}
