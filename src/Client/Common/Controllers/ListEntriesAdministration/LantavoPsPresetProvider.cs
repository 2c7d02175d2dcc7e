namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoPsPreset.
    /// </summary>
    public class LantavoPsPresetProvider : ILantavoPsPresetProvider
    {
    }
}
