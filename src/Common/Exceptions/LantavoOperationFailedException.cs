namespace De.Lantavo.Exceptions {
    using System;

    /// <summary>
    /// An operation failed; the inner exception carries the cause.
    /// </summary>
    [Serializable]
    public class LantavoOperationFailedException : Exception
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the LantavoOperationFailedException class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The cause.</param>
        public LantavoOperationFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion // Constructor
    }
}
