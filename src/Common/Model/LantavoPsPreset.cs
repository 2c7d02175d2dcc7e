namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a PostScript preset.
    /// </summary>
    public class LantavoPsPreset
    {
    }
}
