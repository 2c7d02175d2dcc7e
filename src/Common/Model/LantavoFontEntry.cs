namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a font entry.
    /// </summary>
    public class LantavoFontEntry
    {
    }
}
