namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a folding preset.
    /// </summary>
    public class LantavoFoldingPreset
    {
    }
}
