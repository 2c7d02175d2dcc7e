namespace De.Lantavo.Client.Common.Controllers {
    /// <summary>
    /// Controller for the file format output presets.
    /// </summary>
    public interface ILantavoFileFormatOutputPresetController
    {
    }
}
