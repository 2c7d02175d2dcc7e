namespace De.Lantavo.Common {
    using System;

    /// <summary>
    /// Helpers for exceptions.
    /// </summary>
    public static class LantavoExceptionExtensions
    {
        #region Methods

        /// <summary>
        /// Gets the exception's message followed by its type, e.g. "Access denied. (System.UnauthorizedAccessException)".
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <returns>The message and the type.</returns>
        public static string MessageAndType(this Exception exception)
        {
            return exception == null ? string.Empty : string.Format("{0} ({1})", exception.Message, exception.GetType().FullName);
        }

        #endregion // Methods
    }
}
