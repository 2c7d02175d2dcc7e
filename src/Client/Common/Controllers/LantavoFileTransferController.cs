namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Exceptions;

    /// <summary>
    /// Requests files from the server and hands each file the server offers to the download acceptor of
    /// its interaction category: print jobs to the print set controller, thumbnails to the mailbox
    /// controller, requested files and source downloads to the job transfer manager, previews to the
    /// acceptor the preview side registers.
    /// </summary>
    public class LantavoFileTransferController : LantavoController, ILantavoFileTransferController
    {
        #region Fields

        private readonly ConcurrentDictionary<LantavoInteractionCategory, ILantavoDownloadAcceptor> _downloadAcceptors = new ConcurrentDictionary<LantavoInteractionCategory, ILantavoDownloadAcceptor>();

        /// <summary>
        /// The size of the parts a file is fetched in; below the default array quota (16384) of the bindings.
        /// </summary>
        private const int DownloadChunkSize = 16000;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoFileTransferController"/> class and registers the
        /// given controllers as download acceptors; each may be null.
        /// </summary>
        /// <param name="communicationContext">The communication context.</param>
        /// <param name="printSetController">The acceptor of print jobs.</param>
        /// <param name="mailboxController">The acceptor of thumbnails.</param>
        /// <param name="jobTransferManager">The acceptor of requested files and source downloads; it gets this controller.</param>
        public LantavoFileTransferController(ILantavoCommunicationContext communicationContext, ILantavoPrintSetController printSetController,
            ILantavoMailboxController mailboxController, ILantavoJobTransferManager jobTransferManager)
            : base(communicationContext)
        {
            RegisterDownloadAcceptor(LantavoInteractionCategory.PrintJob, printSetController);
            RegisterDownloadAcceptor(LantavoInteractionCategory.Thumbnail, mailboxController as ILantavoDownloadAcceptor);
            RegisterDownloadAcceptor(LantavoInteractionCategory.RequestFileDownload, jobTransferManager as ILantavoDownloadAcceptor);
            RegisterDownloadAcceptor(LantavoInteractionCategory.DownloadAndInstall, jobTransferManager as ILantavoDownloadAcceptor);
            jobTransferManager?.RegisterFileTransferController(this);
            FinalizeConstructor(null);
        }

        #endregion // Constructor

        #region ILantavoFileTransferController

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public void RequestFileUpload(Guid? customId, LantavoInteractionCategory interactionCategory, IEnumerable<string> fingerprints, bool distinctOnly, bool reportMissingFiles)
        {
            if (fingerprints == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => fingerprints));
            }

            var requested = (distinctOnly ? fingerprints.Distinct() : fingerprints).ToList();
            if (requested.Count > 0)
            {
                CommunicationContext.Execute(service => service.ServiceRequestFileTransfer(customId, interactionCategory, requested, reportMissingFiles),
                    "service.ServiceRequestFileTransfer(customId, interactionCategory, requested, reportMissingFiles)");
            }
        }

        /// <inheritdoc />
        public void RegisterDownloadAcceptor(LantavoInteractionCategory interactionCategory, ILantavoDownloadAcceptor downloadAcceptor)
        {
            if (downloadAcceptor != null)
            {
                _downloadAcceptors[interactionCategory] = downloadAcceptor;
            }
        }

        /// <inheritdoc />
        public void OnServiceFileTransferOffered(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo, bool fileMissing)
        {
            // The content is fetched from the server, which cannot be done on the thread of a callback.
            Task.Run(() => Download(interactionId, customId, interactionCategory, fileInfo, fileMissing));
        }

        #endregion // ILantavoFileTransferController

        #region Methods

        [LantavoTraceEntryExit]
        private void Download(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo, bool fileMissing)
        {
            // A category without acceptor goes to this controller's own unhandled answer.
            ILantavoDownloadAcceptor acceptor;
            if (!_downloadAcceptors.TryGetValue(interactionCategory, out acceptor))
            {
                acceptor = this;
            }

            // Item2 of the answer belongs to the acceptor; only the path is used here. No path declines the file.
            string path = acceptor.GetDownloadPath(interactionId, customId, interactionCategory, fileInfo)?.Item1;
            if (path == null)
            {
                return;
            }

            bool canceled = fileMissing;
            try
            {
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    for (long offset = 0; !canceled && offset < fileInfo.Size; offset = stream.Length)
                    {
                        var data = CommunicationContext.Execute(service => service.ServiceGetFileData(fileInfo.Fingerprint, offset, DownloadChunkSize),
                            "service.ServiceGetFileData(fileInfo.Fingerprint, offset, DownloadChunkSize)");
                        canceled = data == null || data.Length == 0;
                        stream.Write(data ?? new byte[0], 0, data?.Length ?? 0);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException || ex is CommunicationException || ex is TimeoutException)
            {
                LantavoTracer.TraceException(ex, "The download of {0} to {1} failed.", fileInfo.Fingerprint, path);
                canceled = true;
            }

            if (canceled)
            {
                // A canceled download leaves no partial file behind.
                try
                {
                    LantavoNewTools.SecureOrNormalDeleteFile(path, false);
                }
                catch (LantavoOperationFailedException ex)
                {
                    LantavoTracer.TraceExceptionMessageAndType(ex.InnerException ?? ex);
                }
            }

            acceptor.InformDownloadFinished(interactionId, customId, interactionCategory, canceled, canceled ? null : path);
        }

        #endregion // Methods
    }
}
