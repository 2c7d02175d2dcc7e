namespace De.Lantavo.Common {
    using System;
    using System.ServiceModel;

    /// <summary>
    /// The mailbox callbacks of the server.
    /// </summary>
    public partial interface ILantavoServiceCallback
    {
        /// <summary>
        /// Answers a mailbox request.
        /// </summary>
        /// <param name="requestId">The id of the request.</param>
        /// <param name="mailboxResponse">The answer.</param>
        [OperationContract(IsOneWay = true)]
        void ServiceCallbackHandleMailboxResponseMailboxObjects(Guid requestId, LantavoMailboxResponse mailboxResponse);

        /// <summary>
        /// Tells the failure of a mailbox request.
        /// </summary>
        /// <param name="requestId">The id of the request.</param>
        /// <param name="mailboxError">The failure.</param>
        [OperationContract(IsOneWay = true)]
        void ServiceCallbackHandleMailboxResponseError(Guid requestId, LantavoMailboxException mailboxError);

        /// <summary>
        /// Tells that a mailbox needs a sign-in before it answers a request.
        /// </summary>
        /// <param name="request">The request waiting for the sign-in.</param>
        /// <param name="url">The address of the sign-in page.</param>
        [OperationContract(IsOneWay = true)]
        void ServiceCallbackHandleMailboxAuthenticationNeeded(LantavoMailboxRequest request, Uri url);

        /// <summary>
        /// Tells the end of an upload of files into a mailbox.
        /// </summary>
        /// <param name="requestId">The id of the upload.</param>
        /// <param name="successful">True when the files were stored.</param>
        [OperationContract(IsOneWay = true)]
        void ServiceCallbackHandleServerFileUpload(Guid requestId, bool successful);
    }
}
