namespace De.Lantavo.GraphicsEngine {
    using System.Drawing;

    /// <summary>
    /// A tile of a page preview: an area of the preview and the file its image is written to.
    /// </summary>
    public class LantavoGffPreviewTile
    {
        #region Constructors

        /// <summary>
        /// Creates a tile.
        /// </summary>
        /// <param name="rectangle">The tile's area in pixels of the preview.</param>
        /// <param name="scaling">The factor by which the tile's image is enlarged against the preview.</param>
        /// <param name="outputFileName">The file the tile's image is written to.</param>
        public LantavoGffPreviewTile(Rectangle rectangle, int scaling, string outputFileName)
        {
            Rectangle = rectangle;
            Scaling = scaling;
            OutputFileName = outputFileName;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the tile's area in pixels of the preview.
        /// </summary>
        public Rectangle Rectangle { get; private set; }

        /// <summary>
        /// Gets the factor by which the tile's image is enlarged against the preview: the image has
        /// <see cref="Rectangle"/>'s size times this factor.
        /// </summary>
        public int Scaling { get; private set; }

        /// <summary>
        /// Gets the file (a name or a full path) the tile's image is written to.
        /// </summary>
        public string OutputFileName { get; private set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Replaces the file the tile's image is written to.
        /// </summary>
        /// <param name="outputFileName">The new file name or path.</param>
        public void UpdateOutputFileName(string outputFileName)
        {
            OutputFileName = outputFileName;
        }

        #endregion // Methods
    }
}
