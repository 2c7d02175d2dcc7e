namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of an e-mail print preset.
    /// </summary>
    public class LantavoEmailPrintPreset
    {
    }
}
