namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a stamp preset.
    /// </summary>
    public class LantavoStampPreset
    {
    }
}
