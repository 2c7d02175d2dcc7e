namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of an image entry.
    /// </summary>
    public class LantavoImageEntry
    {
    }
}
