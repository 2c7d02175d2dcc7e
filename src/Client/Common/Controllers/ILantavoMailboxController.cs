namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.LogicInterfaces;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Controller for the mailboxes.
    /// </summary>
    public interface ILantavoMailboxController : ILantavoController, ILantavoDownloadAcceptor, ILantavoServiceCallbackMailbox
    {
        /// <summary>Gets all mailboxes: the server's and the local ones, in sort order.</summary>
        ObservableCollection<LantavoMailboxInfo> AllMailboxes { get; }

        /// <summary>Gets the visible and active mailboxes, in sort order.</summary>
        ObservableCollection<LantavoMailboxInfo> AvailableMailboxes { get; }

        /// <summary>Gets the mailbox types of the server that new mailboxes can be made from.</summary>
        ObservableCollection<LantavoMailboxType> AvailableMailboxModules { get; }

        /// <summary>Raised when the server finished storing files uploaded into a mailbox.</summary>
        event EventHandler<LantavoServerFileUploadFinishedEventArgs> ServerFileUploadFinished;

        /// <summary>Sends a new or changed mailbox to the server; local mailboxes are not sent.</summary>
        /// <param name="mailbox">The mailbox.</param>
        void AddOrUpdateListEntry(LantavoMailboxInfo mailbox);

        /// <summary>Has the server store files into a mailbox.</summary>
        /// <param name="requestId">The id of the upload.</param>
        /// <param name="requestedFileType">The kind of files.</param>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="path">The path of the files.</param>
        void CustomFilesToMailbox(Guid requestId, LantavoCustomUploadCategory requestedFileType, int mailboxId, string path);

        /// <summary>Asks for the root of a mailbox; the answer goes to the callback.</summary>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="updateCallback">Gets the root, or the failure.</param>
        void GetRootObjectForMailboxRoot(int mailboxId, Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException> updateCallback);

        /// <summary>Asks for the children of a folder; the answer goes to the callback.</summary>
        /// <param name="parent">The folder.</param>
        /// <param name="updateCallback">Gets the children, or the failure.</param>
        void GetChildrenForMailboxObject(LantavoMailboxObject parent, Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException> updateCallback);

        /// <summary>Tells the server that the sign-in of a request has ended.</summary>
        /// <param name="requestIdForFinishAuthentication">The id of the request.</param>
        /// <param name="canceled">True when the user canceled the sign-in.</param>
        void FinishMailboxAuthenticationNeeded(Guid requestIdForFinishAuthentication, bool canceled);

        /// <summary>Hands the authorization code of a sign-in to the server.</summary>
        /// <param name="requestID">The id of the request.</param>
        /// <param name="authorizationCode">The code.</param>
        void DispatchAuthorizationCode(Guid requestID, string authorizationCode);

        /// <summary>Tells the server that the sign-in of a request succeeded.</summary>
        /// <param name="requestID">The id of the request.</param>
        void DispatchAuthorizationCompleted(Guid requestID);

        /// <summary>Has the server make a new mailbox of a type, with the default name and naming schema.</summary>
        /// <param name="mailboxType">The mailbox type.</param>
        /// <returns>The new mailbox; null when the server made none.</returns>
        LantavoMailboxInfo CreateNewMailbox(LantavoMailboxType mailboxType);

        /// <summary>Has the server delete the content of a mailbox.</summary>
        /// <param name="mailboxId">The mailbox id.</param>
        void EmptyMailbox(int mailboxId);

        /// <summary>Has the server send the content of a mailbox, as one file, to a target file.</summary>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="targetFile">The target file.</param>
        void TransferMailbox(int mailboxId, ILantavoFileInfo targetFile);

        /// <summary>Shows a folder in the view of a helper.</summary>
        /// <param name="mailboxKey">The key of the helper.</param>
        /// <param name="directory">The folder.</param>
        void SetCurrentDirectory(Guid mailboxKey, LantavoMailboxObject directory);

        /// <summary>Shows the parent of a folder in the view of a helper.</summary>
        /// <param name="mailboxKey">The key of the helper.</param>
        /// <param name="directory">The folder.</param>
        void SetCurrentDirectoryToParent(Guid mailboxKey, LantavoMailboxObject directory);

        /// <summary>Shows the root of a mailbox in the view of a helper.</summary>
        /// <param name="mailboxKey">The key of the helper.</param>
        /// <param name="mailbox">The mailbox.</param>
        void SetCurrentDirectoryToRoot(Guid mailboxKey, LantavoMailboxInfo mailbox);

        /// <summary>Checks that a mailbox can be reached.</summary>
        /// <param name="mailboxHelperKey">The key of the helper.</param>
        /// <param name="mailboxId">The mailbox id.</param>
        void TestMailboxConnection(Guid mailboxHelperKey, int mailboxId);

        /// <summary>Tests the destination of a scan to a file; the result goes to the helper.</summary>
        /// <param name="mailboxKey">The key of the helper.</param>
        /// <param name="scanSetting">The scan setting.</param>
        /// <param name="currentNamingSchema">The naming schema.</param>
        /// <param name="namingSchemaCounter">The counter.</param>
        void TestScanToFileDestinationPath(Guid mailboxKey, LantavoScanSetting scanSetting, string currentNamingSchema, int namingSchemaCounter);

        /// <summary>Gets the helper of a key, creating it on first use.</summary>
        /// <param name="mailboxKey">The key.</param>
        /// <returns>The helper.</returns>
        LantavoMailboxHelper GetMailboxHelper(Guid mailboxKey);

        /// <summary>Removes the helper of a key.</summary>
        /// <param name="mailboxKey">The key.</param>
        /// <returns>True when there was one.</returns>
        bool RemoveMailboxHelper(Guid mailboxKey);

        /// <summary>Gets the helper holding a children collection.</summary>
        /// <param name="childrenObject">The children collection.</param>
        /// <returns>The helper; null when none holds it.</returns>
        LantavoMailboxHelper GetMailboxHelperByChildrenObject(object childrenObject);

        /// <summary>Gets the key of the helper holding a children collection.</summary>
        /// <param name="childrenObject">The children collection.</param>
        /// <returns>The key; Guid.Empty when none holds it.</returns>
        Guid GetMailboxKeyByChildrenObject(object childrenObject);

        /// <summary>Gets the key of a helper.</summary>
        /// <param name="mailboxHelper">The helper.</param>
        /// <returns>The key; Guid.Empty when it is unknown.</returns>
        Guid GetMailboxKeyByMailboxHelper(object mailboxHelper);

        /// <summary>Marks the connection state of a mailbox as not checked.</summary>
        /// <param name="mailboxId">The mailbox id.</param>
        void InvalidateLastValidState(int mailboxId);
    }
}
