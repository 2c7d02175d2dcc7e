namespace De.Lantavo.Common {
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A source of session salts that changes its actual salt from time to time and keeps the
    /// salts that are still current.
    /// </summary>
    public interface ILantavoChangingSessionSalt
    {
        /// <summary>
        /// Gets the lock that is held while the salts change.
        /// </summary>
        object SessionSaltLock { get; }

        /// <summary>
        /// Gets the current salts, the actual one first.
        /// </summary>
        IEnumerable<byte[]> SessionSalts { get; }

        /// <summary>
        /// Occurs after the salts have changed.
        /// </summary>
        event EventHandler<EventArgs> SessionSaltChanged;

        /// <summary>
        /// Gets the actual salt.
        /// </summary>
        /// <returns>The actual salt.</returns>
        byte[] GetActualSalt();

        /// <summary>
        /// Stops changing the salts; the actual salt stays the final one.
        /// </summary>
        void FinalSalt();
    }
}
