/*
 * Manages preview images for files on the client. Each request is turned into a PNG path in one
 * preview directory. The file is served from disk when it exists; otherwise the local graphics
 * engine or the preview proxy is asked to produce it, and the caller is called back when it is
 * done. Each request is a card in a concurrent catalog, keyed by a new request Guid. That Guid
 * goes to the engine or proxy as the custom ID and comes back through GetDownloadPath and
 * InformDownloadFinished, or through the engine's completion callback. A static lock catalog is
 * keyed by preview identifier: a worker task acquires the lock when a request starts, and
 * FinishPreviewRequest releases it. Tile previews take the same path with their own card type and
 * catalog. The constructor deletes old PNG files from the directory and writes the default
 * placeholder images.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using De.Lantavo.Client.Common.Controllers;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;
using De.Lantavo.GraphicsEngine;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// Serves previews to callers and also answers the transfer layer's download questions for
    /// preview downloads, through GetDownloadPath and InformDownloadFinished.
    /// </summary>
    public sealed class LantavoClientPreviewManager : ILantavoPreviewProvider, ILantavoDownloadAcceptor
    {
        #region Private Fields

        /// <summary>
        /// Static, so one catalog is shared by every instance. Page-card identifiers are file names
        /// such as "H_2_Small", so requests for the same file, page and size wait for one another,
        /// even across managers. Tile cards use a fresh Guid string and never contend.
        /// </summary>
        private static LantavoConcurrentLockCatalog<string> _previewLockCatalog = new LantavoConcurrentLockCatalog<string>();

        /// <summary>
        /// Every preview file, placeholders included, uses this extension, and CleanUpDirectory
        /// deletes by it.
        /// </summary>
        private const string _imageExtension = ".png";
        private readonly ILantavoPreviewProxy _previewProxy;
        private readonly string _previewDirectoryPath;
        /// <summary>
        /// Open page-preview requests by request ID. A card stays here from the start of its
        /// request until FinishPreviewRequest removes it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, LantavoClientPreviewManagerRequestCard> _requestCardCatalog;

        /// <summary>
        /// Open tile requests by request ID, kept apart from page cards because they finish through
        /// per-tile callbacks.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, LantavoClientPreviewTileManagerRequestCard> _tileRequestCardCatalog;
        /// <summary>
        /// Remembers where a finished preview was delivered, keyed by preview identifier. A later
        /// request reuses that path even when a download stored the file under another name. TryAdd
        /// keeps the first path recorded.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _previewFilePathByPreviewIdentifier;

        private readonly ILantavoGraphicsEngineController _graphicsEngineController;
        /// <summary>
        /// Not readonly: it is replaced whenever the controller reports a new
        /// GraphicsEngineProvider. Null means no local engine, so every request goes to the proxy.
        /// </summary>
        private ILantavoGraphicsEngineProvider _graphicsEngineProvider;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// graphicsEngineController may be null; then no provider is tracked and all previews come
        /// from the proxy. previewDirectoryPath is only checked for null; CleanUpDirectory skips a
        /// blank path.
        /// </summary>
        [LantavoTraceEntryExit]
        public LantavoClientPreviewManager(ILantavoPreviewProxy previewProxy, string previewDirectoryPath, ILantavoGraphicsEngineController graphicsEngineController)
        {
            if (previewProxy == null)
                throw new ArgumentNullException("previewProxy");
            if (previewDirectoryPath == null)
                throw new ArgumentNullException("previewDirectoryPath");

            _previewProxy = previewProxy;
            _previewDirectoryPath = previewDirectoryPath;
            _requestCardCatalog = new ConcurrentDictionary<Guid, LantavoClientPreviewManagerRequestCard>();

            _tileRequestCardCatalog = new ConcurrentDictionary<Guid, LantavoClientPreviewTileManagerRequestCard>();
            _previewFilePathByPreviewIdentifier = new ConcurrentDictionary<string, string>();

            // Cleanup runs before the placeholders are written, so each default image is written
            // again from resources at startup. Undefined has no image and is skipped.
            CleanUpDirectory();
            foreach (LantavoStandardPreviewSize standardPreviewSize in Enum.GetValues(typeof(LantavoStandardPreviewSize)))
            {
                if (standardPreviewSize != LantavoStandardPreviewSize.Undefined)
                {
                    CheckOrCreateDefaultPreviewPath(standardPreviewSize);
                }
            }

            if (graphicsEngineController != null)
            {
                _graphicsEngineController = graphicsEngineController;
                // The subscription keeps _graphicsEngineProvider current; its first value is read
                // right after.
                _graphicsEngineController.PropertyChanged += GraphicsEngineController_PropertyChanged;
                _graphicsEngineProvider = _graphicsEngineController.GraphicsEngineProvider;
            }
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns the placeholder path, writing the file first if it is missing. Returns null when
        /// the size has no image or saving failed.
        /// </summary>
        [LantavoTraceEntryExit]
        public string GetDefaultPreviewPath(LantavoStandardPreviewSize standardPreviewSize)
        {
            return CheckOrCreateDefaultPreviewPath(standardPreviewSize);
        }

        /// <summary>
        /// Error images are written on first demand, not at construction.
        /// </summary>
        [LantavoTraceEntryExit]
        public string GetErrorPreviewPath(LantavoStandardPreviewSize standardPreviewSize)
        {
            return CheckOrCreateErrorPreviewPath(standardPreviewSize);
        }

        /// <summary>
        /// The producer is chosen once, at request time: the local engine when it reports it can
        /// render this file, otherwise the proxy. Example: hash "H", page 2, Small gives
        /// "&lt;dir&gt;/H_2_Small.png". The callback gets the final path, and is not called at all
        /// when the preview cannot be made.
        /// </summary>
        [LantavoTraceEntryExit]
        public void RequestPreview(LantavoFileDetail fileDetail, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, Action<string> previewCallback)
        {
            if (previewCallback == null)
                throw new ArgumentNullException("previewCallback");
            if (fileDetail == null)
                throw new ArgumentNullException("fileDetail");

            string previewPath = PreviewFilePath(fileDetail.HashCode, pageIndex, standardPreviewSize);
            Func<Guid, bool> requestPreviewTransferCallback;
            if ((_graphicsEngineProvider != null) && (_graphicsEngineProvider.CanDoPreviewInClient(fileDetail)))
            {
                requestPreviewTransferCallback = x => RequestPreviewFromLocalGraphicsEngine(x, fileDetail, pageIndex, standardPreviewSize);
            }
            else
            {
                requestPreviewTransferCallback = x => _previewProxy.RequestPreviewTransfer(fileDetail.HashCode, pageIndex, standardPreviewSize, x);
            }

            RequestPreview(requestPreviewTransferCallback, previewPath, previewCallback, fileDetail.HashCode, pageIndex);
        }

        /// <summary>
        /// This overload never uses the local engine; the proxy is always asked. Example: a 300 by
        /// 200 size gives "&lt;dir&gt;/H_2_300x200.png".
        /// </summary>
        [LantavoTraceEntryExit]
        public void RequestPreview(LantavoFileDetail fileDetail, int pageIndex, LantavoPixelSize previewSize, Action<string> previewCallback)
        {
            if (previewCallback == null)
                throw new ArgumentNullException("previewCallback");
            if (fileDetail == null)
                throw new ArgumentNullException("fileDetail");
            string previewPath = PreviewFilePath(fileDetail.HashCode, pageIndex, previewSize);
            Func<Guid, bool> requestPreviewTransferCallback = x => _previewProxy.RequestPreviewTransfer(fileDetail.HashCode, pageIndex, previewSize, x);
            RequestPreview(requestPreviewTransferCallback, previewPath, previewCallback, fileDetail.HashCode, pageIndex);
        }

        /// <summary>
        /// Finds the open page cards whose file identifier, the file hash, is in the list. It
        /// cancels them at the engine and the proxy, then finishes each one as not ready. That
        /// removes the card, releases its lock and skips its callback. ToList takes a snapshot, so
        /// cards added afterwards are not touched.
        /// </summary>
        [LantavoTraceEntryExit]
        public void CancelPreviewRequest(IEnumerable<string> fileIdentifiers)
        {
            List<KeyValuePair<Guid, LantavoClientPreviewManagerRequestCard>> requestCards =
                _requestCardCatalog.Where(x => fileIdentifiers.Contains(x.Value.FileIdentifier)).ToList();
            if (requestCards.Any())
            {
                IEnumerable<Guid> requestIds = requestCards.Select(x => x.Key);
                if (requestIds.Any())
                {
                    CancelPreviewRequest(requestIds);
                }
                foreach (var requestCard in requestCards)
                {
                    // A later completion from the proxy finds no card, so InformDownloadFinished
                    // returns false. One from the engine still calls FinishPreviewRequest, but its
                    // TryRemove fails, so the lock is not released twice.
                    FinishPreviewRequest(requestCard.Value, false);
                }
            }
        }

        /// <summary>
        /// Same as for page cards, except that finishing as not ready calls every tile callback
        /// with isReady false.
        /// </summary>
        [LantavoTraceEntryExit]
        public void CancelTilePreviewRequest(IEnumerable<string> fileIdentifiers)
        {
            List<KeyValuePair<Guid, LantavoClientPreviewTileManagerRequestCard>> tileRequestCards =
                _tileRequestCardCatalog.Where(x => fileIdentifiers.Contains(x.Value.FileIdentifier)).ToList();
            if (tileRequestCards.Any())
            {
                IEnumerable<Guid> tileRequestIds = tileRequestCards.Select(x => x.Key);
                if (tileRequestIds.Any())
                {
                    CancelPreviewRequest(tileRequestIds);
                }
                foreach (var tileRequestCard in tileRequestCards)
                {
                    FinishPreviewRequest(tileRequestCard.Value, false);
                }
            }
        }

        /// <summary>
        /// Tiles have no file-exists shortcut and are always requested anew. The local engine is
        /// used when it can render the file; otherwise the proxy gets each tile's GffPreviewTile.
        /// </summary>
        [LantavoTraceEntryExit]
        public void RequestTilePreview(LantavoFileDetail fileDetail, int pageIndex,
                                       IEnumerable<LantavoGffPreviewTileWithCallback> tilesWithCallbacks,
                                       LantavoPixelSizeWithScaling previewSizeWithScaling,
                                       LantavoTilePreviewFilterContainer filterContainer)
        {
            if (fileDetail == null)
                throw new ArgumentNullException("fileDetail");
            if (tilesWithCallbacks == null)
                throw new ArgumentNullException("tilesWithCallbacks");
            if (previewSizeWithScaling == null)
                throw new ArgumentNullException("previewSizeWithScaling");

            Func<Guid, bool> requestPreviewTransferCallback;
            if ((_graphicsEngineProvider != null) && (_graphicsEngineProvider.CanDoPreviewInClient(fileDetail)))
            {
                requestPreviewTransferCallback =
                    x => RequestPreviewTilesFromLocalGraphicsEngine(x, fileDetail, pageIndex, previewSizeWithScaling, filterContainer);
            }
            else
            {
                requestPreviewTransferCallback =
                    x =>
                    _previewProxy.RequestTilePreviewTransfer(fileDetail.HashCode, pageIndex, tilesWithCallbacks.Select(y => y.GffPreviewTile),
                                                             previewSizeWithScaling, x, filterContainer);
            }
            // Each call makes a card with its own Guid identifier, so tile requests never wait on
            // each other's lock.
            RequestTilePreview(requestPreviewTransferCallback, fileDetail.HashCode, pageIndex, tilesWithCallbacks);
        }

        /// <summary>
        /// The transfer layer calls this with the request Guid as customId. It returns the card's
        /// planned path with false while that file does not exist yet. It returns null when the
        /// file is already there or no open card has this ID. Other categories are passed to
        /// GetDownloadPathUnhandled.
        /// </summary>
        public Tuple<String, Boolean> GetDownloadPath(Guid interactionId, Guid? customId,
                                                      LantavoInteractionCategory interactionCategory,
                                                      ILantavoFileInfoBasic fileInfoBasic)
        {
            if (interactionCategory != LantavoInteractionCategory.Preview)
                return this.GetDownloadPathUnhandled(interactionCategory);
            LantavoClientPreviewManagerRequestCard requestCard;
            if (TryGetRequestCard(customId, out requestCard))
            {
                if (!File.Exists(requestCard.PreviewPath))
                {
                    return new Tuple<String, Boolean>(requestCard.PreviewPath, false);
                }
                // preview already exists
                return null;
            }
            return null;
        }

        /// <summary>
        /// Finishes the card for customId, as ready unless canceled. Returns false when no open
        /// card has this ID.
        /// </summary>
        public bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath)
        {
            if (interactionCategory != LantavoInteractionCategory.Preview)
                return this.InformDownloadFinishedUnhandled(interactionCategory);
            LantavoClientPreviewManagerRequestCard requestCard;
            if (TryGetRequestCard(customId, out requestCard))
            {
                // A different final path replaces the planned one, so both the callback and the
                // identifier cache get the real location.
                if (finalFilePath != null && requestCard.PreviewPath != finalFilePath)
                {
                    requestCard.PreviewPath = finalFilePath;
                }
                FinishPreviewRequest(requestCard, !canceled);
                return true;
            }

            return false;
        }

        #endregion Public Methods

        #region Private Inner Classes

        /// <summary>
        /// One page-preview request. PreviewIdentifier comes from the path, for example
        /// "&lt;dir&gt;/H_2_Small.png" gives "H_2_Small". It is fixed at construction, even if
        /// PreviewPath changes later.
        /// </summary>
        private sealed class LantavoClientPreviewManagerRequestCard
        {
            #region Public Constructors

            [LantavoTraceEntryExit]
            public LantavoClientPreviewManagerRequestCard(string previewPath, Action<string> previewCallback, string fileIdentifier, int pageIndex)
            {
                if (previewPath == null)
                    throw new ArgumentNullException("previewPath");
                this.RequestId = Guid.NewGuid();
                this.PreviewPath = previewPath;
                this.PreviewCallback = previewCallback;
                this.PreviewIdentifier = Path.GetFileNameWithoutExtension(previewPath);
                this.FileIdentifier = fileIdentifier;
                this.PageIndex = pageIndex;
            }

            #endregion Public Constructors

            #region Public Properties
            public Guid RequestId { get; private set; }

            /// <summary>
            /// Settable because a cached path or a download's final path can replace the planned
            /// one.
            /// </summary>
            public string PreviewPath { get; set; }

            public Action<string> PreviewCallback { get; private set; }

            public string PreviewIdentifier { get; private set; }

            public string FileIdentifier { get; private set; }

            public int PageIndex { get; private set; }

            #endregion Public Properties
        }

        /// <summary>
        /// One tile request. It has no path of its own, and its identifier is a fresh Guid string,
        /// so its lock is never shared.
        /// </summary>
        private sealed class LantavoClientPreviewTileManagerRequestCard
        {
            #region Public Constructors

            [LantavoTraceEntryExit]
            public LantavoClientPreviewTileManagerRequestCard(string fileIdentifier, int pageIndex,
                                                          IEnumerable<LantavoGffPreviewTileWithCallback> tilesWithCallbacks)
            {
                if (tilesWithCallbacks == null)
                    throw new ArgumentNullException("tilesWithCallbacks");

                this.RequestId = Guid.NewGuid();
                this.PreviewIdentifier = Guid.NewGuid().ToString();
                this.FileIdentifier = fileIdentifier;
                this.PageIndex = pageIndex;
                this.TilesWithCallbacks = tilesWithCallbacks;
            }

            #endregion Public Constructors

            #region Public Properties

            public Guid RequestId { get; private set; }

            public string PreviewIdentifier { get; private set; }

            public string FileIdentifier { get; private set; }

            public int PageIndex { get; private set; }

            /// <summary>
            /// Stored as given and enumerated again on each use.
            /// </summary>
            public IEnumerable<LantavoGffPreviewTileWithCallback> TilesWithCallbacks { get; private set; }

            #endregion Public Properties
        }

        #endregion Private Inner Classes

        #region Private Methods

        /// <summary>
        /// Deletes the PNG files at the top level of the preview directory. A file that cannot be
        /// deleted is skipped. An error opening the directory ends the cleanup without failing
        /// construction. A missing directory is left alone.
        /// </summary>
        private void CleanUpDirectory()
        {
            if (!String.IsNullOrWhiteSpace(_previewDirectoryPath))
            {
                try
                {
                    DirectoryInfo directory = new DirectoryInfo(_previewDirectoryPath);
                    if (directory.Exists)
                    {
                        // The pattern is "*.png"; subdirectories are not searched.
                        foreach (FileInfo file in directory.GetFiles(String.Format("*{0}", _imageExtension), SearchOption.TopDirectoryOnly))
                        {
                            try
                            {
                                file.Delete();
                            }
                            catch (IOException exception)
                            {
                                exception.GetType(); // to avoid Visual Studio hints
                            }
                            catch (SecurityException exception)
                            {
                                exception.GetType(); // to avoid Visual Studio hints
                            }
                            catch (UnauthorizedAccessException exception)
                            {
                                exception.GetType(); // to avoid Visual Studio hints
                            }
                        }
                    }
                }
                catch (SecurityException exception)
                {
                    exception.GetType(); // to avoid Visual Studio hints
                }
                catch (UnauthorizedAccessException exception)
                {
                    exception.GetType(); // to avoid Visual Studio hints
                }
                catch (ArgumentException exception)
                {
                    exception.GetType(); // to avoid Visual Studio hints
                }
                catch (PathTooLongException exception)
                {
                    exception.GetType(); // to avoid Visual Studio hints
                }
            }
        }

        /// <summary>
        /// Core of page requests. The card is created on the caller's thread and everything else
        /// runs on a worker task, so the caller never waits for the lock. Inside the task the order
        /// is: acquire the identifier's lock, register the card, then try the cached path, then the
        /// planned file, then the producer.
        /// </summary>
        private void RequestPreview(Func<Guid, bool> requestPreviewTransferCallback, string previewPath, Action<string> previewCallback, string fileIdentifier, int pageIndex)
        {
            LantavoClientPreviewManagerRequestCard requestCard = new LantavoClientPreviewManagerRequestCard(previewPath, previewCallback, fileIdentifier, pageIndex);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Blocks while another request for the same identifier is open. Its release
                    // happens later in FinishPreviewRequest, on a different task.
                    _previewLockCatalog.AcquireLock(requestCard.PreviewIdentifier);

                    // Registration must come before the producer is invoked, because the engine
                    // and proxy find the card by this ID through TryGetRequestCard.
                    if (_requestCardCatalog.TryAdd(requestCard.RequestId, requestCard))
                    {
                        // A cache hit counts only while the file still exists; otherwise the
                        // planned path is checked.
                        if (_previewFilePathByPreviewIdentifier.ContainsKey(requestCard.PreviewIdentifier)
                            && File.Exists(_previewFilePathByPreviewIdentifier[requestCard.PreviewIdentifier]))
                        {
                            requestCard.PreviewPath = _previewFilePathByPreviewIdentifier[requestCard.PreviewIdentifier];
                            // Finishing on its own task means the caller's callback and the lock
                            // release do not run inside this task.
                            Task.Factory.StartNew(() => FinishPreviewRequest(requestCard, true));
                        }
                        else
                        if (File.Exists(requestCard.PreviewPath))
                        {
                            Task.Factory.StartNew(() => FinishPreviewRequest(requestCard, true));
                        }
                        else if (!(requestPreviewTransferCallback.Invoke(requestCard.RequestId)))
                        {
                            LantavoTracer.TraceInfo("Preview not available. {0}", requestCard.PreviewPath);
                            Task.Factory.StartNew(() => FinishPreviewRequest(requestCard, false));
                        }
                    }
                    else
                    {
                        // Only a duplicate Guid reaches this branch. The lock is released here
                        // because no card exists to release it later.
                        LantavoTracer.TraceThisCannotHappen("Trying to add a value for existing request ID {0}.", requestCard.RequestId);
                        _previewLockCatalog.ReleaseLock(requestCard.PreviewIdentifier);
                    }
                }
                catch (Exception exception)
                {
                    // The card is finished as not ready, as when the preview is not available. This
                    // removes it from the catalog and releases the lock; a card that was never
                    // added, or was finished meanwhile, releases nothing.
                    Task.Factory.StartNew(() => FinishPreviewRequest(requestCard, false));
                    LantavoTracer.TraceException(exception);
                }
            });
        }

        /// <summary>
        /// Tile variant of the flow above, without the cache or file checks.
        /// </summary>
        private void RequestTilePreview(Func<Guid, bool> requestPreviewTransferCallback, string fileIdentifier,
                                        int pageIndex, IEnumerable<LantavoGffPreviewTileWithCallback> tilesWithCallbacks)
        {
            var requestCard = new LantavoClientPreviewTileManagerRequestCard(fileIdentifier, pageIndex, tilesWithCallbacks);

            Task.Factory.StartNew(() =>
            {
                try
                {
                    _previewLockCatalog.AcquireLock(requestCard.PreviewIdentifier);

                    if (_tileRequestCardCatalog.TryAdd(requestCard.RequestId, requestCard))
                    {
                        if (!requestPreviewTransferCallback.Invoke(requestCard.RequestId))
                        {
                            LantavoTracer.TraceInfo("Tile Preview not available.");
                            Task.Factory.StartNew(() => FinishPreviewRequest(requestCard, false));
                        }
                    }
                    else
                    {
                        LantavoTracer.TraceThisCannotHappen("Trying to add a value for existing request ID {0}.", requestCard.RequestId);
                        _previewLockCatalog.ReleaseLock(requestCard.PreviewIdentifier);
                    }
                }
                catch (Exception exception)
                {
                    Task.Factory.StartNew(() => FinishPreviewRequest(requestCard, false));
                    LantavoTracer.TraceException(exception);
                }
            });
        }

        /// <summary>
        /// Completes a page card. When ready, it calls the callback with the final path and records
        /// that path in the identifier cache. Either way it removes the card and releases the lock.
        /// It can run more than once for a card, for example after a cancel and a late completion,
        /// but only the call whose TryRemove succeeds releases.
        /// </summary>
        [LantavoTraceEntryExit]
        private void FinishPreviewRequest(LantavoClientPreviewManagerRequestCard requestCard, bool isReady)
        {
            if (requestCard == null)
                throw new ArgumentNullException("requestCard");
            try
            {
                if (isReady)
                {
                    if (requestCard.PreviewCallback != null)
                    {
                        requestCard.PreviewCallback(requestCard.PreviewPath);
                    }
                    else
                    {
                        LantavoTracer.TraceWarning("Callback is null. Preview is ready: {0}", requestCard.PreviewPath);
                    }
                    // Recorded after the callback; TryAdd leaves an earlier path for this
                    // identifier in place.
                    _previewFilePathByPreviewIdentifier.TryAdd(requestCard.PreviewIdentifier, requestCard.PreviewPath);
                }
                else
                {
                    LantavoTracer.TraceDebug("Preview is not ready: {0}", requestCard.PreviewPath);
                }

                // TryRemove overwrites requestCard with the removed card, or with null when it was
                // already gone. The finally block relies on that to release only once.
                _requestCardCatalog.TryRemove(requestCard.RequestId, out requestCard);
            }
            finally
            {
                try
                {
                    if (requestCard != null)
                    {
                        _previewLockCatalog.ReleaseLock(requestCard.PreviewIdentifier);
                    }
                }
                catch (SemaphoreFullException semaphoreFullException)
                {
                    LantavoTracer.TraceException(semaphoreFullException, "HOTFIX ONLY!");
                }
            }
        }

        /// <summary>
        /// Completes a tile card: each tile callback gets the tile's output file name and isReady.
        /// With the local engine that name was already combined with the preview directory. It
        /// releases only once, by the same TryRemove rule as page cards.
        /// </summary>
        [LantavoTraceEntryExit]
        private void FinishPreviewRequest(LantavoClientPreviewTileManagerRequestCard requestCard, bool isReady)
        {
            if (requestCard == null)
                throw new ArgumentNullException("requestCard");

            try
            {
                foreach (var tileWithCallback in requestCard.TilesWithCallbacks)
                {
                    if (tileWithCallback.Callback != null)
                    {
                        tileWithCallback.Callback(tileWithCallback.GffPreviewTile.OutputFileName, isReady);
                    }
                    else
                    {
                        LantavoTracer.TraceWarning("Callback is null. Tile Preview is ready:");
                    }
                }
                _tileRequestCardCatalog.TryRemove(requestCard.RequestId, out requestCard);
            }
            finally
            {
                try
                {
                    if (requestCard != null)
                    {
                        _previewLockCatalog.ReleaseLock(requestCard.PreviewIdentifier);
                    }
                }
                catch (SemaphoreFullException semaphoreFullException)
                {
                    LantavoTracer.TraceException(semaphoreFullException, "HOTFIX ONLY!");
                }
            }
        }

        /// <summary>
        /// Finds an open page card by custom ID. A null or unknown ID gives false and a null card.
        /// </summary>
        [LantavoTraceEntryExit]
        private bool TryGetRequestCard(Guid? customId, out LantavoClientPreviewManagerRequestCard requestCard)
        {
            // The null check guards against a null value stored under the key.
            if (customId.HasValue && _requestCardCatalog.TryGetValue(customId.Value, out requestCard) && requestCard != null)
            {
                return true;
            }
            requestCard = null;
            return false;
        }

        [LantavoTraceEntryExit]
        private bool TryGetTileRequestCard(Guid? customId, out LantavoClientPreviewTileManagerRequestCard requestCard)
        {
            if (customId.HasValue && _tileRequestCardCatalog.TryGetValue(customId.Value, out requestCard) && requestCard != null)
            {
                return true;
            }
            requestCard = null;
            return false;
        }

        /// <summary>
        /// Returns the placeholder path on disk. For Undefined or an unknown value it traces a
        /// warning and writes nothing, returning null unless a file with that name already exists.
        /// Enum.GetName gives null for a value outside the enum, which formats as empty, for
        /// example "DefaultPreview_.png".
        /// </summary>
        [LantavoTraceEntryExit]
        private string CheckOrCreateDefaultPreviewPath(LantavoStandardPreviewSize standardPreviewSize)
        {
            string defaultPreviewPath = DefaultPreviewFilePath(standardPreviewSize);
            if (File.Exists(defaultPreviewPath))
            {
                return defaultPreviewPath;
            }

            Bitmap image;
            switch (standardPreviewSize)
            {
                case LantavoStandardPreviewSize.Small:
                    image = Resources.DefaultPreview_Small;
                    break;
                case LantavoStandardPreviewSize.Middle:
                    image = Resources.DefaultPreview_Middle;
                    break;
                case LantavoStandardPreviewSize.Large:
                    image = Resources.DefaultPreview_Large;
                    break;
                case LantavoStandardPreviewSize.Undefined:
                default:
                    image = null;
                    LantavoTracer.TraceWarning(String.Format(CultureInfo.InvariantCulture, "Unknown {0} value: {1}", "standardPreviewSize", standardPreviewSize));
                    break;
            }
            if (image != null)
            {
                try
                {
                    // A failed save is traced. The existence check below then decides the result,
                    // so a failure returns null.
                    image.Save(defaultPreviewPath);
                }
                catch (ExternalException exception)
                {
                    LantavoTracer.TraceException(exception);
                }
                finally
                {
                    // Each resource access makes a new bitmap, so it is disposed once saved.
                    image.Dispose();
                }
            }
            if (File.Exists(defaultPreviewPath))
            {
                return defaultPreviewPath;
            }
            return null;
        }

        /// <summary>
        /// Same steps as CheckOrCreateDefaultPreviewPath, using the error images and ErrorPreview
        /// file names.
        /// </summary>
        [LantavoTraceEntryExit]
        private string CheckOrCreateErrorPreviewPath(LantavoStandardPreviewSize standardPreviewSize)
        {
            string errorPreviewPath = ErrorPreviewFilePath(standardPreviewSize);
            if (File.Exists(errorPreviewPath))
            {
                return errorPreviewPath;
            }

            Bitmap image;
            switch (standardPreviewSize)
            {
                case LantavoStandardPreviewSize.Small:
                    image = Resources.ErrorPreview_Small;
                    break;
                case LantavoStandardPreviewSize.Middle:
                    image = Resources.ErrorPreview_Middle;
                    break;
                case LantavoStandardPreviewSize.Large:
                    image = Resources.ErrorPreview_Large;
                    break;
                case LantavoStandardPreviewSize.Undefined:
                default:
                    image = null;
                    LantavoTracer.TraceWarning(String.Format(CultureInfo.InvariantCulture, "Unknown {0} value: {1}", "standardPreviewSize", standardPreviewSize));
                    break;
            }
            if (image != null)
            {
                try
                {
                    image.Save(errorPreviewPath);
                }
                catch (ExternalException exception)
                {
                    LantavoTracer.TraceException(exception);
                }
                finally
                {
                    // Each resource access makes a new bitmap, so it is disposed once saved.
                    image.Dispose();
                }
            }
            if (File.Exists(errorPreviewPath))
            {
                return errorPreviewPath;
            }
            return null;
        }

        private string PreviewFilePath(string fileFingerprint, int pageIndex, LantavoStandardPreviewSize standardPreviewSize)
        {
            // The size part is the enum member's name, so renaming a member changes the file
            // names.
            return PreviewFilePath(fileFingerprint, pageIndex, Enum.GetName(typeof(LantavoStandardPreviewSize), standardPreviewSize));
        }

        private string PreviewFilePath(string fileFingerprint, int pageIndex, LantavoPixelSize previewSize)
        {
            // Width, then height, for example "300x200".
            return PreviewFilePath(fileFingerprint, pageIndex, String.Format("{0}x{1}", previewSize.Width, previewSize.Height));
        }

        private string PreviewFilePath(string fileFingerprint, int pageIndex, string sizeString)
        {
            // For example "H_2".
            return PreviewFilePath(String.Format("{0}_{1}", fileFingerprint, pageIndex), sizeString);
        }

        private string PreviewFilePath(string imageString, string sizeString)
        {
            // For example "H_2_Small.png"; Path.Combine places it in the preview directory.
            string imageFileName = String.Format("{0}_{1}{2}", imageString, sizeString, _imageExtension);
            return Path.Combine(_previewDirectoryPath, imageFileName);
        }

        private string DefaultPreviewFilePath(LantavoStandardPreviewSize standardPreviewSize)
        {
            // For example "DefaultPreview_Small.png". It shares the directory and extension with
            // ordinary previews, so CleanUpDirectory deletes it and the constructor writes it
            // again.
            return PreviewFilePath("DefaultPreview", Enum.GetName(typeof(LantavoStandardPreviewSize), standardPreviewSize));
        }

        private string ErrorPreviewFilePath(LantavoStandardPreviewSize standardPreviewSize)
        {
            return PreviewFilePath("ErrorPreview", Enum.GetName(typeof(LantavoStandardPreviewSize), standardPreviewSize));
        }

        /// <summary>
        /// Runs on the worker task with the lock held, after the card was registered, so
        /// TryGetRequestCard finds it. It returns true once the engine has the job. The engine's
        /// success flag goes to FinishPreviewRequest, which calls back and releases the lock.
        /// </summary>
        private bool RequestPreviewFromLocalGraphicsEngine(Guid customId, LantavoFileDetail fileDetail, int pageIndex, LantavoStandardPreviewSize standardPreviewSize)
        {
            // The provider is read once. If the controller has set it to null since RequestPreview
            // chose the local engine, the request falls back to the proxy.
            ILantavoGraphicsEngineProvider graphicsEngineProvider = _graphicsEngineProvider;
            if (graphicsEngineProvider == null)
            {
                return _previewProxy.RequestPreviewTransfer(fileDetail.HashCode, pageIndex, standardPreviewSize, customId);
            }

            LantavoClientPreviewManagerRequestCard requestCard;
            if (TryGetRequestCard(customId, out requestCard))
            {
                graphicsEngineProvider.CreatePreview(customId, fileDetail, pageIndex, requestCard.PreviewPath, standardPreviewSize,
                                                      success => FinishPreviewRequest(requestCard, success));
            }
            return true;
        }

        /// <summary>
        /// Prefixes each tile's OutputFileName with the preview directory, so the tile callbacks
        /// later get full paths, then hands the tiles to the engine. An InvalidOperationException
        /// while starting returns false, and the caller then finishes the card as not ready.
        /// </summary>
        private bool RequestPreviewTilesFromLocalGraphicsEngine(Guid customId, LantavoFileDetail fileDetail,
                                                                int pageIndex, LantavoPixelSizeWithScaling previewSizeWithScaling,
                                                                LantavoTilePreviewFilterContainer filterContainer)
        {
            try
            {
                LantavoClientPreviewTileManagerRequestCard requestCard;
                if (TryGetTileRequestCard(customId, out requestCard))
                {
                    // As for page previews, a provider set to null meanwhile sends the request to the proxy.
                    ILantavoGraphicsEngineProvider graphicsEngineProvider = _graphicsEngineProvider;
                    if (graphicsEngineProvider == null)
                    {
                        return _previewProxy.RequestTilePreviewTransfer(fileDetail.HashCode, pageIndex, requestCard.TilesWithCallbacks.Select(x => x.GffPreviewTile),
                                                                        previewSizeWithScaling, customId, filterContainer);
                    }

                    foreach (var tileWithCallback in requestCard.TilesWithCallbacks)
                    {
                        try
                        {
                            // Changes the tile objects in place. A name with invalid characters
                            // keeps its old value and the request goes on.
                            tileWithCallback.GffPreviewTile.UpdateOutputFileName(Path.Combine(_previewDirectoryPath, tileWithCallback.GffPreviewTile.OutputFileName));
                        }
                        catch (ArgumentException exception)
                        {
                            LantavoTracer.TraceWarning("Can't send request for the tile preview, because the combined path contains invalid characters: First path = {0}; Second path = {1}", _previewDirectoryPath, tileWithCallback.GffPreviewTile.OutputFileName);
                            LantavoTracer.TraceExceptionMessageAndType(exception);
                        }
                    }

                    graphicsEngineProvider.CreateTilePreview(customId, fileDetail, pageIndex,
                                                              requestCard.TilesWithCallbacks.Select(x => x.GffPreviewTile), previewSizeWithScaling,
                                                              filterContainer, success => FinishPreviewRequest(requestCard, success));
                }
                return true;
            }
            catch (InvalidOperationException exception)
            {
                LantavoTracer.TraceWarning("Could not start preview generation due to: \"{0}\".", exception.MessageAndType());
                return false;
            }
        }

        private void CancelPreviewRequest(IEnumerable<Guid> requestIds)
        {
            // Cancellation goes to the local engine whenever one exists, and always to the proxy,
            // because pixel-sized previews and previews the engine cannot make were sent to the server.
            ILantavoGraphicsEngineProvider graphicsEngineProvider = _graphicsEngineProvider;
            if (graphicsEngineProvider != null)
            {
                graphicsEngineProvider.CancelPreviewCreation(requestIds);
            }
            _previewProxy.CancelPreviewCreation(requestIds);
        }

        /// <summary>
        /// Only GraphicsEngineProvider is handled. Requests already started keep the producer they
        /// chose, although the local-engine methods read the field again. Exceptions are traced and
        /// swallowed, so they do not reach the code that raised the event.
        /// </summary>
        [LantavoTraceEntryExit]
        private void GraphicsEngineController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "GraphicsEngineProvider":
                        _graphicsEngineProvider = _graphicsEngineController.GraphicsEngineProvider;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                LantavoTracer.TraceException(exception);
            }
        }

        #endregion Private Methods
    }
}
