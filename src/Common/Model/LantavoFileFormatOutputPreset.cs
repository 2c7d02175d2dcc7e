namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a file format output preset.
    /// </summary>
    public class LantavoFileFormatOutputPreset
    {
    }
}
