namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoHpglPreset.
    /// </summary>
    public interface ILantavoHpglPresetProvider
    {
    }
}
