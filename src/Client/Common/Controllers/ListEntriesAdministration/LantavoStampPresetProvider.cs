namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoStampPreset.
    /// </summary>
    public class LantavoStampPresetProvider : ILantavoStampPresetProvider
    {
    }
}
