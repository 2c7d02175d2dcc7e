namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The activities of a finishing device; several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoFinishingDeviceActivity
    {
        /// <summary>Staple operation.</summary>
        StapleOperation = 1 << 0,

        /// <summary>Punch operation.</summary>
        PunchOperation = 1 << 1,

        /// <summary>Fold operation.</summary>
        FoldOperation = 1 << 2,

        /// <summary>Trimming operation.</summary>
        TrimmingOperation = 1 << 3,

        /// <summary>Booklet operation.</summary>
        BookletOperation = 1 << 4
    }
}
