namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The activities a scanner reports; several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoScannerActivity
    {
        /// <summary>Scanning.</summary>
        Scanning = 1 << 0,

        /// <summary>Copying.</summary>
        Copying = 1 << 1
    }
}
