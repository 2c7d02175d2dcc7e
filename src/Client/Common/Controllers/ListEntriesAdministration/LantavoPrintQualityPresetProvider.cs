namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoPrintQualityPreset.
    /// </summary>
    public class LantavoPrintQualityPresetProvider : ILantavoPrintQualityPresetProvider
    {
    }
}
