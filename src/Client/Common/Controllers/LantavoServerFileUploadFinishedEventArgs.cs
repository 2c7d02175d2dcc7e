namespace De.Lantavo.Client.Common.Controllers {
    using System;

    /// <summary>
    /// Tells that the server finished storing files uploaded into a mailbox.
    /// </summary>
    public class LantavoServerFileUploadFinishedEventArgs : EventArgs
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="LantavoServerFileUploadFinishedEventArgs"/> class.</summary>
        /// <param name="requestId">The id of the upload.</param>
        /// <param name="success">True when the files were stored.</param>
        public LantavoServerFileUploadFinishedEventArgs(Guid requestId, bool success)
        {
            RequestId = requestId;
            Success = success;
        }

        #endregion

        #region Properties

        /// <summary>Gets the id of the upload.</summary>
        public Guid RequestId { get; private set; }

        /// <summary>Gets a value indicating whether the files were stored.</summary>
        public bool Success { get; private set; }

        #endregion
    }
}
