namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Exceptions;

    /// <summary>
    /// Requests files from the server and hands each file the server sends to the download acceptor of
    /// its interaction category: print jobs to the print set controller, thumbnails to the mailbox
    /// controller, requested files and source downloads to the job transfer manager, previews to the
    /// acceptor the preview side registers.
    /// </summary>
    public class LantavoFileTransferController : LantavoController, ILantavoFileTransferController
    {
        #region Fields

        private readonly ConcurrentDictionary<LantavoInteractionCategory, ILantavoDownloadAcceptor> _downloadAcceptors = new ConcurrentDictionary<LantavoInteractionCategory, ILantavoDownloadAcceptor>();

        private readonly ConcurrentDictionary<Guid, LantavoFileTransfer> _transfers = new ConcurrentDictionary<Guid, LantavoFileTransfer>();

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
            RegisterDownloadAcceptor(LantavoInteractionCategory.Thumbnail, mailboxController);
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
        [LantavoTraceEntryExit]
        public bool OnServiceFileTransferStarted(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, LantavoTransferFileInfo fileInfo)
        {
            // A category without acceptor goes to this controller's own unhandled answer.
            ILantavoDownloadAcceptor acceptor;
            if (!_downloadAcceptors.TryGetValue(interactionCategory, out acceptor))
            {
                acceptor = this;
            }

            // Item2 of the answer belongs to the acceptor; only the path is used here.
            string path = acceptor.GetDownloadPath(interactionId, customId, interactionCategory, fileInfo)?.Item1;
            if (path == null)
            {
                return false;
            }

            var transfer = new LantavoFileTransfer(acceptor, customId, interactionCategory, path);
            try
            {
                File.Create(path).Dispose();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                LantavoTracer.TraceException(ex, "Cannot write the download {0}.", path);
                Finish(interactionId, transfer, true);
                return false;
            }

            _transfers[interactionId] = transfer;
            return true;
        }

        /// <inheritdoc />
        public void OnServiceFileTransferData(Guid interactionId, byte[] data)
        {
            LantavoFileTransfer transfer;
            if (!_transfers.TryGetValue(interactionId, out transfer) || transfer.Failed)
            {
                return;
            }

            try
            {
                using (var stream = new FileStream(transfer.Path, FileMode.Append, FileAccess.Write))
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The acceptor learns of it as a canceled download when the transfer ends.
                LantavoTracer.TraceException(ex, "Cannot write the download {0}.", transfer.Path);
                transfer.Failed = true;
            }
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public void OnServiceFileTransferFinished(Guid interactionId, bool canceled)
        {
            LantavoFileTransfer transfer;
            if (_transfers.TryRemove(interactionId, out transfer))
            {
                Finish(interactionId, transfer, canceled || transfer.Failed);
            }
            else
            {
                LantavoTracer.TraceWarning("No file transfer {0} is running.", interactionId);
            }
        }

        #endregion // ILantavoFileTransferController

        #region Methods

        private static void Finish(Guid interactionId, LantavoFileTransfer transfer, bool canceled)
        {
            if (canceled)
            {
                // A canceled download leaves no partial file behind.
                try
                {
                    LantavoNewTools.SecureOrNormalDeleteFile(transfer.Path, false);
                }
                catch (LantavoOperationFailedException ex)
                {
                    LantavoTracer.TraceExceptionMessageAndType(ex.InnerException ?? ex);
                }
            }

            transfer.Acceptor.InformDownloadFinished(interactionId, transfer.CustomId, transfer.InteractionCategory, canceled, canceled ? null : transfer.Path);
        }

        #endregion // Methods

        /// <summary>
        /// A running file transfer.
        /// </summary>
        private sealed class LantavoFileTransfer
        {
            public LantavoFileTransfer(ILantavoDownloadAcceptor acceptor, Guid? customId, LantavoInteractionCategory interactionCategory, string path)
            {
                Acceptor = acceptor;
                CustomId = customId;
                InteractionCategory = interactionCategory;
                Path = path;
            }

            public ILantavoDownloadAcceptor Acceptor { get; }

            public Guid? CustomId { get; }

            public LantavoInteractionCategory InteractionCategory { get; }

            public string Path { get; }

            public bool Failed { get; set; }
        }
    }
}
