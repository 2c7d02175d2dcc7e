namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of an HP-GL preset.
    /// </summary>
    public class LantavoHpglPreset
    {
    }
}
