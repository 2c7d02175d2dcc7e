namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public bool OnServiceFileTransferStarted(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo)
        {
            return this._fileTransferController?.OnServiceFileTransferStarted(interactionId, customId, interactionCategory, fileInfo) ?? false;
        }

        /// <inheritdoc />
        public void OnServiceFileTransferData(Guid interactionId, byte[] data)
        {
            this._fileTransferController?.OnServiceFileTransferData(interactionId, data);
        }

        /// <inheritdoc />
        public void OnServiceFileTransferFinished(Guid interactionId, bool canceled)
        {
            this._fileTransferController?.OnServiceFileTransferFinished(interactionId, canceled);
        }
    }
}
