/*
 * Keeps the client's mailbox lists in step with the service and carries mailbox browsing,
 * authentication, connection tests and transfers between callers and the service.
 * UpdateMailboxesViaExecutionHelperAsync, the worker of the executor registered for mailbox
 * changes, merges the service's mailboxes into AllMailboxes. AllMailboxes_CollectionChanged and
 * Mailbox_PropertyChanged then mirror its visible and active entries into AvailableMailboxes.
 * Browsing requests leave on background tasks and return through the ServiceCallback methods,
 * matched either by request id to a stored callback or through the (mailbox key, request type)
 * catalog that feeds a LantavoMailboxHelper. Mailbox transfers record a transfer id to target file
 * map that the thumbnail download hooks use to place the finished file.
 */
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.LogicInterfaces;
using De.Lantavo.Common.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using De.Lantavo.Common.Localization;

namespace De.Lantavo.Client.Common.Controllers
{
    /// <summary>
    /// Serves both as the caller-facing mailbox API and as the receiver of service callbacks:
    /// requests leave through CommunicationContext, and their answers come back through the
    /// ServiceCallback methods in the ILantavoMailboxControllerService region.
    /// </summary>
    public class LantavoMailboxController : LantavoController, ILantavoMailboxController, ILantavoServiceCallbackMailbox
    {
        #region fields

        /// <summary>
        /// Holds one LantavoMailboxHelper per caller-chosen Guid key, created lazily by
        /// GetMailboxHelper. The same key is the first half of each _mailboxRequestCatalog key,
        /// which is how a response finds the helper it must update.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, LantavoMailboxHelper> _mailboxHelperCatalog;

        /// <summary>
        /// Holds only the latest request per (helper key, request type), because SendMailboxRequest
        /// overwrites the slot. A response to a superseded request therefore no longer finds its
        /// RequestId, and the OldCall handlers take their obsolete branch.
        /// </summary>
        protected readonly ConcurrentDictionary<Tuple<Guid, LantavoMailboxRequestType>, LantavoMailboxRequest> _mailboxRequestCatalog;

        /// <summary>
        /// Becomes true only after a logged-on update has fetched the module list. An update that
        /// runs while logged off sets it back to false, so the next logged-on update fetches the
        /// modules again.
        /// </summary>
        private bool _availableMailboxesInitialized = false;

        private ILantavoAuthenticationProvider _authenticationProvider;

        //update executors
        private readonly LantavoTaskExecutionHelper _executorUpdateMailboxes;

        /// <summary>
        /// TransferMailbox fills this under a fresh transfer id. GetDownloadPath reads the entry,
        /// and InformDownloadFinished removes it once the thumbnail download carrying that id as
        /// its custom id completes.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, ILantavoFileInfo> _transferIdToTargetFileCatalog;

        #endregion fields

        public LantavoMailboxController(ILantavoCommunicationContext communicationContext, ILantavoChangesManager changesManager, ILantavoConnectionController connectionController, ILantavoAuthenticationProvider authenticationProvider)
            : base(communicationContext, changesManager, connectionController)
        {
            // The provider is required because its PropertyChanged event is subscribed below and
            // DoServiceMailboxRequest reads its Authentication value.
            if (authenticationProvider == null)
            {
                throw new ArgumentNullException("authenticationProvider");
            }

            _authenticationProvider = authenticationProvider;
            // A change of authentication resets the connection state of some website mailboxes;
            // see AuthenticationProvider_PropertyChanged.
            _authenticationProvider.PropertyChanged += AuthenticationProvider_PropertyChanged;

            // The backing collections must exist before the AllMailboxes getter is used for the
            // CollectionChanged subscription further down.
            _allMailboxes = new ObservableCollection<LantavoMailboxInfo>();
            _availableMailboxModules = new ObservableCollection<LantavoMailboxType>();
            _availableMailboxes = new ObservableCollection<LantavoMailboxInfo>();

            _availableMailboxesInitialized = false;

            _mailboxHelperCatalog = new ConcurrentDictionary<Guid, LantavoMailboxHelper>();
            _mailboxRequestCatalog = new ConcurrentDictionary<Tuple<Guid, LantavoMailboxRequestType>, LantavoMailboxRequest>();
            _transferIdToTargetFileCatalog = new ConcurrentDictionary<Guid, ILantavoFileInfo>();
            // The executor runs UpdateMailboxesViaExecutionHelperAsync as its worker.
            _executorUpdateMailboxes = new LantavoTaskExecutionHelper("MailboxController-UpdateMailboxes")
                                            .SetWorker(UpdateMailboxesViaExecutionHelperAsync);

            // This subscription is made after all collections exist. From here on, every change to
            // AllMailboxes is mirrored into AvailableMailboxes and controls whether a mailbox's
            // PropertyChanged is handled.
            AllMailboxes.CollectionChanged += AllMailboxes_CollectionChanged;

            // Passes the base class a change dictionary that pairs LantavoChanges.Mailboxes with
            // the update executor, plus an empty executor array.
            FinalizeConstructor(null, new LantavoController.ChangeDictionary()
            {
                { LantavoChanges.Mailboxes, _executorUpdateMailboxes }
            }, new LantavoTaskExecutionHelper[0]);
        }

        /// <summary>
        /// Marks mailboxes as NotChecked when the provider's Authentication property changes, so
        /// their connection state is no longer shown as valid for the previous user. Exceptions are
        /// traced rather than thrown back into the event source.
        /// </summary>
        private void AuthenticationProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "Authentication")
                {
                    // Only mailboxes in the Website group with UseUserEmailAsRecipient set are
                    // reset; all other mailboxes keep their LastValidState.
                    foreach (var mailbox in AllMailboxes.Where(x => x.UseUserEmailAsRecipient == true && x.Group == LantavoMailboxGroup.Website))
                    {
                        mailbox.LastValidState = LantavoMailboxConnectionStatus.NotChecked;
                    }
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>When the main collection changes update the visible list</summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="NotifyCollectionChangedEventArgs"/></param>
        private void AllMailboxes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Add, Remove and Replace share one branch: OldItems is set for Remove and
                // Replace, and NewItems is set for Add and Replace, so each action takes only the
                // parts that apply to it.
                switch (e.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                        if (e.OldItems != null)
                        {
                            LantavoMailboxInfo mailbox = null;
                            foreach (object item in e.OldItems)
                            {
                                mailbox = item as LantavoMailboxInfo;
                                if (mailbox != null)
                                {
                                    // Unsubscribing before the removal means a removed mailbox's
                                    // later IsVisible or IsActive changes can no longer put it
                                    // back into AvailableMailboxes.
                                    mailbox.PropertyChanged -= Mailbox_PropertyChanged;
                                    AvailableMailboxes.Remove(mailbox);
                                }
                            }
                        }
                        if (e.NewItems != null)
                        {
                            LantavoMailboxInfo mailbox = null;
                            foreach (object item in e.NewItems)
                            {
                                mailbox = item as LantavoMailboxInfo;
                                if (mailbox != null)
                                {
                                    mailbox.PropertyChanged += Mailbox_PropertyChanged;
                                    // A new mailbox appears in AvailableMailboxes only if it is
                                    // already visible and active. Otherwise the subscription above
                                    // adds it once those flags become true.
                                    UpdateAvailableMailboxesBy(mailbox);
                                }
                            }
                        }
                        break;

                    // A Reset carries no item lists, so AvailableMailboxes is emptied from its own
                    // contents. The ToList snapshot keeps the loop from enumerating the collection
                    // while it removes items from it.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        LantavoMailboxInfo oldMailboxReset = null;
                        foreach (var item in AvailableMailboxes.ToList())
                        {
                            oldMailboxReset = item;
                            if (oldMailboxReset != null)
                            {
                                oldMailboxReset.PropertyChanged -= Mailbox_PropertyChanged;
                                AvailableMailboxes.Remove(oldMailboxReset);
                            }
                        }
                        break;
                    // A Move changes no membership, so only mailboxes already in
                    // AvailableMailboxes are repositioned. If any in-place update reports false,
                    // one full reorder by LantavoMailboxInfo.CreateSortKey runs after the loop.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                        var reorderAvailableMailboxes = false;
                        foreach (var item in e.NewItems)
                        {
                            var mbi = item as LantavoMailboxInfo;
                            if (this.AvailableMailboxes.Contains(mbi))
                            {
                                if (!this.AvailableMailboxes.UpdateMailboxPosition(mbi))
                                {
                                    reorderAvailableMailboxes = true;
                                }
                            }
                        }

                        if (reorderAvailableMailboxes)
                        {
                            AvailableMailboxes.ReorderCollection(LantavoMailboxInfo.CreateSortKey);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>Handles the PropertyChanged event of the mailbox control. Check the "IsVisible" and "IsActive" attributes,
        /// so that the AvailableMailboxes roll up correctly</summary>
        /// <param name="sender"><see cref="object"/></param>
        /// <param name="e"><see cref="PropertyChangedEventArgs"/></param>
        private async void Mailbox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // The event can be raised on any thread, so the membership check is queued on the
                // dispatcher at normal priority. Because the method is async void, exceptions are
                // caught and traced here instead of escaping.
                await LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
                {
                    // Only these two properties decide membership in AvailableMailboxes; other
                    // property changes are ignored.
                    if (e.PropertyName == "IsVisible" || e.PropertyName == "IsActive")
                    {
                        var mailboxInfo = sender as LantavoMailboxInfo;
                        UpdateAvailableMailboxesBy(mailboxInfo);
                    }
                });
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>Checks and update list of available mailboxes</summary>
        /// <param name="mailboxInfo">The mailbox information.</param>
        private void UpdateAvailableMailboxesBy(LantavoMailboxInfo mailboxInfo)
        {
            // Example: a listed mailbox whose IsActive turns false is removed by the first check
            // and not re-added by the second. An unlisted mailbox with IsVisible and IsActive both
            // true is inserted through InsertMailboxInfo. A null mailbox changes nothing.
            if (mailboxInfo != null)
            {
                if (this.AvailableMailboxes.Contains(mailboxInfo))
                {
                    if (!mailboxInfo.IsVisible || !mailboxInfo.IsActive)
                    {
                        this.AvailableMailboxes.Remove(mailboxInfo);
                    }
                }
                if (!this.AvailableMailboxes.Contains(mailboxInfo) && mailboxInfo.IsVisible && mailboxInfo.IsActive)
                {
                    AvailableMailboxes.InsertMailboxInfo(mailboxInfo);
                }
            }
        }

        /// <summary>Updates receive folders, send folders and service hotfolders via an LantavoExecutionHelper</summary>
        /// <returns><see cref="Task"/>.</returns>
        private async Task UpdateMailboxesViaExecutionHelperAsync()
        {
            // The login state is read once, so both fetches below and the reset of
            // _availableMailboxesInitialized agree on it.
            var getLatest = ConnectionController.IsLoggedOn;
            // When logged off, or when the service yields null, latestAllMailboxes is empty. The
            // removal step below then drops every mailbox that is not local.
            var latestAllMailboxes = ((getLatest ? await GetLatestMailboxesAsync() : null) ?? new LantavoMailboxInfo[0]).ToList();
            IEnumerable<LantavoMailboxType> latestAvailableMailboxModules = null;
            // Trace: logged off gives an empty module list and sets the flag to false. The first
            // logged-on run fetches the modules and sets the flag to true. Later logged-on runs
            // leave latestAvailableMailboxModules null, and the module collection stays untouched.
            if (!getLatest || !_availableMailboxesInitialized)
            {
                latestAvailableMailboxModules = (getLatest ? await GetLatestAvailableMailboxModulesAsync() : null) ?? new LantavoMailboxType[0];
                _availableMailboxesInitialized = getLatest;
            }

            // The list changes run on the dispatcher under AllMailboxesUpdateLock, the same lock
            // CreateNewMailbox holds while inserting, so the two cannot interleave.
            await LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
            {
                lock (AllMailboxesUpdateLock)
                {
                    var reorderAllMailboxes = false;

                    //remove old
                    foreach (var oldItem in AllMailboxes.Where(x => !latestAllMailboxes.Any(y => y.Id == x.Id) && !x.IsLocal).ToList())
                    {
                        AllMailboxes.Remove(oldItem);
                    }
                    //update or add new
                    foreach (var item in latestAllMailboxes.ToList())
                    {
                        // Existing mailboxes are matched by Id and updated in place, so references
                        // held by AvailableMailboxes and by bound views stay the same objects.
                        var existingItem = AllMailboxes.FirstOrDefault(x => x.Id == item.Id);
                        if (existingItem == null)
                        {
                            AllMailboxes.InsertMailboxInfo(item);
                        }
                        else
                        {
                            existingItem.CopyContentFrom(item, true);
                            // A false result from UpdateMailboxPosition marks the list for a
                            // single full reorder after the loop, instead of one reorder per
                            // mailbox.
                            if (!AllMailboxes.UpdateMailboxPosition(existingItem))
                            {
                                reorderAllMailboxes = true;
                            }
                        }
                    }

                    if (reorderAllMailboxes)
                    {
                        AllMailboxes.ReorderCollection(LantavoMailboxInfo.CreateSortKey);
                    }

                    //update AvailableMailboxModules
                    if (latestAvailableMailboxModules != null)
                    {
                        // The module list is replaced as a whole. When logged off, the empty array
                        // clears it.
                        AvailableMailboxModules.Clear();
                        foreach (var item in latestAvailableMailboxModules)
                        {
                            AvailableMailboxModules.Add(item);
                        }
                    }
                }
            });
        }

        /// <summary>Gets all mailboxes from the service</summary>
        /// <returns><see cref="Task"/></returns>
        private Task<IEnumerable<LantavoMailboxInfo>> GetLatestMailboxesAsync()
        {
            try
            {
                // The catch covers exceptions thrown while starting the call. A fault of the
                // returned task surfaces where that task is awaited.
                return CommunicationContext.ExecuteAsync(service => service.ServiceGetMailboxes(), "service.ServiceGetMailboxes()");
            }
            catch (Exception)
            {
                // A null result is replaced by an empty array in
                // UpdateMailboxesViaExecutionHelperAsync.
                return Task.FromResult((IEnumerable<LantavoMailboxInfo>)null);
            }
        }

        /// <summary>Gets latest available mailbox modules. These can be used for new or edited mailboxes.</summary>
        /// <returns><see cref="Task"/></returns>
        private Task<IEnumerable<LantavoMailboxType>> GetLatestAvailableMailboxModulesAsync()
        {
            try
            {
                // Same pattern as GetLatestMailboxesAsync: a synchronous failure yields a task
                // with a null result.
                return CommunicationContext.ExecuteAsync(service => service.ServiceGetAvailableMailboxModules(), "service.ServiceGetAvailableMailboxModules()");
            }
            catch (Exception)
            {
                return Task.FromResult((IEnumerable<LantavoMailboxType>)null);
            }
        }

        /// <summary>
        /// Raises ServerFileUploadFinished with this controller as sender.
        /// </summary>
        private void OnServerFileUploadFinished(LantavoServerFileUploadFinishedEventArgs e)
        {
            LantavoNewToolsPortable.Raise(ServerFileUploadFinished, this, e);
        }

        private void OnServerFileUploadFinished(Guid requestId, Boolean success)
        {
            OnServerFileUploadFinished(new LantavoServerFileUploadFinishedEventArgs(requestId, success));
        }

        private void DoServiceMailboxRequest(Guid mailboxKey, LantavoMailboxRequestType requestType, ILantavoFileInfoBasic source)
        {
            LantavoTracer.TraceInfo("Starting mailbox request {0}", requestType);

            var request = new LantavoMailboxRequest(requestType, source);
            var authenticationValue = _authenticationProvider.Authentication;
            // The null-conditional chain leaves UserEmailAddress null when there is no
            // authentication or no user, rather than throwing.
            request.UserEmailAddress = authenticationValue?.User?.Email;
            SendMailboxRequest(mailboxKey, request);
        }

        private void SendMailboxRequest(Guid mailboxKey, LantavoMailboxRequest request)
        {
            // The request is stored before it is sent, so a fast callback can already find it by
            // RequestId. Any earlier request of the same type for this key is overwritten and
            // becomes obsolete.
            _mailboxRequestCatalog[new Tuple<Guid, LantavoMailboxRequestType>(mailboxKey, request.RequestType)] = request;

            LantavoMailboxInfo sourceMailboxInfo = null;

            if (request != null)
            {
                // The affected mailbox is taken from SourceMailboxObject for browsing and
                // connection requests, and from TestPathObject for path tests.
                if (request.SourceMailboxObject != null)
                {
                    sourceMailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == request.SourceMailboxObject.MailboxId);
                }
                else if (request.TestPathObject != null)
                {
                    sourceMailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == request.TestPathObject.MailboxId);
                }

                // GetRoot requests leave LastValidState alone, both here and when their response
                // arrives. Every other request shows Checking until the response sets Connected or
                // an error sets NotConnected.
                if (sourceMailboxInfo != null && request.RequestType != LantavoMailboxRequestType.GetRoot)
                {
                    LantavoDispatcherHelper.RunNormalPriorityAsync(() => sourceMailboxInfo.LastValidState = LantavoMailboxConnectionStatus.Checking);
                }
            }

            // The service call runs on a background task, so the caller returns before the service
            // answers; the result arrives only through the callbacks.
            Task.Factory.StartNew(() =>
            {
                CommunicationContext.Execute(service => service.ServiceMailboxRequest(request), "service.ServiceMailboxRequest(request)");
            });
        }

        #region ILantavoMailboxController interface

        public void AddOrUpdateListEntry(LantavoMailboxInfo mailbox)
        {
            // Local mailboxes and null are not sent to the service.
            if (mailbox != null && !mailbox.IsLocal)
            {
                CommunicationContext.Execute(service => service.ServiceAddUpdateMailboxes(new LantavoMailboxInfo[] { mailbox }), "service.ServiceAddUpdateMailboxes(new LantavoMailboxInfo[] { mailbox })");
            }
        }

        public void CustomFilesToMailbox(Guid requestId, LantavoCustomUploadCategory requestedFileType, Int32 mailboxId, String path)
        {
            // Passed straight to the service. Completion is reported later through
            // ServiceCallbackHandleServerFileUpload and the ServerFileUploadFinished event.
            CommunicationContext.Execute(service => service.ServiceCustomFilesToMailbox(requestId, requestedFileType, mailboxId, path), "service.ServiceCustomFilesToMailbox(requestId,requestedFileType,mailboxId,path)");
        }

        /// <summary>
        /// Raised from ServiceCallbackHandleServerFileUpload with the request id and the success
        /// flag.
        /// </summary>
        public event EventHandler<LantavoServerFileUploadFinishedEventArgs> ServerFileUploadFinished;

        #endregion ILantavoMailboxController interface

        #region ILantavoMailboxChangeable interface

        /// <summary>
        /// The setter is private and raises PropertyChanged only when a different collection
        /// instance is assigned.
        /// </summary>
        public ObservableCollection<LantavoMailboxInfo> AllMailboxes
        {
            get
            {
                return _allMailboxes;
            }
            private set
            {
                if (_allMailboxes == value)
                {
                    return;
                }

                _allMailboxes = value;
                OnPropertyChanged(AllMailboxesPropertyName);
            }
        }

        /// <summary>
        /// Holds the subset of AllMailboxes that is both visible and active. It is maintained only
        /// by the CollectionChanged and PropertyChanged handlers above.
        /// </summary>
        public ObservableCollection<LantavoMailboxInfo> AvailableMailboxes
        {
            get
            {
                return _availableMailboxes;
            }
            private set
            {
                if (_availableMailboxes == value)
                {
                    return;
                }

                _availableMailboxes = value;
                OnPropertyChanged(AvailableMailboxesPropertyName);
            }
        }

        /// <summary>
        /// Holds the mailbox types offered for new or edited mailboxes, refilled by
        /// UpdateMailboxesViaExecutionHelperAsync.
        /// </summary>
        public ObservableCollection<LantavoMailboxType> AvailableMailboxModules
        {
            get
            {
                return _availableMailboxModules;
            }
            private set
            {
                if (_availableMailboxModules == value)
                {
                    return;
                }

                _availableMailboxModules = value;
                OnPropertyChanged(AvailableMailboxModulesPropertyName);
            }
        }

        /// <summary>
        /// Maps request id to the caller's callback and the time of the request. Entries are added
        /// and removed when their response or error arrives; the dictionary is written from the caller's
        /// thread and read from service callbacks.
        /// </summary>
        private ConcurrentDictionary<Guid, Tuple<Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException>, DateTime>> _requestIdToCallbackDictionary = new ConcurrentDictionary<Guid, Tuple<Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException>, DateTime>>();

        /// <summary>
        /// Requests the root of a mailbox and answers through updateCallback instead of a
        /// LantavoMailboxHelper. No catalog entry is written and LastValidState is not touched,
        /// matching the rule that GetRoot never changes connection state.
        /// </summary>
        public void GetRootObjectForMailboxRoot(int mailboxId, Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException> updateCallback)
        {
            // The mailbox id is wrapped as the request source, so the service knows which
            // mailbox's root to return.
            var sourceMbo = new LantavoFileInfoBasic(mailboxId);
            LantavoTracer.TraceInfo("Starting mailbox request {0}", LantavoMailboxRequestType.GetRoot);

            var request = new LantavoMailboxRequest(LantavoMailboxRequestType.GetRoot, sourceMbo);

            // Each request carries a fresh RequestId, so TryAdd always adds.
            _requestIdToCallbackDictionary.TryAdd(request.RequestId, new Tuple<Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException>, DateTime>(updateCallback, DateTime.Now));
            // The send runs after the callback is registered, so even an immediate response finds
            // it.
            Task.Factory.StartNew(() =>
            {
                CommunicationContext.Execute(service => service.ServiceMailboxRequest(request), "service.ServiceMailboxRequest(request)");
            });
        }

        /// <summary>
        /// Requests the children of a mailbox object for a callback-based caller. Unlike
        /// GetRootObjectForMailboxRoot, it marks the mailbox as Checking while the request is open.
        /// </summary>
        public void GetChildrenForMailboxObject(LantavoMailboxObject parent, Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException> updateCallback)
        {
            LantavoTracer.TraceInfo("Starting mailbox request {0}", LantavoMailboxRequestType.GetChildren);

            var request = new LantavoMailboxRequest(LantavoMailboxRequestType.GetChildren, parent);

            if (request != null && request.SourceMailboxObject != null)
            {
                var sourceMailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == request.SourceMailboxObject.MailboxId);

                if (sourceMailboxInfo != null)
                {
                    LantavoDispatcherHelper.RunNormalPriorityAsync(() => sourceMailboxInfo.LastValidState = LantavoMailboxConnectionStatus.Checking);
                }
            }

            // Registration comes before the send for the same reason as in
            // GetRootObjectForMailboxRoot. The stored time is not read by the shown code.
            _requestIdToCallbackDictionary.TryAdd(request.RequestId, new Tuple<Action<IEnumerable<LantavoMailboxObject>, LantavoMailboxException>, DateTime>(updateCallback, DateTime.Now));
            Task.Factory.StartNew(() =>
            {
                CommunicationContext.Execute(service => service.ServiceMailboxRequest(request), "service.ServiceMailboxRequest(request)");
            });
        }

        /// <summary>Completes the mailbox authentication. Use this, when you have finished waiting for authentication.</summary>
        /// <param name="requestIdForFinishAuthentication">The request id for finish authentication.</param>
        /// <param name="canceled">if set to <c>true</c> the user noticeably canceled the authentication.</param>
        public void FinishMailboxAuthenticationNeeded(Guid requestIdForFinishAuthentication, Boolean canceled)
        {
            // This is a linear search over the catalog values. When nothing matches,
            // FirstOrDefault returns a default KeyValuePair whose Value is null, so no call is
            // made.
            var oldRequestKeyValuePair = _mailboxRequestCatalog.FirstOrDefault(x => x.Value.RequestId == requestIdForFinishAuthentication);
            if (oldRequestKeyValuePair.Value != null)
            {
                // The stored original request is sent back together with the caller's canceled
                // flag, so the service can resume or drop it.
                CommunicationContext.Execute(service => service.ServiceMailboxAuthentication(oldRequestKeyValuePair.Value, canceled), "service.ServiceMailboxAuthentication(request, canceled)");
            }
        }

        public void DispatchAuthorizationCode(Guid requestID, String authorizationCode)
        {
            // Passed straight to the service with no lookup of the original request.
            CommunicationContext.Execute(service => service.ServiceDispatchAuthorizationCode(requestID, authorizationCode), "service.ServiceDispatchAuthorizationCode(requestID, authorizationCode)");
        }

        public void DispatchAuthorizationCompleted(Guid requestID)
        {
            // Same lookup as in FinishMailboxAuthenticationNeeded. A request superseded in the
            // catalog is no longer found, which leads to the trace below.
            var requestKeyValuePair = _mailboxRequestCatalog.FirstOrDefault(x => x.Value.RequestId == requestID);
            if (requestKeyValuePair.Value != null)
            {
                CommunicationContext.Execute(service => service.ServiceMailboxAuthentication(requestKeyValuePair.Value, false), "service.ServiceMailboxAuthentication(request, canceled)");
            }
            else
            {
                LantavoTracer.TraceInfo("Can't complete authentication, because the original request for the request id {0} doesn't exist anymore.", requestID);
            }
        }

        /// <summary>
        /// Asks the service to create a mailbox of the given type and then fills in local defaults.
        /// Returns null when the service returns null.
        /// </summary>
        public LantavoMailboxInfo CreateNewMailbox(LantavoMailboxType mailboxType)
        {
            if (mailboxType == null)
            {
                throw new ArgumentNullException(nameof(mailboxType));
            }

            LantavoMailboxInfo mailbox = null;
            // The service call, the insertion and the defaults all happen under the list lock, so
            // an update pass cannot run between them.
            lock (AllMailboxesUpdateLock)
            {
                mailbox = CommunicationContext.Execute(service => service.ServiceCreateMailbox(mailboxType), "service.ServiceCreateMailbox(mailboxType)");
                if (mailbox != null)
                {
                    AllMailboxes.InsertMailboxInfo(mailbox);
                    // The display name is set after insertion to the localized default for new
                    // mailboxes.
                    mailbox.DisplayName = LantavoLocalization.CurrentCulture.Culture.GetLocalizedStringForKey("_EditorString_NewMailboxName");
                    // A default naming scheme is set only when the type lists NamingScheme among
                    // its required fields.
                    if (mailboxType.RequiredFields.HasFlag(LantavoMailboxSetupFields.NamingScheme))
                    {
                        mailbox.NamingSchema = LantavoLocalization.CurrentCulture.Culture.GetLocalizedStringForKey("_EditorString_MailboxDefaultNamingScheme");
                    }

                    // Both flags are set after insertion. The PropertyChanged subscription made
                    // when the mailbox joined AllMailboxes then re-checks it and places it in
                    // AvailableMailboxes.
                    mailbox.IsVisible = true;
                    mailbox.IsActive = true;
                }
            }
            return mailbox;
        }

        public void EmptyMailbox(int mailboxId)
        {
            // Passed straight to the service; nothing in the local lists changes here.
            CommunicationContext.Execute(service => service.ServiceEmptyMailbox(mailboxId), "service.ServiceEmptyMailbox(mailboxId)");
        }

        public void TransferMailbox(Int32 mailboxId, ILantavoFileInfo targetFile)
        {
            var transferId = Guid.NewGuid();
            // The target is recorded under a new transfer id before the service is asked, so the
            // download hooks can resolve that id when the file arrives.
            _transferIdToTargetFileCatalog.TryAdd(transferId, targetFile);
            CommunicationContext.Execute(service => service.ServiceTransferMailbox(mailboxId, transferId), "service.ServiceTransferMailbox(mailboxId, transferId)");
        }

        public void SetCurrentDirectory(Guid mailboxKey, LantavoMailboxObject directory)
        {
            // toParent false selects the children mode of DoSetCurrentDirectory.
            DoSetCurrentDirectory(mailboxKey, false, directory, null);
        }

        public void SetCurrentDirectoryToParent(Guid mailboxKey, LantavoMailboxObject directory)
        {
            // toParent true asks the service for the parent of directory.
            DoSetCurrentDirectory(mailboxKey, true, directory, null);
        }

        public void SetCurrentDirectoryToRoot(Guid mailboxKey, LantavoMailboxInfo mailbox)
        {
            // toParent null selects root mode, which uses mailbox instead of directory.
            DoSetCurrentDirectory(mailboxKey, null, null, mailbox);
        }

        public void TestMailboxConnection(Guid mailboxHelperKey, Int32 mailboxId)
        {
            // This goes through the ILantavoFileInfoBasic overload, which also attaches the
            // signed-in user's email to the request.
            DoServiceMailboxRequest(mailboxHelperKey, LantavoMailboxRequestType.TestMailboxConnection, new LantavoFileInfoBasic(mailboxId));
        }

        public void TestScanToFileDestinationPath(Guid mailboxKey, LantavoScanSetting scanSetting, string currentNamingSchema, int namingSchemaCounter)
        {
            // The LantavoMailboxTestPathObject argument binds to the protected virtual overload,
            // an exact type match, so path tests carry no user email. The request's key slot is
            // (mailboxKey, TestPath).
            DoServiceMailboxRequest(mailboxKey, LantavoMailboxRequestType.TestPath,
                new LantavoMailboxTestPathObject(scanSetting.FileMailboxId, scanSetting.FileDestinationFolder, scanSetting.FileName, scanSetting.FileFormatOutputSetting.DefaultExtension, scanSetting.DoIncrementFileName, currentNamingSchema, namingSchemaCounter));
        }

        public LantavoMailboxHelper GetMailboxHelper(Guid mailboxKey)
        {
            // Returns the helper for the key, creating one if none exists. Under a race the
            // ConcurrentDictionary factory may run more than once, but only one helper is stored
            // and returned.
            return _mailboxHelperCatalog.GetOrAdd(mailboxKey, key => new LantavoMailboxHelper(this, key));
        }

        public bool RemoveMailboxHelper(Guid mailboxKey)
        {
            LantavoMailboxHelper _;
            // Returns false when no helper exists for the key.
            return _mailboxHelperCatalog.TryRemove(mailboxKey, out _);
        }

        public LantavoMailboxHelper GetMailboxHelperByChildrenObject(object childrenObject)
        {
            // Returns the first helper whose Children is this object, or null. If several match,
            // which one comes first depends on the dictionary's enumeration order.
            return _mailboxHelperCatalog.Where(q => q.Value.Children == childrenObject).Select(s => s.Value).FirstOrDefault();
        }

        public Guid GetMailboxKeyByChildrenObject(object childrenObject)
        {
            // Returns Guid.Empty when no helper's Children matches.
            return _mailboxHelperCatalog.Where(q => q.Value.Children == childrenObject).Select(s => s.Key).FirstOrDefault();
        }

        public Guid GetMailboxKeyByMailboxHelper(object mailboxHelper)
        {
            // Matches by helper identity and returns Guid.Empty when not found.
            return _mailboxHelperCatalog.Where(q => q.Value == mailboxHelper).Select(s => s.Key).FirstOrDefault();
        }

        public void InvalidateLastValidState(int mailboxId)
        {
            var mailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == mailboxId);
            if (mailboxInfo != null)
            {
                // An unknown mailbox id changes nothing. A known one is reset to NotChecked on the
                // dispatcher.
                LantavoDispatcherHelper.RunNormalPriorityAsync(() => mailboxInfo.LastValidState = LantavoMailboxConnectionStatus.NotChecked);
            }
        }

        #endregion ILantavoMailboxChangeable interface

        #region ILantavoMailboxControllerService interface

        /// <summary>
        /// Dispatches a service response. Callback-based requests, those made by
        /// GetRootObjectForMailboxRoot and GetChildrenForMailboxObject, are served first. Any other
        /// id falls through to the catalog-based handler.
        /// </summary>
        public void ServiceCallbackHandleMailboxResponseMailboxObjects(Guid requestId, LantavoMailboxResponse mailboxResponse)
        {
            if (mailboxResponse == null) { return; }

            // TryRemove makes each callback fire at most once, even if a response were delivered
            // twice.
            if(_requestIdToCallbackDictionary.TryRemove(requestId, out var tuple))
            {
                var callback = tuple.Item1;
                if (callback != null)
                {
                    switch(mailboxResponse.RequestType)
                    {
                        case LantavoMailboxRequestType.GetRoot:
                            // A GetRoot response carries a single MailboxObject, so it is wrapped
                            // in a one-element array to fit the callback's signature.
                            callback(new[] { mailboxResponse.MailboxObject }, null);
                            break;
                        case LantavoMailboxRequestType.GetChildren:
                            callback(mailboxResponse.MailboxObjects, null);
                            break;
                        default:
                            // Only GetRoot and GetChildren are sent with callbacks, so other
                            // request types are traced here.
                            LantavoTracer.TraceThisCannotHappen("The new file picker handles only the GetChildren and GetRoot requests.");
                            break;
                    }
                }
            }
            else { ServiceCallbackHandleMailboxResponseMailboxObjectsOldCall(requestId, mailboxResponse); }
        }

        /// <summary>
        /// Applies a response to the LantavoMailboxHelper whose key owns the request. It first
        /// updates the mailbox's connection state, then acts on the request type.
        /// </summary>
        private void ServiceCallbackHandleMailboxResponseMailboxObjectsOldCall(Guid requestId, LantavoMailboxResponse mailboxResponse)
        {
            if (mailboxResponse == null) { return; }
            LantavoMailboxRequest request;
            Tuple<Guid, LantavoMailboxRequestType> requestKey;
            // Both lookups must succeed: the first finds the key whose stored request has this
            // RequestId, the second fetches that request.
            if (_mailboxRequestCatalog.TryGetKey(x => x.RequestId == requestId, out requestKey) && _mailboxRequestCatalog.TryGetValue(requestKey, out request))
            {
                // The helper key is the first element of the catalog key; the helper is created if
                // it has been removed in the meantime.
                var mailboxHelper = GetMailboxHelper(requestKey.Item1);

                LantavoMailboxInfo mailboxInfo = null;

                if (request != null)
                {
                    // Int32.MinValue is only a starting value; each branch below replaces it with
                    // a real mailbox id.
                    var mailboxId = Int32.MinValue;
                    if (request.RequestType == LantavoMailboxRequestType.TestPath)
                    {
                        // Path tests carry their mailbox id in TestPathObject; all other request
                        // types carry it in SourceMailboxObject.
                        mailboxId = request.TestPathObject.MailboxId;
                    }
                    else
                    {
                        mailboxId = request.SourceMailboxObject.MailboxId;
                    }
                    mailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == mailboxId);

                    // Any answer means the mailbox was reachable, so it becomes Connected. GetRoot
                    // is excluded, in line with SendMailboxRequest.
                    if (mailboxInfo != null && request.RequestType != LantavoMailboxRequestType.GetRoot)
                    {
                        LantavoDispatcherHelper.RunNormalPriorityAsync(() => mailboxInfo.LastValidState = LantavoMailboxConnectionStatus.Connected);
                    }
                }

                LantavoTracer.TraceInfo("Handling mailbox request {0}", request.RequestType);
                switch (request.RequestType)
                {
                    case LantavoMailboxRequestType.GetRoot:
                    case LantavoMailboxRequestType.GetParent:
                        // GetRoot and GetParent both answer with one object that becomes the
                        // helper's new location; a null object is traced and skipped.
                        if (mailboxResponse.MailboxObject == null)
                        {
                            LantavoTracer.TraceInfo("The mailbox response object for the request type {0} is null.", request.RequestType);
                            break;
                        }
                        LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
                             mailboxHelper.SetLocation(mailboxResponse.MailboxObject)
                        ).WaitNot(request.RequestType == LantavoMailboxRequestType.GetParent ? "ServiceCallbackHandleMailboxResponseMailboxObjects.GetParent" : "ServiceCallbackHandleMailboxResponseMailboxObjects.GetRoot");
                        break;

                    case LantavoMailboxRequestType.GetChildren:
                        if (mailboxResponse.MailboxObjects == null)
                        {
                            LantavoTracer.TraceInfo("The mailbox response object for the request type {0} is null.", request.RequestType);
                            break;
                        }
                        LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
                            mailboxHelper.UpdateChildren(mailboxResponse.MailboxObjects.OrderBy(x => (x.IsFile ? "B" : "A") + x.DisplayName, _windowsSortComparer))
                        ).WaitNot("ServiceCallbackHandleMailboxResponseMailboxObjects.GetChildren");
                        break;

                    // These types need no helper update; the Connected state set above is their
                    // whole effect.
                    case LantavoMailboxRequestType.TestMailboxConnection:
                    case LantavoMailboxRequestType.SetAuthenticationResult:
                        break;

                    case LantavoMailboxRequestType.TestPath:
                        // Passes the path check result, the suggested unique name, the original
                        // path and the updated naming scheme and counter to the helper on the
                        // dispatcher.
                        LantavoDispatcherHelper.RunNormalPriorityAsync(() => mailboxHelper.SetPathTestResult(mailboxResponse.PathExists, mailboxResponse.SuggestedUniqueName, mailboxResponse.OriginalFilePath, mailboxResponse.NewNamingSchema, mailboxResponse.NewNamingSchemaCounter));
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // The request was superseded in the catalog. The answer still proves the mailbox
                // was reachable, so it is marked Connected from the id carried in the response.
                var mailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == mailboxResponse.MailboxId);

                if (mailboxInfo != null && mailboxResponse.RequestType != LantavoMailboxRequestType.GetRoot)
                {
                    LantavoDispatcherHelper.RunNormalPriorityAsync(() => mailboxInfo.LastValidState = LantavoMailboxConnectionStatus.Connected);
                }
                LantavoTracer.TraceDebug("Mailbox response for request '{0}'. OBSOLETE DUE TO A RECENT REQUEST.", requestId);
            }
        }

        /// <summary>
        /// Dispatches a service error the same way
        /// ServiceCallbackHandleMailboxResponseMailboxObjects dispatches responses. A null error is
        /// ignored.
        /// </summary>
        public void ServiceCallbackHandleMailboxResponseError(Guid requestId, LantavoMailboxException mailboxError)
        {
            if (mailboxError == null)
            {
                return;
            }

            if(_requestIdToCallbackDictionary.TryRemove(requestId, out var tuple))
            {
                var callback = tuple.Item1;
                if (callback != null)
                {
                    // Callback-based callers receive null objects together with the error.
                    callback(null, mailboxError);
                }
            }
            else { ServiceCallbackHandleMailboxResponseErrorOldCall(requestId, mailboxError); }
        }

        /// <summary>
        /// Applies an error to the owning helper's mailbox. The mailbox becomes NotConnected, and
        /// an AuthenticationNeeded error is handed to the helper.
        /// </summary>
        private void ServiceCallbackHandleMailboxResponseErrorOldCall(Guid requestId, LantavoMailboxException mailboxError)
        {
            LantavoMailboxRequest request;
            Tuple<Guid, LantavoMailboxRequestType> requestKey;
            if (_mailboxRequestCatalog.TryGetKey(x => x.RequestId == requestId, out requestKey) && _mailboxRequestCatalog.TryGetValue(requestKey, out request))
            {
                var mailboxHelper = GetMailboxHelper(requestKey.Item1);
                LantavoMailboxInfo mailboxInfo = null;

                if (request != null)
                {
                    if (request.SourceMailboxObject != null || request.TestPathObject != null)
                    {
                        // The null-conditional operator takes the id from SourceMailboxObject and
                        // falls back to TestPathObject, which the check above guarantees is set.
                        mailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == (request.SourceMailboxObject?.MailboxId ?? request.TestPathObject.MailboxId));
                        if (mailboxInfo != null)
                        {
                            // The mailbox of a failed request is marked as NotConnected, for
                            // TestPath requests as well, so none stays Checking.
                            LantavoDispatcherHelper.RunNormalPriorityAsync(() => mailboxInfo.LastValidState = LantavoMailboxConnectionStatus.NotConnected);
                        }
                    }
                }

                if (mailboxError != null)
                {
                    switch (mailboxError.ExceptionType)
                    {
                        // These error types need no further handling, because the mailbox state
                        // was already set above.
                        case LantavoMailboxExceptionType.PathTooLong:
                        case LantavoMailboxExceptionType.FolderNotFound:
                        case LantavoMailboxExceptionType.AccessDenied:
                            // do nothing
                            break;

                        case LantavoMailboxExceptionType.AuthenticationNeeded:
                            // Tells the helper on the dispatcher that authentication is needed for
                            // its request.
                            LantavoDispatcherHelper.RunNormalPriorityAsync(() => mailboxHelper.FinishMailboxAuthenticationNeeded(true));
                            break;

                        default:
                            break;
                    }
                }
            }
            else
            {
                // For a superseded request the mailbox is found by the id carried in the error
                // itself.
                var mailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == mailboxError.MailboxId);

                if (mailboxInfo != null)
                {
                    LantavoDispatcherHelper.RunNormalPriorityAsync(() => mailboxInfo.LastValidState = LantavoMailboxConnectionStatus.NotConnected);
                }
            }
            // This trace runs for both the current and the superseded branch.
            LantavoTracer.TraceDebug("Mailbox request failed. Request ID = {0}", requestId);
        }

        public void ServiceCallbackHandleMailboxAuthenticationNeeded(LantavoMailboxRequest request, Uri url)
        {
            // Delegates to an overridable handler, so subclasses decide how authentication is
            // obtained.
            HandleMailboxAuthenticationNeeded(request, url);
        }

        public void ServiceCallbackHandleServerFileUpload(Guid requestId, Boolean successful)
        {
            // Forwards the upload result to ServerFileUploadFinished.
            OnServerFileUploadFinished(requestId, successful);
        }

        #endregion ILantavoMailboxControllerService interface

        #region ILantavoMailboxControllerEndpoint interface

        /// <summary>
        /// The default handler ignores url and reports at once, on a background task, that
        /// authentication was canceled. Subclasses can override it to act on url instead.
        /// </summary>
        protected virtual void HandleMailboxAuthenticationNeeded(LantavoMailboxRequest request, Uri url)
        {
            Task.Factory.StartNew(() =>
            {
                CommunicationContext.Execute(service => service.ServiceMailboxAuthentication(request, true), "service.ServiceMailboxAuthentication(request, true)");
            });
        }

        #endregion ILantavoMailboxControllerEndpoint interface

        #region helpers

        /// <summary>
        /// Builds a request from a test path object and sends it. Unlike the private overload, it
        /// does not attach the user email.
        /// </summary>
        protected virtual void DoServiceMailboxRequest(Guid mailboxKey, LantavoMailboxRequestType requestType, LantavoMailboxTestPathObject testPathObject)
        {
            LantavoTracer.TraceInfo("Starting mailbox request {0}", requestType);

            var request = new LantavoMailboxRequest(requestType, testPathObject);
            SendMailboxRequest(mailboxKey, request);
        }

        /// <summary>
        /// toParent selects the mode: null asks for the root of mailbox, true for the parent of
        /// directory, false for the children of directory. Requests go out under mailboxKey, so the
        /// responses update that key's helper.
        /// </summary>
        protected virtual void DoSetCurrentDirectory(Guid mailboxKey, Boolean? toParent, LantavoMailboxObject directory, LantavoMailboxInfo mailbox)
        {
            // Parent and children modes cannot work without a directory, so they return quietly.
            if (toParent.HasValue && directory == null)
            {
                return;
            }
            // In parent and children modes the mailbox is found from directory's MailboxId; in
            // root mode the given mailbox is used directly.
            LantavoMailboxInfo mailboxInfo = directory != null ? AllMailboxes.FirstOrDefault(x => x.Id == directory.MailboxId) : mailbox;

            if (mailboxInfo == null)
            {
                LantavoTracer.TraceError("Trying to change directory for mailbox {0} not in AllMailboxes list", directory.MailboxId);
                return;
            }

            // A mailbox that cannot be read is ignored without a trace.
            if (!mailboxInfo.CanBeRead)
            {
                return;
            }

            // The helper changes and the sends run on the dispatcher, which keeps them in order
            // with the response handlers that also update helpers there.
            LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
            {
                var mailboxHelper = GetMailboxHelper(mailboxKey);
                if (mailboxInfo.IsLocal)
                {
                    LantavoTracer.TraceError("Local mailboxes can only be handled by touch mailbox controller.");
                    return;
                }
                // In root mode the old listing is cleared before the root is requested, so stale
                // children are not shown while it loads.
                if (!toParent.HasValue)
                {
                    mailboxHelper.ClearChildren();
                    DoServiceMailboxRequest(mailboxKey, LantavoMailboxRequestType.GetRoot, new LantavoFileInfoBasic(mailboxInfo.Id));
                }
                else
                {
                    if (toParent.Value)
                    {
                        DoServiceMailboxRequest(mailboxKey, LantavoMailboxRequestType.GetParent, directory);
                    }
                    else
                    {
                        // The helper moves to directory before its children are requested;
                        // UpdateChildren fills in the list when the response arrives.
                        mailboxHelper.SetCurrentLocation(directory);
                        DoServiceMailboxRequest(mailboxKey, LantavoMailboxRequestType.GetChildren, directory);
                    }
                }
            });
        }

        #endregion helpers
        #region accessors

        /// <summary>
        /// These name constants are passed to OnPropertyChanged by the property setters above.
        /// </summary>
        public const string AllMailboxesPropertyName = "AllMailboxes";
        private ObservableCollection<LantavoMailboxInfo> _allMailboxes;

        /// <summary>The lock object for updates of the mailbox lists.</summary>
        private object _allMailboxesUpdateLock = new object();

        /// <summary>Gets the lock object for updates of the mailbox lists.</summary>
        protected object AllMailboxesUpdateLock
        {
            get
            {
                return _allMailboxesUpdateLock;
            }
        }

        /// <summary>All available mailboxes that are currently shown in the ui.</summary>
        public const string AvailableMailboxesPropertyName = "AvailableMailboxes";
        private ObservableCollection<LantavoMailboxInfo> _availableMailboxes;

        public const string AvailableMailboxModulesPropertyName = "AvailableMailboxModules";
        private ObservableCollection<LantavoMailboxType> _availableMailboxModules;

        #endregion accessors

        /// <summary>
        /// Orders display names within the folder and file groups when children arrive.
        /// </summary>
        private LantavoWindowsSortComparer _windowsSortComparer = new LantavoWindowsSortComparer();

        #region thumbnails

        /// <summary>
        /// For thumbnails with a custom id, returns the transfer target's path with ".partial"
        /// appended. Example: target C:\Scans\doc.pdf gives C:\Scans\doc.pdf.partial. Other
        /// categories go to the unhandled default.
        /// </summary>
        public override Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic)
        {
            switch (interactionCategory)
            {
                case LantavoInteractionCategory.Thumbnail:
                    if (customId.HasValue)
                    {
                        ILantavoFileInfo targetFile;
                        // Relies on TransferMailbox having stored this transfer id; an unknown id
                        // leaves targetFile null and the next line throws.
                        _transferIdToTargetFileCatalog.TryGetValue(customId.Value, out targetFile);
                        return new Tuple<string, bool>(targetFile.FullPath + ".partial", true);
                    }
                    // A thumbnail without a custom id has no transfer target, so null is returned.
                    break;

                default:
                    return LantavoDownloadAcceptorExtensions.GetDownloadPathUnhandled(this, interactionCategory);
            }

            return null;
        }

        /// <summary>
        /// Completes a mailbox transfer by moving the downloaded file onto the target recorded by
        /// TransferMailbox. Returns true when the file already sits at the target or the move
        /// succeeds.
        /// </summary>
        public override Boolean InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, Boolean canceled, string finalFilePath)
        {
            switch (interactionCategory)
            {
                case LantavoInteractionCategory.Thumbnail:
                    Boolean result = false;
                    if (customId.HasValue)
                    {
                        // A missing final path is rebuilt from GetDownloadPath. This must happen
                        // before the TryRemove below, because GetDownloadPath needs the catalog
                        // entry.
                        if (finalFilePath == null)
                        {
                            finalFilePath = GetDownloadPath(interactionId, customId, interactionCategory, null).Item1;
                        }
                        ILantavoFileInfo targetFile;
                        // Removing the entry means each transfer id is resolved only once.
                        _transferIdToTargetFileCatalog.TryRemove(customId.Value, out targetFile);
                        if (finalFilePath != null && targetFile.FullPath != null)
                        {
                            // When the download already landed on the target path, there is
                            // nothing to move.
                            if (finalFilePath == targetFile.FullPath)
                            {
                                result = true;
                            }
                            else
                            {
                                Boolean originalExists = false;
                                if (System.IO.File.Exists(targetFile.FullPath))
                                {
                                    try
                                    {
                                        // The flag is set true before Delete and back to false
                                        // after it. If Delete throws one of the caught exceptions,
                                        // it stays true, and a free alternative name is chosen
                                        // below.
                                        originalExists = true;
                                        System.IO.File.Delete(targetFile.FullPath);
                                        originalExists = false;
                                    }
                                    catch (ArgumentNullException) { }
                                    catch (ArgumentException) { }
                                    catch (UnauthorizedAccessException) { }
                                    catch (System.IO.PathTooLongException) { }
                                    catch (System.IO.DirectoryNotFoundException) { }
                                    catch (System.IO.IOException) { }
                                    catch (NotSupportedException) { }
                                }
                                string targetFileName = targetFile.FullPath;
                                if (originalExists)
                                {
                                    Int32 count = 1;
                                    string newName = System.IO.Path.GetFileNameWithoutExtension(targetFile.FullPath);
                                    do
                                    {
                                        // Example: if D:\Out\scan.pdf could not be deleted, the
                                        // loop tries D:\Out\scan(1).pdf, then scan(2).pdf and so
                                        // on, using invariant digits, until a name does not exist.
                                        targetFileName = System.IO.Path.Combine(targetFile.DirectoryName, newName + "(" + count.ToString(CultureInfo.InvariantCulture) + ")" + targetFile.Extension);
                                        count++;
                                    }
                                    while (System.IO.File.Exists(targetFileName));
                                }
                                try
                                {
                                    // Any of the caught exceptions leaves result false and the
                                    // downloaded file where it was.
                                    System.IO.File.Move(finalFilePath, targetFileName);
                                    result = true;
                                }
                                catch (ArgumentNullException) { }
                                catch (ArgumentException) { }
                                catch (UnauthorizedAccessException) { }
                                catch (System.IO.PathTooLongException) { }
                                catch (System.IO.DirectoryNotFoundException) { }
                                catch (System.IO.IOException) { }
                                catch (NotSupportedException) { }
                            }
                        }
                    }
                    // Thumbnail downloads without a custom id report false.
                    return result;

                default:
                    // Other categories go to the shared unhandled default.
                    return LantavoDownloadAcceptorExtensions.InformDownloadFinishedUnhandled(this, interactionCategory);
            }
        }

        #endregion thumbnails
    }
}
