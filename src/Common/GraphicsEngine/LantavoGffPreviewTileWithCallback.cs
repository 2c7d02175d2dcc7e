namespace De.Lantavo.GraphicsEngine {
    using System;

    /// <summary>
    /// A tile together with the callback that receives its preview.
    /// </summary>
    public class LantavoGffPreviewTileWithCallback
    {
        #region Constructors

        /// <summary>
        /// Creates a tile with its callback.
        /// </summary>
        /// <param name="gffPreviewTile">The tile.</param>
        /// <param name="callback">Receives the preview's path and whether it was created.</param>
        public LantavoGffPreviewTileWithCallback(LantavoGffPreviewTile gffPreviewTile, Action<string, bool> callback)
        {
            GffPreviewTile = gffPreviewTile;
            Callback = callback;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the tile.
        /// </summary>
        public LantavoGffPreviewTile GffPreviewTile { get; private set; }

        /// <summary>
        /// Gets the callback that receives the preview's path and whether it was created.
        /// </summary>
        public Action<string, bool> Callback { get; private set; }

        #endregion // Properties
    }
}
