namespace De.Lantavo.Client.Common {
    using System;
    using System.Collections.Generic;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;

    /// <summary>
    /// Provides the previews of job files. Requests return at once; the callbacks run later.
    /// </summary>
    public interface ILantavoPreviewProvider
    {
        /// <summary>
        /// Gets the path of the placeholder image of a size, or null for Undefined.
        /// </summary>
        /// <param name="standardPreviewSize">The size.</param>
        /// <returns>The PNG's path.</returns>
        string GetDefaultPreviewPath(LantavoStandardPreviewSize standardPreviewSize);

        /// <summary>
        /// Gets the path of the image shown for a failed preview of a size, or null for Undefined.
        /// </summary>
        /// <param name="standardPreviewSize">The size.</param>
        /// <returns>The PNG's path.</returns>
        string GetErrorPreviewPath(LantavoStandardPreviewSize standardPreviewSize);

        /// <summary>
        /// Requests a page preview of a standard size.
        /// </summary>
        /// <param name="fileDetail">The file.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="standardPreviewSize">The size.</param>
        /// <param name="previewCallback">Receives the preview's path; only called on success.</param>
        void RequestPreview(LantavoFileDetail fileDetail, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, Action<string> previewCallback);

        /// <summary>
        /// Requests a page preview that fits into a pixel size.
        /// </summary>
        /// <param name="fileDetail">The file.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="previewSize">The size.</param>
        /// <param name="previewCallback">Receives the preview's path; only called on success.</param>
        void RequestPreview(LantavoFileDetail fileDetail, int pageIndex, LantavoPixelSize previewSize, Action<string> previewCallback);

        /// <summary>
        /// Cancels the page previews requested for these files.
        /// </summary>
        /// <param name="fileIdentifiers">The files' fingerprints.</param>
        void CancelPreviewRequest(IEnumerable<string> fileIdentifiers);

        /// <summary>
        /// Requests tiles of a page preview.
        /// </summary>
        /// <param name="fileDetail">The file.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="tilesWithCallbacks">The tiles; each callback receives its tile's path and whether it was made.</param>
        /// <param name="previewSizeWithScaling">The page's size and the size of its preview.</param>
        /// <param name="filterContainer">What the view previews.</param>
        void RequestTilePreview(LantavoFileDetail fileDetail, int pageIndex, IEnumerable<LantavoGffPreviewTileWithCallback> tilesWithCallbacks,
                                LantavoPixelSizeWithScaling previewSizeWithScaling, LantavoTilePreviewFilterContainer filterContainer);

        /// <summary>
        /// Cancels the tile previews requested for these files.
        /// </summary>
        /// <param name="fileIdentifiers">The files' fingerprints.</param>
        void CancelTilePreviewRequest(IEnumerable<string> fileIdentifiers);
    }
}
