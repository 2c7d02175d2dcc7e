namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The list entry of a hot folder preset.
    /// </summary>
    public class LantavoHotFolderPreset
    {
    }
}
