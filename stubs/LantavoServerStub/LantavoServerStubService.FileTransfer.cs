namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.ServiceInterface;

    public partial class LantavoServerStubService
    {
        /// <summary>The largest part of a file sent at once; below the default array quota (16384) of the bindings.</summary>
        private const int TransferChunkSize = 16000;

        public void ServiceRequestFileTransfer(Guid? customId, LantavoInteractionCategory interactionCategory, IEnumerable<string> fingerprints, bool reportMissingFiles)
        {
            var callback = OperationContext.Current.GetCallbackChannel<ILantavoServiceCallback>();
            foreach (var fingerprint in fingerprints.ToList())
            {
                this.Files.TryGetValue(fingerprint, out var file);
                if (file == null && !reportMissingFiles)
                {
                    this.Log("no file {0} to offer", fingerprint);
                    continue;
                }

                try
                {
                    var fileInfo = new LantavoTransferFileInfo(file?.FileName, file?.Content.Length ?? 0, file?.Received, fingerprint);
                    callback.OnServiceFileTransferOffered(Guid.NewGuid(), customId, interactionCategory, fileInfo, file == null);
                    this.Log(file == null ? "offered the {0} file {1} as missing" : "offered the {0} file {1} ({2})", interactionCategory, fingerprint, file?.FileName);
                }
                catch (Exception ex)
                {
                    this.Log("offering the file {0} failed: {1}", fingerprint, ex.Message);
                }
            }
        }

        public byte[] ServiceGetFileData(string fingerprint, long offset, int count)
        {
            if (!this.Files.TryGetValue(fingerprint, out var file))
            {
                return null;
            }

            var length = (int)Math.Max(0, Math.Min(Math.Min(count, TransferChunkSize), file.Content.Length - offset));
            return new ArraySegment<byte>(file.Content, (int)Math.Min(offset, file.Content.Length), length).ToArray();
        }
    }
}
