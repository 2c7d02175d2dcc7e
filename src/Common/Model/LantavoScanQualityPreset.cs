namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a scan quality preset.
    /// </summary>
    public class LantavoScanQualityPreset
    {
    }
}
