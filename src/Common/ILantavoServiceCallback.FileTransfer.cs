namespace De.Lantavo.Common {
    using System;
    using System.ServiceModel;
    using De.Lantavo.Common.FileSystem;

    /// <summary>
    /// The callbacks through which the server sends a file to the client.
    /// </summary>
    public partial interface ILantavoServiceCallback
    {
        /// <summary>
        /// Starts sending a file.
        /// </summary>
        /// <param name="interactionId">The id of this transfer.</param>
        /// <param name="customId">The custom id of the request.</param>
        /// <param name="interactionCategory">The category of the request.</param>
        /// <param name="fileInfo">The file.</param>
        /// <returns>true if the client takes the file; false ends the transfer.</returns>
        [OperationContract]
        bool OnServiceFileTransferStarted(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo);

        /// <summary>
        /// Sends the next part of the file's content.
        /// </summary>
        /// <param name="interactionId">The id of the transfer.</param>
        /// <param name="data">The part, at most 16000 bytes.</param>
        [OperationContract]
        void OnServiceFileTransferData(Guid interactionId, byte[] data);

        /// <summary>
        /// Ends sending a file.
        /// </summary>
        /// <param name="interactionId">The id of the transfer.</param>
        /// <param name="canceled">true if the file was not sent completely.</param>
        [OperationContract]
        void OnServiceFileTransferFinished(Guid interactionId, bool canceled);
    }
}
