namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Administers the entries of the kind LantavoScanQualityPreset.
    /// </summary>
    public class LantavoScanQualityPresetController : ILantavoListEntryController<LantavoScanQualityPreset>, ILantavoScanQualityPresetProvider
    {
    }
}
