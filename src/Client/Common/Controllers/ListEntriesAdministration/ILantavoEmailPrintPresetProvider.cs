namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Provides the entries of the kind LantavoEmailPrintPreset.
    /// </summary>
    public interface ILantavoEmailPrintPresetProvider
    {
    }
}
