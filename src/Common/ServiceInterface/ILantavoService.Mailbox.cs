namespace De.Lantavo.ServiceInterface {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using De.Lantavo.Common;

    /// <summary>
    /// The mailbox operations of the server.
    /// </summary>
    public partial interface ILantavoService
    {
        /// <summary>
        /// Gets the mailboxes of the server.
        /// </summary>
        /// <returns>The mailboxes.</returns>
        [OperationContract]
        IEnumerable<LantavoMailboxInfo> ServiceGetMailboxes();

        /// <summary>
        /// Gets the mailbox types that new mailboxes can be made from.
        /// </summary>
        /// <returns>The mailbox types.</returns>
        [OperationContract]
        IEnumerable<LantavoMailboxType> ServiceGetAvailableMailboxModules();

        /// <summary>
        /// Starts a mailbox request; the answer comes through the mailbox callbacks.
        /// </summary>
        /// <param name="request">The request.</param>
        [OperationContract]
        void ServiceMailboxRequest(LantavoMailboxRequest request);

        /// <summary>
        /// Adds new mailboxes or updates existing ones, found by their id.
        /// </summary>
        /// <param name="mailboxes">The mailboxes.</param>
        [OperationContract]
        void ServiceAddUpdateMailboxes(LantavoMailboxInfo[] mailboxes);

        /// <summary>
        /// Stores files into a mailbox; the end is told through ServiceCallbackHandleServerFileUpload.
        /// </summary>
        /// <param name="requestId">The id of the upload.</param>
        /// <param name="requestedFileType">The kind of files.</param>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="path">The path of a file or a folder of files.</param>
        [OperationContract]
        void ServiceCustomFilesToMailbox(Guid requestId, LantavoCustomUploadCategory requestedFileType, int mailboxId, string path);

        /// <summary>
        /// Ends the sign-in of a mailbox request.
        /// </summary>
        /// <param name="request">The request waiting for the sign-in.</param>
        /// <param name="canceled">True when the sign-in was canceled; false when it succeeded.</param>
        [OperationContract]
        void ServiceMailboxAuthentication(LantavoMailboxRequest request, bool canceled);

        /// <summary>
        /// Hands on the authorization code of a sign-in.
        /// </summary>
        /// <param name="requestId">The id of the request waiting for the sign-in.</param>
        /// <param name="authorizationCode">The code.</param>
        [OperationContract]
        void ServiceDispatchAuthorizationCode(Guid requestId, string authorizationCode);

        /// <summary>
        /// Makes a new mailbox of a type.
        /// </summary>
        /// <param name="mailboxType">The mailbox type.</param>
        /// <returns>The new mailbox; null when the type is unknown.</returns>
        [OperationContract]
        LantavoMailboxInfo ServiceCreateMailbox(LantavoMailboxType mailboxType);

        /// <summary>
        /// Deletes the content of a mailbox.
        /// </summary>
        /// <param name="mailboxId">The mailbox id.</param>
        [OperationContract]
        void ServiceEmptyMailbox(int mailboxId);

        /// <summary>
        /// Sends the content of a mailbox as one zip file through the file transfer, with the Thumbnail
        /// category and the transfer id.
        /// </summary>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="transferId">The transfer id.</param>
        [OperationContract]
        void ServiceTransferMailbox(int mailboxId, Guid transferId);
    }
}
