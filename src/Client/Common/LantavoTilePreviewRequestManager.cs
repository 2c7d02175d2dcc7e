/*
 * Batches tile preview requests per view id and passes them to the preview provider, but only once
 * the job file's source is locally accessible. InitializeManagerFor registers a view id with its
 * filter container, a request queue and a one-shot 100 ms timer, and starts a source download if
 * one is needed. RequestTilePreview enqueues requests and starts that timer. When the timer fires,
 * SendTimer_Elapsed drains the queue into SendRequests on a task, which answers from cached
 * results or records pending requests and makes one provider call per preview size. Results come
 * back through TilePreviewCallback, which caches the path, clears the pending entry and invokes
 * the caller's callback, while busy state per id is recomputed along the way and reported through
 * IsBusyChanged. InvalidatePreviewsFor tears an id down and marks it obsolete for five to six
 * minutes, so late requests and results for it are ignored.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;
using De.Lantavo.Exceptions;
using De.Lantavo.GraphicsEngine;
using Timer = System.Timers.Timer;

#endregion

namespace De.Lantavo.Client.Common {
    /// <summary>
    /// This class handles requests for previews of gff tiles. This enhances the performance of the 
    /// Service Process, because it can't handle requests for tile previews that are coming one after 
    /// the other. The manager accumulates tile preview requests, creating one large request out of them
    /// once no further tile preview requests have come in for some time. The manager further caches a 
    /// tile preview path, so that if another request for the same tile preview comes in it can also
    /// provide requestors with the result.
    /// </summary>
    public class LantavoTilePreviewRequestManager : ILantavoTilePreviewRequestManager, INotifyPropertyChanged {
        #region Fields

        /// <summary>
        /// Period of the cleanup timer in milliseconds, so obsolete ids are pruned once a minute.
        /// </summary>
        private const int CLEANUP_OBSOLETE_CUSTOMIDS_TIMERINTERVAL = 60000;
        /// <summary>
        /// Delay in milliseconds of each view's one-shot send timer; requests arriving within this
        /// window after the first queued one go out in the same batch.
        /// </summary>
        private const int TIMER_INTERVAL = 100;
        /// <summary>
        /// Separates the view id from the output file name in tile preview identifiers;
        /// TilePreviewCallback splits on it again to recover both parts.
        /// </summary>
        private const char FILE_IDENTIFIER_SPLIT_CHARACTER = '|';
        /// <summary>
        /// Extension appended to the random file names given to the tiles sent to the provider.
        /// </summary>
        private const string IMAGE_EXTENSION = ".png";
        /// <summary>
        /// Minutes an invalidated id stays in the obsolete queue before the cleanup timer may drop
        /// it.
        /// </summary>
        private const int OBSOLETE_TIME_OUT = 5;

        /// <summary>
        /// Per view id, requests waiting for the send timer; guarded by _queueLock together with
        /// _queueTimers.
        /// </summary>
        private readonly Dictionary<Guid, Queue<LantavoTilePreviewRequestHelper>> _requestQueues;
        private readonly object _queueLock = new object();
        /// <summary>
        /// Per file detail, whether its source file can be read locally; shared by all views whose
        /// job file has that detail, and set to true when a download finishes.
        /// </summary>
        private readonly Dictionary<LantavoFileDetail, bool> _isSourceLocallyAccessible = new Dictionary<LantavoFileDetail, bool>();
        /// <summary>
        /// One-shot send timer per view id; SendTimer_Elapsed finds the id by looking the firing
        /// timer up in here.
        /// </summary>
        private readonly Dictionary<Guid, Timer> _queueTimers;
        private readonly Timer _cleanupObsoleteCustomIdsTimer;
        /// <summary>
        /// Invalidated ids with the time they were invalidated, kept in order of invalidation,
        /// which lets the cleanup stop at the first recent entry.
        /// </summary>
        private readonly Queue<Tuple<Guid, DateTime>> _obsoleteCustomIds = new Queue<Tuple<Guid, DateTime>>();
        /// <summary>
        /// Per view id, the caller's tiles that have been handed to the provider and still await a
        /// result; a second tile with the same output file name is never added.
        /// </summary>
        private readonly ObservableConcurrentDictionary<Guid, List<LantavoGffPreviewTileWithCallback>> _pendingRequests = new ObservableConcurrentDictionary<Guid, List<LantavoGffPreviewTileWithCallback>>();
        /// <summary>
        /// Finished preview paths keyed by "customId|outputFileName", so repeated requests for a
        /// tile are answered without asking the provider again.
        /// </summary>
        private readonly Dictionary<string, string> _requestResults = new Dictionary<string, string>();
        /// <summary>
        /// Registered views; an id missing here is refused by RequestTilePreview and reported as
        /// unknown by the busy logic.
        /// </summary>
        private readonly Dictionary<Guid, LantavoTilePreviewFilterContainer> _idToFilterContainer = new Dictionary<Guid, LantavoTilePreviewFilterContainer>();
        private readonly ILantavoProviders _providers;
        /// <summary>
        /// Last busy value reported per id; IsBusyChanged is raised only when this value changes or
        /// is first set.
        /// </summary>
        private readonly Dictionary<Guid, bool> _isBusyStatuses;

        /// <summary>
        /// Groups requests by original pixel size and scaling ratio in SendRequests.
        /// </summary>
        private static readonly IEqualityComparer<LantavoPixelSizeWithScaling> _pixelSizeComparer = new LantavoPixelSizeWithScalingComparer();
        
        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new preview request manager.
        /// </summary>
        public LantavoTilePreviewRequestManager(ILantavoProviders providers) {
            // Both providers must be set: the send path calls the preview provider, and
            // registration asks the source provider for downloads.
            if(providers == null) {
                throw new ArgumentNullException("providers");
            }
            if(providers.PreviewProvider == null) {
                throw new ArgumentException("PreviewProvider");
            }
            if(providers.PreviewSourceProvider == null) {
                throw new ArgumentException("PreviewSourceProvider");
            }
            _providers = providers;
            _requestQueues = new Dictionary<Guid, Queue<LantavoTilePreviewRequestHelper>>();
            _queueTimers = new Dictionary<Guid, Timer>();
            _isBusyStatuses = new Dictionary<Guid, bool>();

            // The cleanup timer repeats for the manager's lifetime and fires on a thread-pool
            // thread, which is why _obsoleteCustomIds is only touched under its own lock.
            _cleanupObsoleteCustomIdsTimer = new Timer(CLEANUP_OBSOLETE_CUSTOMIDS_TIMERINTERVAL);
            _cleanupObsoleteCustomIdsTimer.AutoReset = true;
            _cleanupObsoleteCustomIdsTimer.Elapsed += CleanupObsoleteCustomIdsTimer_Elapsed;
            _cleanupObsoleteCustomIdsTimer.Start();
            GC.KeepAlive(_cleanupObsoleteCustomIdsTimer);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a value indicating whether the manager is processing requests for the passed customId.
        /// </summary>
        public Boolean? IsBusy(Guid customId) {
            // Returns null for an id that was never initialized or has been invalidated, because
            // neither leaves an entry here.
            lock(_isBusyStatuses) {
                Boolean isBusy = false;
                if(_isBusyStatuses.TryGetValue(customId, out isBusy)) {
                    return isBusy;
                }
                return null;
            }
        }

        /// <summary>
        /// Initializes the manager for the passed customId, and assigns a filter container. This
        /// must be called before requests for tile previews can be accepted.
        /// </summary>
        /// <param name="customId">CustomId of the view that will use the manager</param>
        /// <param name="filterContainer">Filter container used to preview tiles in the view</param>
        /// <exception cref="System.ArgumentNullException">filterContainer is null.</exception>
        /// <exception cref="System.InvalidOperationException">The customId is already in use.</exception>
        /// <returns>Returns a value indicating whether the manager is now ready to process requests for the passed customId.</returns>
        public Boolean InitializeManagerFor(Guid customId, LantavoTilePreviewFilterContainer filterContainer) {
            // The filter container lock is held for the whole registration, so a send timer or a
            // download event cannot see a half-registered id.
            if(filterContainer == null) {
                throw new ArgumentNullException("filterContainer");
            }
            lock(_idToFilterContainer) {
                LantavoFileDetail fileDetail = filterContainer.JobFile.FileDetail;
                // Files of unknown type are not registered at all, so later requests for this id
                // return false.
                if(fileDetail.FileType == LantavoFileType.Unknown) {
                    return false;
                }

                Boolean isSourceLocallyAccessible = false;
                // A previously downloaded copy is checked first, then the original file path;
                // missing, inaccessible or malformed paths simply count as not accessible.
                if(!String.IsNullOrWhiteSpace(fileDetail.DownloadFilePath)) {
                    try {
                        // True means a local copy already exists, so no download is needed.
                        isSourceLocallyAccessible = new LantavoFileInfo(fileDetail.DownloadFilePath).Exists;
                    }
                    catch(ArgumentNullException) {} catch(LantavoAccessException) {} catch(LantavoPathException) {}
                }
                if(!isSourceLocallyAccessible) {
                    try {
                        isSourceLocallyAccessible = new LantavoFileInfo(filterContainer.JobFile.OriginalFileName).Exists;
                    }
                    catch(ArgumentNullException) {
                        isSourceLocallyAccessible = false;
                    }
                    catch(LantavoAccessException) {
                        isSourceLocallyAccessible = false;
                    }
                    catch(LantavoPathException) {
                        isSourceLocallyAccessible = false;
                    }

                    if(!isSourceLocallyAccessible) {
                        // Subscribing lets FileDetail_PropertyChanged mark the source accessible
                        // and restart the send timers once a download finishes.
                        fileDetail.PropertyChanged += FileDetail_PropertyChanged;
                        if(!fileDetail.DownloadingSourceFile) {
                            // A download is only requested after detection has finished; otherwise
                            // nothing is started here and requests for this id stay queued.
                            if(filterContainer.JobFile.PreparationStatus == LantavoPreparationStatuses.FinishedDetection) {
                                if(_providers?.PreviewSourceProvider != null) {
                                    _providers.PreviewSourceProvider.DownloadSourceForJobFile(filterContainer.JobFile);
                                    LantavoTracer.TraceInfo("Source file of the JobFile {0} has to be downloaded.", filterContainer.JobFile.OriginalFileName);
                                }
                                else {
                                    LantavoTracer.TraceWarning("Can't request download of the source file for a job file, because the PreviewSourceProvider is not set.");
                                }
                            }
                            else {
                                LantavoTracer.TraceInfo("Skipping download of {0} because file detection not yet finished.", filterContainer.JobFile.OriginalFileName);
                            }
                        }
                        else {
                            LantavoTracer.TraceInfo("Source file of the JobFile {0} already downloading.", filterContainer.JobFile.OriginalFileName);
                        }
                    }
                }
                lock(_isSourceLocallyAccessible) {
                    // The first view to register a file detail fixes its value; later views
                    // sharing that detail keep the stored value even if their own check came out
                    // differently.
                    if(!_isSourceLocallyAccessible.ContainsKey(fileDetail)) {
                        _isSourceLocallyAccessible.Add(fileDetail, isSourceLocallyAccessible);
                    }
                }

                // Duplicate ids surface as InvalidOperationException instead of the dictionary's
                // ArgumentException.
                try {
                    _idToFilterContainer.Add(customId, filterContainer);
                }
                catch(ArgumentException) {
                    throw new InvalidOperationException("The custom id is already in use.");
                }
                // The queue and timer are added under _queueLock, which every other access to
                // _requestQueues and _queueTimers in the manager also takes.
                lock(_queueLock) {
                    try {
                        Queue<LantavoTilePreviewRequestHelper> requestQueue = new Queue<LantavoTilePreviewRequestHelper>();
                        _requestQueues.Add(customId, requestQueue);
                    }
                    catch(ArgumentException) {
                        throw new InvalidOperationException("The custom id is already in use.");
                    }

                    // AutoReset is off so the timer fires once per batch; RequestTilePreview and
                    // the download handler start it again when needed.
                    Timer requestQueueTimer = new Timer();
                    requestQueueTimer.AutoReset = false;
                    requestQueueTimer.Interval = TIMER_INTERVAL;
                    requestQueueTimer.Elapsed += SendTimer_Elapsed;
                    try {
                        _queueTimers.Add(customId, requestQueueTimer);
                    }
                    catch(ArgumentException) {
                        // The handler is detached before throwing because this timer is not stored
                        // anywhere and will not be used.
                        requestQueueTimer.Elapsed -= SendTimer_Elapsed;
                        throw new InvalidOperationException("The custom id is already in use.");
                    }
                }
                // Reports not-busy for the new id; the event is raised because no earlier status
                // exists for it.
                AddOrUpdateIsBusy(customId, false);
            }
            return true;
        }

		/// <summary>
		/// Requests a preview for the passed input, which uses the passed callback to signal that 
		/// a preview has been made.
		/// </summary>
		/// <param name="fileDetail">The original source file of the tile</param>
		/// <param name="pageIndex">The page index of the tile</param>
		/// <param name="customId">CustomId of the view that sends the request</param>
		/// <param name="tileWithCallback">Tile to be previewed with a callback</param>
        /// <param name="previewSizeWithScaling">The custom size of the preview with scaling</param>
		/// <exception cref="System.ArgumentNullException">fileDetail or callback is null.</exception>
		/// <returns>Returns a value indicating whether the request has been enqueued, or not. If it
		/// hasn't, it was probably because the customId is obsolete.</returns>
        public Boolean RequestTilePreview(LantavoFileDetail fileDetail, int pageIndex, Guid customId, LantavoGffPreviewTileWithCallback tileWithCallback, LantavoPixelSizeWithScaling previewSizeWithScaling) {
            if(fileDetail == null) {
                throw new ArgumentNullException("fileDetail");
            }
            if(tileWithCallback == null) {
                throw new ArgumentNullException("tileWithCallback");
            }
            // Unregistered ids are refused first; the filter container lock and the queue lock are
            // taken one after the other here, never nested.
            lock(_idToFilterContainer) {
                if(!_idToFilterContainer.ContainsKey(customId)) {
                    return false;
                }
            }
            lock(_queueLock) {
                // An id invalidated within roughly the last five to six minutes is refused even if
                // it was initialized again meanwhile, because InitializeManagerFor does not touch
                // the obsolete queue.
                if(IsCustomIdObsolete(customId)) {
                    return false;
                }
                Timer requestQueueTimer;
                _queueTimers.TryGetValue(customId, out requestQueueTimer);
                if(requestQueueTimer == null) {
                    LantavoTracer.TraceWarning("Request timer is missing.");
                    return false;
                }
                Queue<LantavoTilePreviewRequestHelper> requestQueue;
                _requestQueues.TryGetValue(customId, out requestQueue);
                if(requestQueue == null) {
                    LantavoTracer.TraceWarning("Request queue is missing.");
                    return false;
                }
                requestQueue.Enqueue(new LantavoTilePreviewRequestHelper(fileDetail, pageIndex, customId, tileWithCallback, previewSizeWithScaling));
                // The timer is only started when idle, so later requests do not push it back: with
                // requests at 0, 40 and 90 ms all three go out when it fires at 100 ms, and a
                // request at 120 ms starts the next batch, firing at 220 ms.
                if(!requestQueueTimer.Enabled) {
                    requestQueueTimer.Stop();
                    requestQueueTimer.Start();
                }
            }
            // Recomputed outside the queue lock because CheckIsBusy takes that lock and the others
            // itself.
            AddOrUpdateIsBusy(customId);
            return true;
        }

		/// <summary>
		/// Cancels all pending requests for customId.
		/// </summary>
		/// <param name="customId">CustomId of the view for which pending requests will be cancelled.</param>
        public void InvalidatePreviewsFor(Guid customId) {
            // Cached results in _requestResults have identifiers starting with this string, which
            // is how this id's entries are found and removed further down.
            String prefix = customId.ToString();
            LantavoTilePreviewFilterContainer filterContainer;
            lock(_idToFilterContainer) {
                _idToFilterContainer.TryGetValue(customId, out filterContainer);
                if(filterContainer != null) {
                    // Removes the handler added in InitializeManagerFor; all outstanding provider
                    // requests for the job file are then cancelled by its hash code.
                    filterContainer.JobFile.FileDetail.PropertyChanged -= FileDetail_PropertyChanged;
                    if(_providers?.PreviewProvider != null) {
                        _providers.PreviewProvider.CancelTilePreviewRequest(new List<String> {
                            filterContainer.JobFile.HashCode
                        });
                    }

                    LantavoFileDetail fileDetail = filterContainer.JobFile.FileDetail;
                    // The accessibility entry is dropped only when this is the last registered
                    // view using the same file detail; the count still includes the view being
                    // removed, hence the comparison with 1.
                    if(_idToFilterContainer.Count(x => x.Value.JobFile.FileDetail == fileDetail) == 1) {
                        lock(_isSourceLocallyAccessible) {
                            _isSourceLocallyAccessible.Remove(fileDetail);
                        }
                    }
                }
                _idToFilterContainer.Remove(customId);
            }
            lock(_queueLock) {
                lock(_obsoleteCustomIds) {
                    // The obsolete marker goes in under the queue lock before the queue and timer
                    // are removed, so a concurrent RequestTilePreview either still finds the queue
                    // or sees the marker, and late provider results are ignored by
                    // TilePreviewCallback.
                    _obsoleteCustomIds.Enqueue(new Tuple<Guid, DateTime>(customId, DateTime.Now));
                }
                Timer requestTimer;
                _queueTimers.TryGetValue(customId, out requestTimer);
                // Stopping before removal keeps a waiting batch from firing; a timer that fires
                // anyway no longer finds its id and only logs a warning.
                if(requestTimer != null) requestTimer.Stop();
                _queueTimers.Remove(customId);
                _requestQueues.Remove(customId);
            }
            lock(_pendingRequests) {
                // A missing pending list is expected when nothing was ever sent for this id, since
                // those lists are only created in AddTilePreviewRequest.
                if(!_pendingRequests.Remove(customId)) {
                    LantavoTracer.TraceWarning("Couldn't remove pending request list for {0}", customId);
                }
                LantavoTracer.TraceDebug("tilePreviewIdentifier REMOVE for {0}", customId);
            }
            lock(_requestResults) {
                foreach(String key in _requestResults.GetKeys()) {
                    if(key.StartsWith(prefix)) {
                        _requestResults.Remove(key);
                    }
                }
            }
            lock(_isBusyStatuses) {
                // The status is dropped without raising IsBusyChanged, so IsBusy returns null for
                // this id from now on.
                _isBusyStatuses.Remove(customId);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Is raised when the busy state of the manager changes for one customId.
        /// </summary>
        public event EventHandler<LantavoIsBusyChangedEventArgs> IsBusyChanged;

        /// <summary>
        /// Raises the <see cref="IsBusyChanged"/> event.
        /// </summary>
        protected virtual void OnIsBusyChanged(LantavoIsBusyChangedEventArgs e) {
            IsBusyChanged.Raise(this, e);
        }

        /// <summary>
        /// Raises the <see cref="IsBusyChanged"/> event.
        /// </summary>
        protected void OnIsBusyChanged(Guid customId, Boolean isBusy) {
            LantavoIsBusyChangedEventArgs args = new LantavoIsBusyChangedEventArgs(customId, isBusy);
            OnIsBusyChanged(args);
        }

        #region Event Handling

        /// <summary>
        /// Cleans up the obsolete customids queue.
        /// AutoReset is true, Interval is 60000 (1 minute).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CleanupObsoleteCustomIdsTimer_Elapsed(object sender, ElapsedEventArgs e) {
            try {
                lock(_obsoleteCustomIds) {
                    // Entries are in invalidation order, so removal stops at the first one newer
                    // than the threshold. With a run every minute an id stays between five and six
                    // minutes: invalidated at minute 0.5, it survives the run at minute 5
                    // (threshold 0) and is removed at minute 6 (threshold 1).
                    Tuple<Guid, DateTime> timeCustomIdPair = _obsoleteCustomIds.FirstOrDefault();
                    DateTime threshold = DateTime.Now - TimeSpan.FromMinutes(OBSOLETE_TIME_OUT);
                    while(timeCustomIdPair != null && timeCustomIdPair.Item2 < threshold) {
                        _obsoleteCustomIds.Dequeue();
                        timeCustomIdPair = _obsoleteCustomIds.FirstOrDefault();
                    }
                }
            }
            catch(Exception ex) {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// A request queue timer has elapsed. This empties the queue and sends multiple
        /// individual tile preview requests in one go. Since we can only have tile request jobs
        /// of different pixel sizes, this is not a single request (probably).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SendTimer_Elapsed(object sender, ElapsedEventArgs e) {
            // Runs on a thread-pool thread once the 100 ms batch window of a view has passed;
            // exceptions are logged rather than passed on.
            try {
                Timer timer = sender as Timer;
                if(timer != null) {
                    Guid timerCustomId = Guid.Empty;
                    // The filter containers are locked before the queues, in the same order as
                    // InitializeManagerFor, because a view can be added or removed meanwhile.
                    lock(_idToFilterContainer)
                    lock(_queueLock) {
                        // The id is found by reverse lookup of the firing timer; Guid.Empty here
                        // means the id was invalidated after the timer started.
                        _queueTimers.TryGetKey(timer, out timerCustomId);
                        if(timerCustomId != Guid.Empty) {
                            LantavoTilePreviewFilterContainer filterContainer;
                            _idToFilterContainer.TryGetValue(timerCustomId, out filterContainer);
                            if(filterContainer != null) {
                                Boolean isSourceLocallyAccessible = false;
                                lock(_isSourceLocallyAccessible) {
                                    _isSourceLocallyAccessible.TryGetValue(filterContainer.JobFile.FileDetail, out isSourceLocallyAccessible);
                                }
                                // While the source is not locally accessible the queue is left as
                                // it is and the timer stays stopped; FileDetail_PropertyChanged or
                                // the next RequestTilePreview starts it again.
                                if(isSourceLocallyAccessible) {
                                    Queue<LantavoTilePreviewRequestHelper> requestQueue;
                                    _requestQueues.TryGetValue(timerCustomId, out requestQueue);
                                    if(requestQueue != null) {
                                        if(requestQueue.Count > 0) {
                                            // The queue is copied and cleared under the lock, so
                                            // requests enqueued from now on form the next batch,
                                            // and the provider call runs on a task outside all
                                            // locks.
                                            List<LantavoTilePreviewRequestHelper> requests = requestQueue.ToList();
                                            requestQueue.Clear();
                                            Task.Factory.StartNew(() => SendRequests(requests, filterContainer));
                                        }
                                    }
                                    else {
                                        LantavoTracer.TraceWarning("Queue is missing. Can't start preview request.");
                                    }
                                }
                            }
                            else {
                                LantavoTracer.TraceWarning("Filter container is missing. Can't start preview request.");
                            }
                        }
                        else {
                            LantavoTracer.TraceWarning("Can't find timer in the dictionary.");
                        }
                    }
                    // Recomputed after leaving the locks; with the queue just emptied, busy now
                    // mainly depends on the pending requests that SendRequests adds on its task.
                    if(timerCustomId != Guid.Empty) {
                        AddOrUpdateIsBusy(timerCustomId);
                    }
                }
                else {
                    LantavoTracer.TraceWarning("Timer is missing. Can't start preview request.");
                }
            }
            catch(Exception ex) {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Works out busy state in up to three steps, each reached only while the result is still
        /// false: an inaccessible source being downloaded means busy, then a non-empty queue, then
        /// a non-empty pending list. Null means unknown: no registered container, or no pending
        /// list yet. Right after InitializeManagerFor with an empty queue no pending list exists,
        /// so the result is null and the stored status stays false.
        /// </summary>
        private Boolean? CheckIsBusy(Guid customId) {
            LantavoTilePreviewFilterContainer filterContainer;
            Boolean? isBusy = false;
            lock(_idToFilterContainer) {
                _idToFilterContainer.TryGetValue(customId, out filterContainer);
            }
            Boolean isSourceLocallyAccessible = false;
            lock(_isSourceLocallyAccessible) {
                if(filterContainer?.JobFile?.FileDetail != null) {
                    _isSourceLocallyAccessible.TryGetValue(filterContainer.JobFile.FileDetail, out isSourceLocallyAccessible);
                    // A missing accessibility entry reads as false; an inaccessible source that is
                    // not downloading is not busy by itself, so queued requests still count in the
                    // next step.
                    isBusy = !isSourceLocallyAccessible && filterContainer.JobFile.FileDetail.DownloadingSourceFile;
                }
                else {
                    isBusy = null;
                }
            }
            if(isBusy == false) {
                lock(_queueLock) {
                    Queue<LantavoTilePreviewRequestHelper> queue;
                    _requestQueues.TryGetValue(customId, out queue);
                    // A missing queue leaves the value false and lets the pending check decide.
                    if(queue == null) {
                        LantavoTracer.TraceWarning("Request queue is missing.");
                    }
                    else {
                        isBusy = queue.Count() > 0;
                    }
                }
            }
            if(isBusy == false) {
                List<LantavoGffPreviewTileWithCallback> pendingRequests = null;
                lock(_pendingRequests) {
                    if(_pendingRequests.Keys.Contains(customId)) {
                        _pendingRequests.TryGetValue(customId, out pendingRequests);
                        if(pendingRequests != null && pendingRequests.Count > 0) {
                            isBusy = true;
                        }
                        else {
                            isBusy = false;
                        }
                    }
                    else {
                        isBusy = null;
                    }
                }
            }
            return isBusy;
        }

        /// <summary>
        /// Called wherever a change may affect busy state; for unknown ids only a debug trace is
        /// written and the stored status is left as it is.
        /// </summary>
        private void AddOrUpdateIsBusy(Guid customId) {
            Boolean? isBusy = CheckIsBusy(customId);
            if(isBusy != null) {
                AddOrUpdateIsBusy(customId, isBusy.Value);
            }
            else {
                LantavoTracer.TraceDebug("Unknown CustomId: {0}", customId);
            }
        }

        /// <summary>
        /// The event is raised while the status lock is held, so handlers run under that lock; an
        /// unchanged value raises nothing.
        /// </summary>
        private void AddOrUpdateIsBusy(Guid customId, Boolean isBusy) {
            lock(_isBusyStatuses) {
                Boolean value = false;
                if(_isBusyStatuses.TryGetValue(customId, out value)) {
                    if(value == isBusy) {
                        return;
                    }
                }
                _isBusyStatuses[customId] = isBusy;
                OnIsBusyChanged(customId, isBusy);
            }
        }

        /// <summary>
        /// Is called when the the source file for a job file was locally not available, one has been downloaded, 
        /// and the download is now finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void FileDetail_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only DownloadingSourceFile turning false matters; file details no longer tracked in
            // _isSourceLocallyAccessible, such as one whose last view was invalidated, are
            // ignored.
            try {
                if(e.PropertyName == "DownloadingSourceFile") {
                    LantavoFileDetail fileDetail = sender as LantavoFileDetail;
                    if(fileDetail != null && !fileDetail.DownloadingSourceFile) {
                        Boolean isSourceLocallyAccessible = false;
                        lock(_isSourceLocallyAccessible) {
                            if(_isSourceLocallyAccessible.ContainsKey(fileDetail)) {
                                _isSourceLocallyAccessible[fileDetail] = true;
                                isSourceLocallyAccessible = true;
                            }
                        }
                        if(isSourceLocallyAccessible) {
                            LantavoTracer.TraceInfo("Source file for the file details {0} has been downloaded.", fileDetail.OriginalFileName);
                            IEnumerable<Guid> customIds = null;
                            lock(_idToFilterContainer) {
                                // The ids are copied into a list under the lock so busy state can
                                // be updated afterwards without holding any manager lock.
                                customIds = _idToFilterContainer.Where(x => x.Value.JobFile.FileDetail == fileDetail).Select(x => x.Key).ToList();
                                lock(_queueLock) {
                                    Timer timer;
                                    foreach(Guid customId in customIds) {
                                        _queueTimers.TryGetValue(customId, out timer);
                                        if(timer != null) {
                                            // Each view's timer is restarted so requests that
                                            // piled up while the source was missing are sent 100
                                            // ms later.
                                            timer.Stop();
                                            timer.Start();
                                        }
                                    }
                                }
                            }
                            foreach(Guid customId in customIds) {
                                AddOrUpdateIsBusy(customId);
                            }
                        }
                    }
                    else {
                        LantavoTracer.TraceWarning("Sender isn't a LantavoFileDetail.");
                    }
                }
            }
            catch(Exception ex) {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Checks whether customId is obsolete.
        /// </summary>
        /// <param name="customId">CustomId that will be checked</param>
        /// <returns>True if the customId is obsolete, otherwise false</returns>
        private Boolean IsCustomIdObsolete(Guid customId) {
            // Linear search over all ids invalidated in the last five to six minutes.
            lock(_obsoleteCustomIds) {
                return _obsoleteCustomIds.FirstOrDefault(x => x.Item1 == customId) != null;
            }
        }

        private String CreateTilePreviewIdentifier(Guid customId, LantavoGffPreviewTileWithCallback tileWithCallback) {
            // The same format is built inline in AddTilePreviewRequest and parsed by
            // TilePreviewCallback; the id's default string form contains no '|', so the first
            // split part is always the id.
            return customId.ToString() + FILE_IDENTIFIER_SPLIT_CHARACTER + tileWithCallback.GffPreviewTile.OutputFileName;
        }

        /// <summary>
        /// Handles the TilePreviewCreated callback Action.
        /// </summary>
        /// <param name="tilePreviewIdentifier">Identifies the original tilePreviewRequest, which consists of customId and OutputFile path of the request.</param>
        /// <param name="previewPath">The preview's absolute path</param>
        /// <param name="success">A value indicating whether creation of the preview was successful</param>
        private void TilePreviewCallback(String tilePreviewIdentifier, String previewPath, Boolean success) {
            // Reached through the callback built in AddTilePreviewRequest; the identifier ties the
            // result back to the view and to the caller's output file name, not to the random name
            // the provider wrote.
            if(String.IsNullOrWhiteSpace(previewPath)) {
                LantavoTracer.TraceWarning("The tile preview path is null, empty or consist only of whitespaces.");
            }
            if(!String.IsNullOrWhiteSpace(tilePreviewIdentifier)) {
                String[] splitIdentifier = tilePreviewIdentifier.Split(FILE_IDENTIFIER_SPLIT_CHARACTER);
                String customIdString = splitIdentifier.FirstOrDefault();
                // The part after the last '|' is what gets compared with the caller's
                // OutputFileName below.
                String outputFilePath = splitIdentifier.LastOrDefault();
                Guid customId = Guid.Empty;
                if(Guid.TryParse(customIdString, out customId)) {
                    // Results for invalidated ids are dropped before any cache or callback is
                    // touched.
                    if(IsCustomIdObsolete(customId)) {
                        return;
                    }
                    List<LantavoGffPreviewTileWithCallback> requestList;
                    
                    lock(_requestResults) {
                        if(_requestResults.ContainsKey(tilePreviewIdentifier)) {
                            LantavoTracer.TraceWarning("Got another tile preview for a preview identifier that is already known. This shouldn't happen.");
                        }
                        else {
                            // Only successful paths are cached; a failed tile has no cache entry
                            // and no pending entry afterwards, so it is sent to the provider again
                            // the next time it is requested.
                            if(success) {
                                _requestResults.Add(tilePreviewIdentifier, previewPath);
                            }
                        }
                    }

                    lock(_pendingRequests) {
                        _pendingRequests.TryGetValue(customId, out requestList);
                        // A view invalidated after the obsolete check above, or longer ago than
                        // the obsolete time-out, has no pending list any more.
                        if(requestList == null) {
                            return;
                        }
                        // Matching is by the caller's output file name; at most one pending tile
                        // per name exists, because AddTilePreviewRequest refuses duplicates.
                        LantavoGffPreviewTileWithCallback removeItem = requestList.FirstOrDefault(x => String.Equals(x.GffPreviewTile.OutputFileName, outputFilePath));
                        if(!requestList.Remove(removeItem)) {
                            LantavoTracer.TraceWarning("Couldn't remove pending request list for {0}", tilePreviewIdentifier);
                        }
                        LantavoTracer.TraceDebug("tilePreviewIdentifier REMOVE for {0}", tilePreviewIdentifier);
                        // On failure the pending entry is still removed but the caller's callback
                        // is not invoked. On success the callback runs while the pending lock is
                        // held, and its exceptions are logged so the busy update below still runs.
                        if(success) {
                            if(removeItem != null) {
                                try {
                                    removeItem.Callback.Invoke(previewPath, true);
                                }
                                catch(Exception ex) {
                                    LantavoTracer.TraceException(ex);
                                }
                            }
                            else {
                                LantavoTracer.TraceInfo("There are no previews with callbacks that can be used to set the preview path.");
                            }
                        }
                        else {
                            LantavoTracer.TraceInfo("Preview creation failed.");
                        }
                    }

                    // When the last pending tile of the id is done, busy is recomputed, which
                    // reports false unless requests are queued or the source is being downloaded.
                    if(requestList.Count == 0) {
                        AddOrUpdateIsBusy(customId);
                        LantavoTracer.TraceDebug("All requests for customId {0} are finished.", customId);
                    }
                }
                else {
                    LantavoTracer.TraceWarning("Can't extract customId from tilePreviewIdentifier. {0}", tilePreviewIdentifier);
                }
            }
            else {
                LantavoTracer.TraceWarning("The tile preview identifier is null or whitespace. Can't set tile preview path.");
            }
        }

        /// <summary>
        /// Adds the tile preview request, if there are no identical requests already.
        /// </summary>
        /// <param name="customId">CustomId of the view that sends the request</param>
        /// <param name="tileWithCallback">Preview tile with a callback, which will be called after the tile has been previewed.</param>
        /// <returns>The LantavoPreviewTilePreviewRequest that can be used to start the request, or null if there exist a similar or identical request that is already being processed.</returns>
        private LantavoGffPreviewTileWithCallback AddTilePreviewRequest(Guid customId, LantavoGffPreviewTileWithCallback tileWithCallback) {
            // The tile's own scaling becomes the scaling of the tile sent to the provider.
            return AddTilePreviewRequest(customId, tileWithCallback, tileWithCallback.GffPreviewTile.Scaling);
        }

        /// <summary>
        /// Adds the tile preview request, if there are no identical requests already.
        /// </summary>
        /// <param name="customId">CustomId of the view that sends the request</param>
        /// <param name="tileWithCallback">Preview tile with a callback, which will be called after the tile has been previewed.</param>
        /// <returns>The LantavoPreviewTilePreviewRequest that can be used to start the request, or null if there exist a similar or identical request that is already being processed.</returns>
        private LantavoGffPreviewTileWithCallback AddTilePreviewRequest(Guid customId, LantavoGffPreviewTileWithCallback tileWithCallback, double scalingFactor) {
            // Returns null, adding nothing, when the id already has a pending tile with the same
            // output file name, so each tile is requested at most once per id until its result
            // arrives.
            String tilePreviewIdentifier = customId.ToString() + FILE_IDENTIFIER_SPLIT_CHARACTER + tileWithCallback.GffPreviewTile.OutputFileName;
            LantavoGffPreviewTileWithCallback tilePreviewRequest = null;
            lock(_pendingRequests) {
                List<LantavoGffPreviewTileWithCallback> requestsList;
                _pendingRequests.TryGetValue(customId, out requestsList);
                if(requestsList == null) {
                    requestsList = new List<LantavoGffPreviewTileWithCallback>();
                    // The caller's tile is what stays pending, so its callback is the one
                    // TilePreviewCallback invokes later.
                    requestsList.Add(tileWithCallback);
                    _pendingRequests.Add(customId, requestsList);
                    LantavoTracer.TraceInfo("Added preview request for {0}", tilePreviewIdentifier);
                    // Create new one, since the one passed might be for the original size.
                    tilePreviewRequest = new LantavoGffPreviewTileWithCallback(new LantavoGffPreviewTile(tileWithCallback.GffPreviewTile.Rectangle, (Int32)scalingFactor, Guid.NewGuid().ToString() + IMAGE_EXTENSION), (x, y) => TilePreviewCallback(tilePreviewIdentifier, x, y));
                }
                else {
                    if(requestsList.Count(x => String.Equals(x.GffPreviewTile.OutputFileName, tileWithCallback.GffPreviewTile.OutputFileName)) > 0) {
                        LantavoTracer.TraceInfo("Skipped preview request for {0}, because there is already one in progress.", tilePreviewIdentifier);
                        return null;
                    }
                    else {
                        requestsList.Add(tileWithCallback);
                        LantavoTracer.TraceInfo("Added preview request for {0}", tilePreviewIdentifier);
                        // The provider gets a fresh tile with the same rectangle, the scaling
                        // truncated to an integer (1.5 becomes 1) and a random "<guid>.png" file
                        // name; its callback routes the result to TilePreviewCallback with this
                        // identifier.
                        tilePreviewRequest = new LantavoGffPreviewTileWithCallback(new LantavoGffPreviewTile(tileWithCallback.GffPreviewTile.Rectangle, (Int32)scalingFactor, Guid.NewGuid().ToString() + IMAGE_EXTENSION), (x, y) => TilePreviewCallback(tilePreviewIdentifier, x, y));
                    }
                }
            }
            // Recomputed after each addition; the new pending entry makes the id busy unless it is
            // already reported so.
            AddOrUpdateIsBusy(customId);
            return tilePreviewRequest;
        }

        /// <summary>
        /// Sends (tile preview) requests to the server.
        /// </summary>
        /// <param name="previewRequests">The preview requests.</param>
        /// <param name="filterContainer">The filter container</param>
        private void SendRequests(IEnumerable<LantavoTilePreviewRequestHelper> previewRequests, LantavoTilePreviewFilterContainer filterContainer) {
            // Runs on a task started by SendTimer_Elapsed, outside the manager's locks, so results
            // may arrive while later batches are being queued.
            if(_providers?.PreviewProvider != null) {
                if(previewRequests.Any()) {
                    // The file detail and page index of the first request are used for every
                    // provider call made for this batch.
                    LantavoTilePreviewRequestHelper firstRequest = previewRequests.FirstOrDefault();
                    Dictionary<LantavoPixelSizeWithScaling, List<LantavoGffPreviewTileWithCallback>> requestsBySize = new Dictionary<LantavoPixelSizeWithScaling, List<LantavoGffPreviewTileWithCallback>>(_pixelSizeComparer);
                    foreach(LantavoTilePreviewRequestHelper request in previewRequests) {
                        String tilePreviewIdentifier = CreateTilePreviewIdentifier(request.CustomId, request.TileWithCallback);
                        String previewPath = null;
                        lock(_requestResults) {
                            _requestResults.TryGetValue(tilePreviewIdentifier, out previewPath);
                        }
                        // A cached path answers the request on a new task without any provider
                        // call.
                        if(previewPath != null) {
                            Task.Factory.StartNew(() => 
                                request.TileWithCallback.Callback.Invoke(previewPath, true)
                            );
                        }
                        else {
                            List<LantavoGffPreviewTileWithCallback> requestsWithSize;
                            // Requests with equal original size and ratio share one list, as
                            // decided by _pixelSizeComparer.
                            requestsBySize.TryGetValue(request.PreviewSizeWithScaling, out requestsWithSize);
                            if(requestsWithSize == null) {
                                requestsWithSize = new List<LantavoGffPreviewTileWithCallback>();
                                requestsBySize.Add(request.PreviewSizeWithScaling, requestsWithSize);
                            }
                            // A tile that is already pending yields null here, so its size group
                            // may stay empty and is then skipped below.
                            LantavoGffPreviewTileWithCallback tilePreviewRequest = AddTilePreviewRequest(request.CustomId, request.TileWithCallback);
                            if(tilePreviewRequest != null) {
                                requestsWithSize.Add(tilePreviewRequest);
                            }
                        }
                    }
                    // Groups are sent largest target area first, one provider call per group; for
                    // example groups with areas 40000 and 10000 are sent in that order.
                    foreach(LantavoPixelSizeWithScaling size in requestsBySize.Keys.OrderByDescending(x => x.TargetSize.Area)) {
                        if(requestsBySize[size].Count > 0) {
                            _providers.PreviewProvider.RequestTilePreview(firstRequest.FileDetail, firstRequest.PageIndex, requestsBySize[size], size, filterContainer);
                        }
                    }
                }
                else {
                    LantavoTracer.TraceWarning("Request queue is empty.");
                }
            }
            else {
                LantavoTracer.TraceWarning("PreviewProvider is missing.");
            }
        }

        private void SendRequests2(IEnumerable<LantavoTilePreviewRequestHelper> previewRequests, LantavoTilePreviewFilterContainer filterContainer) {
        }

        #endregion // Event Handling
        #endregion // Events

        #region INotifyPropertyChanged Implementation

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">The property that has a new value.</param>
		private void OnPropertyChanged(String propertyName) {
			PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
		}

        #endregion // INotifyPropertyChanged Implementation

        /// <summary>
        /// Holds one queued request exactly as passed to RequestTilePreview until its batch is
        /// sent.
        /// </summary>
        private class LantavoTilePreviewRequestHelper {
            public LantavoFileDetail FileDetail { get; private set; }
            public Int32 PageIndex { get; private set; }
            public Guid CustomId { get; private set; }
            public LantavoGffPreviewTileWithCallback TileWithCallback { get; private set; }
            public LantavoPixelSizeWithScaling PreviewSizeWithScaling { get; private set; }

            public LantavoTilePreviewRequestHelper(LantavoFileDetail fileDetail, Int32 pageIndex, Guid customId, LantavoGffPreviewTileWithCallback tile, LantavoPixelSizeWithScaling previewSizeWithScaling) {
                this.FileDetail = fileDetail;
                this.PageIndex = pageIndex;
                this.CustomId = customId;
                this.TileWithCallback = tile;
                this.PreviewSizeWithScaling = previewSizeWithScaling;
            }
        }

        private class LantavoPixelSizeWithScalingComparer : IEqualityComparer<LantavoPixelSizeWithScaling> {
            /// <summary>
            /// Two sizes are equal when original width, height and original-to-target ratio all
            /// match; two nulls are equal, while a null and a value are not.
            /// </summary>
            public Boolean Equals(LantavoPixelSizeWithScaling x, LantavoPixelSizeWithScaling y) {
                if(Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
                    return Object.ReferenceEquals(x, null) && Object.ReferenceEquals(y, null);
                else
                    return x.OriginalPixelSize.Height == y.OriginalPixelSize.Height && x.OriginalPixelSize.Width == y.OriginalPixelSize.Width && x.OriginalSizeToTargetSizeRatio == y.OriginalSizeToTargetSizeRatio;
            }

            public Int32 GetHashCode(LantavoPixelSizeWithScaling obj) {
                if(Object.ReferenceEquals(obj, null)) throw new ArgumentNullException("obj");
                // The hash is the target area truncated to an integer; a null argument throws.
                return (Int32)obj.TargetSize.Area;
            }
        }
    }
}
