namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a media preset.
    /// </summary>
    public class LantavoMediaPreset
    {
    }
}
