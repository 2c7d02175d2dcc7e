namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Generic;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;

    /// <summary>
    /// Asks the server for previews. A preview the server makes arrives as a Preview download whose
    /// custom id is the request id.
    /// </summary>
    public interface ILantavoPreviewProxy
    {
        /// <summary>
        /// Asks the server for a page preview of a standard size.
        /// </summary>
        /// <param name="fileHashCode">The file's fingerprint.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="standardPreviewSize">The size.</param>
        /// <param name="customId">The request id.</param>
        /// <returns>True when the server makes the preview; false when it is not available.</returns>
        bool RequestPreviewTransfer(string fileHashCode, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, Guid customId);

        /// <summary>
        /// Asks the server for a page preview that fits into a pixel size.
        /// </summary>
        /// <param name="fileHashCode">The file's fingerprint.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="previewSize">The size.</param>
        /// <param name="customId">The request id.</param>
        /// <returns>True when the server makes the preview; false when it is not available.</returns>
        bool RequestPreviewTransfer(string fileHashCode, int pageIndex, LantavoPixelSize previewSize, Guid customId);

        /// <summary>
        /// Asks for tiles of a page preview.
        /// </summary>
        /// <param name="fileHashCode">The file's fingerprint.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="tiles">The tiles.</param>
        /// <param name="previewSizeWithScaling">The page's size and the size of its preview.</param>
        /// <param name="customId">The request id.</param>
        /// <param name="filterContainer">What the view previews.</param>
        /// <returns>True when the tiles are made; false when they are not available.</returns>
        bool RequestTilePreviewTransfer(string fileHashCode, int pageIndex, IEnumerable<LantavoGffPreviewTile> tiles,
                                        LantavoPixelSizeWithScaling previewSizeWithScaling, Guid customId, LantavoTilePreviewFilterContainer filterContainer);

        /// <summary>
        /// Cancels the server's work on these requests.
        /// </summary>
        /// <param name="requestIds">The request ids.</param>
        void CancelPreviewCreation(IEnumerable<Guid> requestIds);
    }
}
