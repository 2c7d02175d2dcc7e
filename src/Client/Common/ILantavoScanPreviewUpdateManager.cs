namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common;

    /// <summary>
    /// Updates the scan preview.
    /// </summary>
    public interface ILantavoScanPreviewUpdateManager
    {
        /// <summary>
        /// Makes the scan preview from new image data and sets the size of the scanned document.
        /// </summary>
        /// <param name="imageData">The image data, row after row.</param>
        /// <param name="imageHeight">The number of rows.</param>
        /// <param name="currentPreviewInfo">The description of the image data.</param>
        void UpdatePreview(byte[] imageData, uint imageHeight, LantavoPreviewInfoResponse currentPreviewInfo);
    }
}
