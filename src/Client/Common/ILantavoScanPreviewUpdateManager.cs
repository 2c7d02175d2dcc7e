namespace De.Lantavo.Client.Common {
    /// <summary>
    /// Updates the scan preview.
    /// </summary>
    public interface ILantavoScanPreviewUpdateManager
    {
    }
}
