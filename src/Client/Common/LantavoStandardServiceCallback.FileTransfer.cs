namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public void OnServiceFileTransferOffered(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo, bool fileMissing)
        {
            this._fileTransferController?.OnServiceFileTransferOffered(interactionId, customId, interactionCategory, fileInfo, fileMissing);
        }
    }
}
