namespace De.Lantavo.Common {
    using System;

    /// <summary>
    /// Creates and checks session tokens over the current session salts.
    /// </summary>
    public interface ILantavoSessionProvider
    {
        /// <summary>
        /// Creates the token of a secret for the actual session salt.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <returns>The token; null when the actual salt is not among the current salts.</returns>
        byte[] CreateActualSessionToken(byte[] secret);

        /// <summary>
        /// Checks a session token against a known salt, or against every current salt when
        /// <paramref name="sessionSalt"/> is null; then the salt that matched is returned in it.
        /// </summary>
        /// <param name="sessionToken">The token to check.</param>
        /// <param name="secret">The secret.</param>
        /// <param name="sessionSalt">The known salt, or null.</param>
        /// <returns>true when the token matches a current salt.</returns>
        bool CheckSessionToken(byte[] sessionToken, byte[] secret, ref byte[] sessionSalt);

        /// <summary>
        /// Occurs after the session salt has changed.
        /// </summary>
        event EventHandler<EventArgs> SessionSaltChanged;
    }
}
