namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoFoldingPreset.
    /// </summary>
    public interface ILantavoFoldingPresetProvider
    {
    }
}
