namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoScanQualityPreset.
    /// </summary>
    public interface ILantavoScanQualityPresetProvider
    {
    }
}
