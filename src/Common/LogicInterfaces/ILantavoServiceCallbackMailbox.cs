namespace De.Lantavo.Common.LogicInterfaces {
    using System;

    /// <summary>
    /// The mailbox callbacks of the server, which the mailbox controller handles.
    /// </summary>
    public interface ILantavoServiceCallbackMailbox
    {
        /// <summary>
        /// Handles the answer to a mailbox request.
        /// </summary>
        /// <param name="requestId">The id of the request.</param>
        /// <param name="mailboxResponse">The answer.</param>
        void ServiceCallbackHandleMailboxResponseMailboxObjects(Guid requestId, LantavoMailboxResponse mailboxResponse);

        /// <summary>
        /// Handles the failure of a mailbox request.
        /// </summary>
        /// <param name="requestId">The id of the request.</param>
        /// <param name="mailboxError">The failure.</param>
        void ServiceCallbackHandleMailboxResponseError(Guid requestId, LantavoMailboxException mailboxError);

        /// <summary>
        /// Handles a mailbox that needs a sign-in before it answers a request.
        /// </summary>
        /// <param name="request">The request waiting for the sign-in.</param>
        /// <param name="url">The address of the sign-in page.</param>
        void ServiceCallbackHandleMailboxAuthenticationNeeded(LantavoMailboxRequest request, Uri url);

        /// <summary>
        /// Handles the end of an upload of files into a mailbox.
        /// </summary>
        /// <param name="requestId">The id of the upload.</param>
        /// <param name="successful">True when the files were stored.</param>
        void ServiceCallbackHandleServerFileUpload(Guid requestId, bool successful);
    }
}
