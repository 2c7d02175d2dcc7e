namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a scaling and placement preset.
    /// </summary>
    public class LantavoScalingPlacementPreset
    {
    }
}
