namespace De.Lantavo.Exceptions {
    using System;

    /// <summary>
    /// A file-system path is malformed, too long or not supported. The inner exception carries the .NET cause.
    /// </summary>
    [Serializable]
    public class LantavoPathException : Exception
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoPathException class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The cause.</param>
        public LantavoPathException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion // Constructor
    }
}
