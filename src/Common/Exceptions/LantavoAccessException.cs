namespace De.Lantavo.Exceptions {
    using System;

    /// <summary>
    /// Access to a file-system object was denied. The inner exception carries the .NET cause.
    /// </summary>
    [Serializable]
    public class LantavoAccessException : Exception
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoAccessException class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The cause.</param>
        public LantavoAccessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion // Constructor
    }
}
