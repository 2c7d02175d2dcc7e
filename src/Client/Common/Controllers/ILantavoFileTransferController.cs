namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Generic;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;

    /// <summary>
    /// Controller for the file transfers between server and client: the server sends a requested file
    /// through callbacks, and the controller hands it to the download acceptor of its interaction category.
    /// </summary>
    public interface ILantavoFileTransferController
    {
        /// <summary>
        /// Asks the server for the files it keeps under the given fingerprints.
        /// </summary>
        /// <param name="customId">The id handed back to the download acceptor; may be null.</param>
        /// <param name="interactionCategory">The category, which decides the download acceptor.</param>
        /// <param name="fingerprints">The fingerprints of the files.</param>
        /// <param name="distinctOnly">true to ask for each fingerprint once.</param>
        /// <param name="reportMissingFiles">true to have a file the server does not keep reported to the acceptor as a canceled download.</param>
        void RequestFileUpload(Guid? customId, LantavoInteractionCategory interactionCategory, IEnumerable<string> fingerprints, bool distinctOnly, bool reportMissingFiles);

        /// <summary>
        /// Registers the acceptor of the downloads of a category, replacing an earlier one.
        /// </summary>
        /// <param name="interactionCategory">The category.</param>
        /// <param name="downloadAcceptor">The acceptor.</param>
        void RegisterDownloadAcceptor(LantavoInteractionCategory interactionCategory, ILantavoDownloadAcceptor downloadAcceptor);

        /// <summary>
        /// Server callback: a file transfer starts; asks the acceptor for the download path.
        /// </summary>
        /// <returns>true if the file is taken.</returns>
        bool OnServiceFileTransferStarted(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo);

        /// <summary>
        /// Server callback: the next part of a file's content.
        /// </summary>
        void OnServiceFileTransferData(Guid interactionId, byte[] data);

        /// <summary>
        /// Server callback: a file transfer ends; informs the acceptor.
        /// </summary>
        void OnServiceFileTransferFinished(Guid interactionId, bool canceled);
    }
}
