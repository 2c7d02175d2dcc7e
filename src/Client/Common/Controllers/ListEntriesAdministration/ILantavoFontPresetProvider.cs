namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoFontEntry.
    /// </summary>
    public interface ILantavoFontPresetProvider
    {
    }
}
