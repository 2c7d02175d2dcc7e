namespace De.Lantavo.Client.Common.Controllers.ListEntriesAdministration {
    /// <summary>
    /// Administers the stamp presets.
    /// </summary>
    public interface ILantavoStampPresetController
    {
    }
}
