namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;

    /// <summary>
    /// Collects the tile preview requests of views and sends them to the preview provider in batches.
    /// </summary>
    public interface ILantavoTilePreviewRequestManager
    {
        /// <summary>
        /// Is raised when the requests of a view become busy or idle.
        /// </summary>
        event EventHandler<LantavoIsBusyChangedEventArgs> IsBusyChanged;

        /// <summary>
        /// Gets whether the requests of a view are busy; null for an unknown view.
        /// </summary>
        /// <param name="customId">The view's custom id.</param>
        /// <returns>The busy state.</returns>
        bool? IsBusy(Guid customId);

        /// <summary>
        /// Prepares the manager for a view's requests.
        /// </summary>
        /// <param name="customId">The view's custom id.</param>
        /// <param name="filterContainer">What the view previews.</param>
        /// <returns>Whether the manager accepts requests for the view.</returns>
        bool InitializeManagerFor(Guid customId, LantavoTilePreviewFilterContainer filterContainer);

        /// <summary>
        /// Queues a tile preview request of a view.
        /// </summary>
        /// <param name="fileDetail">The file.</param>
        /// <param name="pageIndex">The zero-based page index.</param>
        /// <param name="customId">The view's custom id.</param>
        /// <param name="tileWithCallback">The tile and the callback that receives its preview.</param>
        /// <param name="previewSizeWithScaling">The page's size and the size of its preview.</param>
        /// <returns>Whether the request was queued.</returns>
        bool RequestTilePreview(LantavoFileDetail fileDetail, int pageIndex, Guid customId, LantavoGffPreviewTileWithCallback tileWithCallback, LantavoPixelSizeWithScaling previewSizeWithScaling);

        /// <summary>
        /// Drops a view's requests and results.
        /// </summary>
        /// <param name="customId">The view's custom id.</param>
        void InvalidatePreviewsFor(Guid customId);
    }
}
