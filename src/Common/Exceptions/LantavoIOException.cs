namespace De.Lantavo.Exceptions {
    using System;

    /// <summary>
    /// A file-system object could not be read, for example because it is missing. The inner exception carries the .NET cause.
    /// </summary>
    [Serializable]
    public class LantavoIOException : Exception
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoIOException class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The cause.</param>
        public LantavoIOException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion // Constructor
    }
}
