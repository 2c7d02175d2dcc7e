namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a print quality preset.
    /// </summary>
    public class LantavoPrintQualityPreset
    {
    }
}
