namespace De.Lantavo.Common.Model {

    /// <summary>
    /// The number of bits of anti-aliasing the PostScript engine uses.
    /// </summary>
    public enum LantavoPsAlphaBits
    {
        /// <summary>No anti-aliasing.</summary>
        One = 1,

        /// <summary>Two bits of anti-aliasing.</summary>
        Two = 2,

        /// <summary>Four bits of anti-aliasing.</summary>
        Four = 4
    }
}
