namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The errors a toner cartridge reports; several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoCartridgeErrors
    {
        /// <summary>Low level error.</summary>
        LowLevelError = 1 << 0,

        /// <summary>Invalid cartridge expired.</summary>
        InvalidCartridgeExpired = 1 << 1,

        /// <summary>No cartridge.</summary>
        NoCartridge = 1 << 2,

        /// <summary>Unable to read.</summary>
        UnableToRead = 1 << 3,

        /// <summary>Not initialized.</summary>
        NotInitialized = 1 << 4
    }
}
