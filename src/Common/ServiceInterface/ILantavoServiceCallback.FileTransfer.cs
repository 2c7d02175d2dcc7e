namespace De.Lantavo.ServiceInterface {
    using System;
    using System.ServiceModel;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;

    /// <summary>
    /// The callback through which the server offers a requested file to the client.
    /// </summary>
    public partial interface ILantavoServiceCallback
    {
        /// <summary>
        /// Offers a file requested through ServiceRequestFileTransfer; the client fetches its content with
        /// ServiceGetFileData. One-way: a callback with an answer would wait for ever under Mono.
        /// </summary>
        /// <param name="interactionId">The id of this transfer.</param>
        /// <param name="customId">The custom id of the request.</param>
        /// <param name="interactionCategory">The category of the request.</param>
        /// <param name="fileInfo">The file; its fingerprint is the requested one.</param>
        /// <param name="fileMissing">true if the server does not keep the file, so the transfer ends canceled.</param>
        [OperationContract(IsOneWay = true)]
        void OnServiceFileTransferOffered(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo, bool fileMissing);
    }
}
