namespace De.Lantavo.Common.Model {
    using System.Runtime.Serialization;

    /// <summary>
    /// A size in pixels.
    /// </summary>
    [DataContract]
    public struct LantavoPixelSize
    {
        #region Constructors

        /// <summary>
        /// Creates a size of <paramref name="width"/> by <paramref name="height"/> pixels.
        /// </summary>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        public LantavoPixelSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the width in pixels.
        /// </summary>
        [DataMember]
        public int Width { get; private set; }

        /// <summary>
        /// Gets the height in pixels.
        /// </summary>
        [DataMember]
        public int Height { get; private set; }

        /// <summary>
        /// Gets the number of pixels.
        /// </summary>
        public long Area
        {
            get { return (long)Width * Height; }
        }

        #endregion // Properties
    }
}
