namespace De.Lantavo.Common.Model {
    /// <summary>
    /// The colour space of the data of a page.
    /// </summary>
    public enum LantavoColorSpace
    {
        /// <summary>RGB.</summary>
        RGB,

        /// <summary>BGR.</summary>
        BGR,

        /// <summary>CMYK.</summary>
        CMYK,

        /// <summary>YMCK.</summary>
        YMCK,

        /// <summary>CIE XYZ.</summary>
        XYZ,

        /// <summary>Monochrome, minimum is white.</summary>
        Monochrome1,

        /// <summary>Monochrome, minimum is black.</summary>
        Monochrome2,

        /// <summary>Monochrome with a palette.</summary>
        Monochrome3,

        /// <summary>RGB primary colours.</summary>
        RgbPrimaryColour,

        /// <summary>RGB primary colours through a palette.</summary>
        RgbPrimaryIndexedColour
    }
}
