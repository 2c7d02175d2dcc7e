namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.ServiceInterface;

    public partial class LantavoServerStubService
    {
        /// <summary>The size of the parts a file is sent in; below the default array quota (16384) of the bindings.</summary>
        private const int TransferChunkSize = 16000;

        public void ServiceRequestFileTransfer(Guid? customId, LantavoInteractionCategory interactionCategory, IEnumerable<string> fingerprints, bool reportMissingFiles)
        {
            var callback = GetCallingClient();
            var requested = fingerprints.ToList();
            Task.Run(() =>
            {
                foreach (var fingerprint in requested)
                {
                    this.SendFile(callback, customId, interactionCategory, fingerprint, reportMissingFiles);
                }
            });
        }

        private void SendFile(ILantavoServiceCallback callback, Guid? customId, LantavoInteractionCategory interactionCategory, string fingerprint, bool reportMissingFiles)
        {
            this.Files.TryGetValue(fingerprint, out var file);
            if (file == null && !reportMissingFiles)
            {
                this.Log("no file {0} to send", fingerprint);
                return;
            }

            this.SendContent(callback, customId, interactionCategory, new LantavoTransferFileInfo(file?.FileName, file?.Content.Length ?? 0, file?.Received, fingerprint),
                file?.Content, fingerprint);
        }

        /// <summary>
        /// Sends the content in parts through the file-transfer callbacks; without content the transfer is reported as canceled.
        /// </summary>
        private void SendContent(ILantavoServiceCallback callback, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo, byte[] content, string name)
        {
            var interactionId = Guid.NewGuid();
            try
            {
                if (!callback.OnServiceFileTransferStarted(interactionId, customId, interactionCategory, fileInfo))
                {
                    this.Log("the client declined the {0} file {1}", interactionCategory, name);
                    return;
                }

                for (int offset = 0; content != null && offset < content.Length; offset += TransferChunkSize)
                {
                    callback.OnServiceFileTransferData(interactionId, new ArraySegment<byte>(content, offset, Math.Min(TransferChunkSize, content.Length - offset)).ToArray());
                }

                callback.OnServiceFileTransferFinished(interactionId, content == null);
                this.Log(content == null ? "no file {1} to send ({0}), reported as canceled" : "sent the {0} file {1}", interactionCategory, name);
            }
            catch (Exception ex)
            {
                this.Log("sending the file {0} failed: {1}", name, ex.Message);
            }
        }
    }
}
