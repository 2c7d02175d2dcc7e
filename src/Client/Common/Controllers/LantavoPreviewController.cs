namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using De.Lantavo.Common;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;

    /// <summary>
    /// Creates the preview folder below the application data folder and the preview manager over it,
    /// registers the manager as the preview provider and as the acceptor of Preview downloads, and asks
    /// the server for page previews on the manager's behalf.
    /// </summary>
    public class LantavoPreviewController : LantavoController, ILantavoPreviewController
    {
        #region Fields

        /// <summary>
        /// The name of the preview folder below the application data folder. The preview manager deletes
        /// the PNG files in it on start, so it holds nothing else.
        /// </summary>
        private const string PreviewFolderName = "Previews";

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoPreviewController"/> class.
        /// </summary>
        /// <param name="communicationContext">The communication context.</param>
        /// <param name="providers">The providers; their preview provider is set to the preview manager.</param>
        /// <param name="fileTransferController">Hands the Preview downloads to the preview manager.</param>
        /// <param name="graphicsEngineController">The host's graphics engine; may be null.</param>
        /// <param name="applicationDataPath">The application data folder.</param>
        public LantavoPreviewController(ILantavoCommunicationContext communicationContext, ILantavoProviders providers,
            ILantavoFileTransferController fileTransferController, ILantavoGraphicsEngineController graphicsEngineController, string applicationDataPath)
            : base(communicationContext)
        {
            if (providers == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => providers));
            }

            if (fileTransferController == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => fileTransferController));
            }

            if (applicationDataPath == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => applicationDataPath));
            }

            var previewDirectoryPath = Path.Combine(applicationDataPath, PreviewFolderName);
            Directory.CreateDirectory(previewDirectoryPath);
            var previewManager = new LantavoClientPreviewManager(this, previewDirectoryPath, graphicsEngineController);
            fileTransferController.RegisterDownloadAcceptor(LantavoInteractionCategory.Preview, previewManager);
            providers.PreviewProvider = previewManager;
            FinalizeConstructor(null);
        }

        #endregion // Constructor

        #region ILantavoPreviewProxy

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public bool RequestPreviewTransfer(string fileHashCode, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, Guid customId)
        {
            return RequestPreview(fileHashCode, pageIndex, standardPreviewSize, default(LantavoPixelSize), customId);
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public bool RequestPreviewTransfer(string fileHashCode, int pageIndex, LantavoPixelSize previewSize, Guid customId)
        {
            return RequestPreview(fileHashCode, pageIndex, LantavoStandardPreviewSize.Undefined, previewSize, customId);
        }

        /// <summary>
        /// Answers false: tiles are made by the graphics engine on the client; the server sends none.
        /// </summary>
        public bool RequestTilePreviewTransfer(string fileHashCode, int pageIndex, IEnumerable<LantavoGffPreviewTile> tiles,
                                               LantavoPixelSizeWithScaling previewSizeWithScaling, Guid customId, LantavoTilePreviewFilterContainer filterContainer)
        {
            LantavoTracer.TraceInfo("The server makes no tile previews; tiles of {0} are not available without the graphics engine.", fileHashCode);
            return false;
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public void CancelPreviewCreation(IEnumerable<Guid> requestIds)
        {
            var ids = requestIds.ToList();
            try
            {
                CommunicationContext.Execute(service => service.ServiceCancelPreviewCreation(ids), "service.ServiceCancelPreviewCreation(ids)");
            }
            catch (Exception ex) when (ex is TimeoutException || ex is InvalidOperationException)
            {
                LantavoTracer.TraceExceptionMessageAndType(ex, "The server was not told to cancel {0} preview(s).", ids.Count);
            }
        }

        #endregion // ILantavoPreviewProxy

        #region Methods

        /// <summary>
        /// Asks the server for the preview; a call that does not reach the server means the preview is not available.
        /// </summary>
        private bool RequestPreview(string fileHashCode, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, LantavoPixelSize previewSize, Guid customId)
        {
            try
            {
                return CommunicationContext.Execute(service => service.ServiceRequestPreview(fileHashCode, pageIndex, standardPreviewSize, previewSize, customId),
                    "service.ServiceRequestPreview(fileHashCode, pageIndex, standardPreviewSize, previewSize, customId)", "RequestPreviewTransfer");
            }
            catch (Exception ex) when (ex is TimeoutException || ex is InvalidOperationException)
            {
                LantavoTracer.TraceExceptionMessageAndType(ex, "Preview {0} of {1} not requested.", pageIndex, fileHashCode);
                return false;
            }
        }

        #endregion // Methods
    }
}
