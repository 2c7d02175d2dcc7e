namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoHotFolderPreset.
    /// </summary>
    public interface ILantavoHotFolderPresetProvider
    {
    }
}
