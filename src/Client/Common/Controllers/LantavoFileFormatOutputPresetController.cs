namespace De.Lantavo.Client.Common.Controllers {
    using De.Lantavo.Client.Common.Controllers.ListEntriesAdministration;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Controller for the file format output presets.
    /// </summary>
    public class LantavoFileFormatOutputPresetController : ILantavoFileFormatOutputPresetController, ILantavoListEntryProvider<LantavoFileFormatOutputPreset>
    {
    }
}
