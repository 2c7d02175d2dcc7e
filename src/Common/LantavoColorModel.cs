namespace De.Lantavo.Common {

    /// <summary>
    /// The colour model of scanned image data.
    /// </summary>
    public enum LantavoColorModel
    {
        /// <summary>One byte of gray per pixel.</summary>
        GrayScale,

        /// <summary>Three bytes (red, green, blue) per pixel.</summary>
        RGB
    }
}
