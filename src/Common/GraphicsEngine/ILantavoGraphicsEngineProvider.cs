namespace De.Lantavo.GraphicsEngine {
    using System;
    using System.Collections.Generic;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// A renderer on the client that makes page and tile previews from a job file's source.
    /// </summary>
    public interface ILantavoGraphicsEngineProvider
    {
        /// <summary>
        /// Tells whether the renderer can make previews of the file here.
        /// </summary>
        /// <param name="fileDetail">The file.</param>
        /// <returns>True when the renderer can preview the file.</returns>
        bool CanDoPreviewInClient(LantavoFileDetail fileDetail);

        /// <summary>
        /// Starts rendering a page preview into <paramref name="previewPath"/>.
        /// </summary>
        /// <param name="customId">The request id, by which the request is cancelled.</param>
        /// <param name="fileDetail">The file.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="previewPath">The PNG file to write.</param>
        /// <param name="standardPreviewSize">The size of the preview.</param>
        /// <param name="finished">Called once with whether the preview was written.</param>
        void CreatePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, string previewPath, LantavoStandardPreviewSize standardPreviewSize, Action<bool> finished);

        /// <summary>
        /// Starts rendering tiles of a page preview, each into its tile's output file.
        /// </summary>
        /// <param name="customId">The request id, by which the request is cancelled.</param>
        /// <param name="fileDetail">The file.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="tiles">The tiles.</param>
        /// <param name="previewSizeWithScaling">The page's size and the size of its preview.</param>
        /// <param name="filterContainer">What the view previews.</param>
        /// <param name="finished">Called once for all tiles with whether they were written.</param>
        /// <exception cref="InvalidOperationException">The rendering could not start.</exception>
        void CreateTilePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, IEnumerable<LantavoGffPreviewTile> tiles,
                               LantavoPixelSizeWithScaling previewSizeWithScaling, LantavoTilePreviewFilterContainer filterContainer, Action<bool> finished);

        /// <summary>
        /// Cancels the requests of these ids; unknown ids are ignored.
        /// </summary>
        /// <param name="requestIds">The request ids.</param>
        void CancelPreviewCreation(IEnumerable<Guid> requestIds);
    }
}
