namespace De.Lantavo.GraphicsEngine {
    using System;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// The pixel size of a page and the ratio by which it is shrunk to the size of its preview.
    /// </summary>
    public class LantavoPixelSizeWithScaling
    {
        #region Constructors

        /// <summary>
        /// Creates the size of a preview of a page of <paramref name="originalPixelSize"/>.
        /// </summary>
        /// <param name="originalPixelSize">The pixel size of the page.</param>
        /// <param name="originalSizeToTargetSizeRatio">The page's size divided by the preview's size.</param>
        public LantavoPixelSizeWithScaling(LantavoPixelSize originalPixelSize, double originalSizeToTargetSizeRatio)
        {
            OriginalPixelSize = originalPixelSize;
            OriginalSizeToTargetSizeRatio = originalSizeToTargetSizeRatio;
            TargetSize = new LantavoPixelSize(
                Math.Max(1, (int)Math.Round(originalPixelSize.Width / originalSizeToTargetSizeRatio)),
                Math.Max(1, (int)Math.Round(originalPixelSize.Height / originalSizeToTargetSizeRatio)));
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the pixel size of the page.
        /// </summary>
        public LantavoPixelSize OriginalPixelSize { get; private set; }

        /// <summary>
        /// Gets the page's size divided by the preview's size.
        /// </summary>
        public double OriginalSizeToTargetSizeRatio { get; private set; }

        /// <summary>
        /// Gets the pixel size of the preview, derived from the page's size and the ratio.
        /// </summary>
        public LantavoPixelSize TargetSize { get; private set; }

        #endregion // Properties
    }
}
