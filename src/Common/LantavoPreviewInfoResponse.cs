namespace De.Lantavo.Common {
    using System.Runtime.Serialization;

    /// <summary>
    /// Describes the image data of a scan preview.
    /// </summary>
    [DataContract]
    public class LantavoPreviewInfoResponse
    {
        #region Properties

        /// <summary>
        /// Gets or sets the colour model of the image data.
        /// </summary>
        [DataMember]
        public LantavoColorModel ColorModel { get; set; }

        /// <summary>
        /// Gets or sets the number of pixels per row.
        /// </summary>
        [DataMember]
        public uint SamplesPerRow { get; set; }

        /// <summary>
        /// Gets or sets the number of bytes per row, padding included.
        /// </summary>
        [DataMember]
        public uint BytesPerRow { get; set; }

        /// <summary>
        /// Gets or sets the horizontal resolution in dots per inch.
        /// </summary>
        [DataMember]
        public uint DpiX { get; set; }

        /// <summary>
        /// Gets or sets the vertical resolution in dots per inch.
        /// </summary>
        [DataMember]
        public uint DpiY { get; set; }

        #endregion // Properties
    }
}
