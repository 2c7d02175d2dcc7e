/*
 * Adds local mailboxes for removable storage devices to the mailbox controller, and keeps a
 * filtered, sorted copy of the available mailboxes. Drive changes reported by the file system
 * manager become, on the dispatcher and under AllMailboxesUpdateLock, a mailbox info in
 * AllMailboxes plus a matching module in _mailboxModules. Directory browsing and path tests for
 * local mailboxes are then answered by those modules, while other mailboxes are passed to the base
 * class. Changes to the filter text, to authentication or to AvailableMailboxes all restart a 100
 * ms one-shot timer, and when it expires FilteredMailboxes is rebuilt on the dispatcher. The
 * constructor wires all handlers and then fills the list once directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;

namespace De.Lantavo.Client.Common.Controllers
{
    /// <summary>
    /// LantavoMailboxControllerTouch
    /// </summary>
    public class LantavoMailboxControllerTouch : LantavoMailboxController, ILantavoMailboxController, ILantavoFilteredMailboxesProvider
    {
        #region constants

        /// <summary>
        /// Naming scheme handed to every mailbox info created for a removable drive.
        /// </summary>
        private const string _defaultNamingSchemeForRemovableDevices = "scan###";
        /// <summary>
        /// Base64 text that Convert.FromBase64String turns into the MailboxLogo bytes of each
        /// removable-drive mailbox; it is decoded again for every drive added.
        /// </summary>
        private const string _logoUsbBase64 = @"iVBORw0KGgoAAAANSUhEUgAAAGQAAABkCAYAAABw4pVUAAAACXBIWXMAAA7EAAAOxAGVKw4bAAAH1UlEQVR4nO2dX2hkVx3HP787N2ltUqwg7W5ABDWLuE8NK6hLx9Cd7AoBn0ojIhV0Zcb1wS2F7lMVDT5sUXdfsmY0FQTBXfGl4DxkM+lqFP9UyCJYigahgm4Eu6g4XbqbO/fnw72ZzNy5M3Pn3pnJ6c75wJC55577O7/c75w/v9+cm4iqYjEH57AdsLRiBTEMK4hhWEEMwwpiGFYQw7CCGIYVxDCsIIZhBTEMK4hhWEEMwwpiGFYQw7CCGIYVxDCsIIZhBTEMK4hhWEEMwwpiGFYQw7CCGIYVxDCsIIZhBTEMt1eFSZGP+sjPRuHMOwWB1/fU/9QwbHftISLiKPKNYTRsiadrD8nBUwrHgyOpOvCnUThlKop+WuEDw2yjoyAi8qCLPKeAwG0P/6ueam2YzpiOK/IRkKEK0nHIcuDzCkcABOeSjrkYoyJWEBF5l4N8OTz820nqPxmhT2NNrCA5eFrhPcGRfveGqjdKp8aZNkFExBHkS8GR3noCfj5qp8aZtkndhZMK7wNwyP3whnq2d7QzMyHynUEa3FN9DmIEUXh6v84edRsQxqDwbpCnBmy2XRARechFzgSPgcp1Vf/fA270fsEXeCurEYUHgMnmsmgPeSKsRB3/5awN3q8I/HkQqZNJyT3ro+eby9zWA+eMogjcBX7V1alidRE431rqXNDyk9ux9UubS6iebS2tP6PlM7sd2yhtLqH+HMhcU+kW6LaWC5Xu/r0yB/7FLlV2EalAfVdXT291s9ULETmeI/exaLmn3kv92or0EP04gCC/VfXvpHUwK1LamEXlWWAWJHJW80A++EDUl7sJ2oOjwQfEQYrVHUQv6erCThpDgRj+12JO9S1IY9k7JVMzCjPh4e/TODYIpLh+FJUXgdkeVWchd0VKG73qJWEWlReluH50ALYy0RDkLncePyj2/3AYzgTkloDphJWnB3gjp8E537tadxT9aZbrnYM3zrH993vwehajaZGv/GIaWIwU7wZzTWEBnAvBceS8+8D/kjUga1ouLAS2uAxE8nMyl7XHOTiZcn4NQfzGEKG3Di2R6N19OKb02v48oeUnt3HdczRE0W0tF87pynzf/mq5UEHkasyZQx22mlInfjh/OG8ciiedaekxujJfQ3QZqGh54UImyyqpJvFh0hBEkEcBFP9fh+VM2BOiQ9KsFDdalq+6urCj5cLlzA2Ktg9PucnYZXtSFP1Cluubh6xHwoI3sxgcANfai2ROitUrg1wFxcdFVNIMf4OkEYcITAU/nWQT5JDQcqEixY18azAI7C9zi68sdwo+exvXs1KsRkXYP7mt5YVUva5OfXsCJ3uPJcGuk0PBnVjG8+JikWnwL0ppc01XT8X0pNTUIJfanqreBG4OwhEj92XpynxNy4VzoPE9QfWsFDdfGGCTgdDFjQ69Z3Q0C+JBIwNpBMEqSjt8cjUfneyzI0tSrPYdHIrIcVfcL0ZfaTxoWmUFQZKPnzRKHglaXlhD/OX4szLXV09pDgxFz3UQezFITCbnIJcVffVPcw+5DSDwWBpDw0RXT28FN7BtSQxoXkrX8/3bXNjpLLZGswUjoyGIIreCd2KcIBDcwDBKbw/mVFLfwCD1Hp2rtK8e0oygP057LbQOWf8IfybcCOakTXsfkDQHFaIr8zVc93nac1DHYi9IjER/lwzDtnMviyfNkfoOgMLDInKk96V7MYL4nQM3JXrTap2CMClWF6VYvRJrZmW+Bhr9csqoeS8LzUNW81Dw4V4XhmmOyA3V2LE8iLDbhoE2QaV0PR8KcR6Y7bLiicYnqaPrMMP8yUhxhhyXP9m7Tmcagnh4f9x/7+KcSHa5RMbeYNXTnOIIJtzcRaKfYpFfthwW14+izgu03uxFKW5cbE6JByJFo3j9SzJ/I96WNpfCALSrb/2gyOfSXgtNkbqq/mdCnL8qfFAgmSDiX0Ul0is0D7m8FKvhcWzsuUsu1zLsaPnMrpQ219rzSzKHcuXAXhwJo+yuqZMGtahvoyRyt+RVAB89ISIP9bo4/A663xxODdHluPkjTIf0ezMqqXNbcYh/qd8EY53678D5ZvurfyKCODfCNxMunExiIPiix18m2Ti+g+jz3TYTaLlwGZG1JG2Hgd5AknqBPX85zQ4UVX3NU++l6CuNCy3JRQ/v1znEC8qd08BGIoeCX2IrSGlzLGZyrwA7vbbuHNg7dU2K61uIm0d1EWhevdUQuYp6W7qaesdJc2vbiLPdT7LSh8cmJPf1zC3jPx7dVSPRf1fhivwIZF7gvx56QlUzravvJ1yRH4CcHoZtT/33Q/yM+zIE+1fd9uWgZci0fR/yXli/DW8rPKg4SyQctsaJkT6F+0/Vt0DDZ0L01JRMzUTrWIZH/CNtTOwnyJy3ufPZEfoz9sQKck/v3ZTwEWgHeeaIyNRo3RpfujyF63wfgsn9TXKfGZ1L401HQT5BvSLw9+CoflZEJkbl1DjTcdfJDVXPFfd74H8LZMZFvj0puTdG6JtxCPKhYf+TwbbAsOWkyISL/Ebh0SH78Y7i0P74jKruKc7qMBq2xNO1h1hGj5Eb5cYZK4hhWEEMwwpiGFYQw7CCGIYVxDCsIIZhBTEMK4hhWEEMwwpiGFYQw7CCGIYVxDCsIIZhBTEMK4hhWEEMwwpiGFYQw7CCGIYVxDCsIIZhBTGM/wPdqJufBuT4HQAAAABJRU5ErkJggg==";
        #endregion

        #region privates

        private ILantavoFileSystemManager _fileSystemManager;
        private List<ILantavoMailboxModule> _mailboxModules;
        private ILantavoAuthenticationProvider _authenticationProvider;
        /// <summary>
        /// One instance for the controller's whole lifetime; FilterMailboxes refills it in place,
        /// so anything bound to FilteredMailboxes keeps seeing the current content.
        /// </summary>
        private ObservableCollection<LantavoMailboxInfo> _filteredMailboxes;
        /// <summary>
        /// Comparer used to order a directory's children by their "A"/"B"-prefixed names.
        /// </summary>
        private LantavoWindowsSortComparer _windowsSortComparer = new LantavoWindowsSortComparer();
        /// <summary>
        /// Made one-shot in the constructor (AutoReset false), so bursts of filter triggers lead to
        /// a single FilterMailboxes call.
        /// </summary>
        private readonly Timer _settingsChangedTimer = new Timer(100d);
        /// <summary>
        /// Starts empty, and every string contains the empty string, so all authorized mailboxes
        /// pass until a filter text is set.
        /// </summary>
        private string _mailboxFilter = string.Empty;

        #endregion

        #region IFilteredMailboxesProvider

        public ObservableCollection<LantavoMailboxInfo> FilteredMailboxes
        {
            get { return _filteredMailboxes; }
        }

        public string MailboxFilter
        {
            get { return _mailboxFilter; }
            set
            {
                // Setting an equal value returns early, so no PropertyChanged is raised and no
                // refilter is queued.
                if (_mailboxFilter == value)
                {
                    return;
                }
                _mailboxFilter = value;
                // This event also reaches LantavoMailboxControllerTouch_PropertyChanged, which
                // queues a refilter through the timer.
                OnPropertyChanged("MailboxFilter");
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoMailboxControllerTouch" /> class.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when fileSystemManager or authenticationProvider is null</exception>
        public LantavoMailboxControllerTouch(ILantavoCommunicationContext communicationContext,
            ILantavoChangesManager changesManager, ILantavoConnectionController connectionController,
            ILantavoFileSystemManager fileSystemManager, ILantavoAuthenticationProvider authenticationProvider)
            : base(communicationContext, changesManager, connectionController, authenticationProvider)
        {
            if (fileSystemManager == null)
            {
                throw new ArgumentNullException("fileSystemManager");
            }
            // The base constructor also receives this provider; it is checked and kept here
            // because FilterMailboxes reads its Authentication.
            if (authenticationProvider == null)
            {
                throw new ArgumentNullException("authenticationProvider");
            }
            _authenticationProvider = authenticationProvider;
            // An authentication change can alter which mailboxes are allowed, so it must trigger a
            // refilter.
            _authenticationProvider.PropertyChanged += AuthenticationProvider_PropertyChanged;
            _fileSystemManager = fileSystemManager;
            // Both collections are created before any handler is subscribed and before Initialize,
            // because the drive handler and FilterMailboxes use them.
            _mailboxModules = new List<ILantavoMailboxModule>();
            _filteredMailboxes = new ObservableCollection<LantavoMailboxInfo>();
            _fileSystemManager.RemovableStorageDevices.CollectionChanged += RemovableStorageDevices_CollectionChanged;
            // Initialize runs after the CollectionChanged subscription, so any device change it
            // raises still reaches the handler.
            _fileSystemManager.Initialize();
            _settingsChangedTimer.AutoReset = false;
            _settingsChangedTimer.Elapsed += SettingsChangedTimer_Elapsed;
            AvailableMailboxes.CollectionChanged += AvailableMailboxes_CollectionChanged;
            PropertyChanged += LantavoMailboxControllerTouch_PropertyChanged;
            // The first fill is called directly, without the timer delay, although the collection
            // itself is still refilled on the dispatcher.
            FilterMailboxes();
        }

        #region removablestorageeventing

        /// <summary>
        /// Turns drive changes into mailboxes on the dispatcher: for each removed folder its
        /// mailbox and module are dropped, and each new folder gets a mailbox info and a module
        /// from the file system manager. Being async void, any exception escapes to the event
        /// source. Move has no case and changes nothing.
        /// </summary>
        private async void RemovableStorageDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            await LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
            {
                if (e == null)
                {
                    return;
                }
                // Held while AllMailboxes and _mailboxModules change, so other code taking the
                // same lock never sees a mailbox without its module.
                lock (AllMailboxesUpdateLock)
                {
                    switch (e.Action)
                    {
                        // Add, Remove and Replace share one path: old items are removed first,
                        // then new items are added, so a Replace of a same-named folder ends with
                        // one fresh mailbox.
                        case NotifyCollectionChangedAction.Add:
                        case NotifyCollectionChangedAction.Remove:
                        case NotifyCollectionChangedAction.Replace:
                            if (e.OldItems != null)
                            {
                                foreach (var removedItem in e.OldItems)
                                {
                                    // Entries that are not ILantavoDirectoryInfo are skipped.
                                    var folder = removedItem as ILantavoDirectoryInfo;
                                    if (folder == null)
                                    {
                                        continue;
                                    }
                                    //As long as we don't have something like the MailboxId for the removable drives, the device name will be used as a unique identifier, because it's unlikely that a user has two removable drives with the same name and the dictionary/allmailboxes requires a unique Id.
                                    var mailbox =
                                        AllMailboxes.FirstOrDefault(
                                            x => x.DisplayName == folder.Name);
                                    if (mailbox != null)
                                    {
                                        AllMailboxes.Remove(mailbox);
                                        // The module is found by reference to the removed mailbox
                                        // info, so it is the one created together with it.
                                        var mailboxModule =
                                            _mailboxModules.FirstOrDefault(x => x.MailboxInfo == mailbox);
                                        if (mailboxModule != null)
                                        {
                                            _mailboxModules.Remove(mailboxModule);
                                        }
                                    }
                                    else
                                    {
                                        LantavoTracer.TraceInfo("Couldn't remove the mailbox with the name {0} from the collection of all mailboxes, because it couldn't be found.", folder.Name);
                                    }
                                }

                            }
                            if (e.NewItems == null)
                            {
                                break;
                            }
                            foreach (var newItem in e.NewItems)
                            {
                                var folder = newItem as ILantavoDirectoryInfo;
                                // A folder whose name already has a mailbox is skipped, keeping
                                // names unique; a second drive also named "USB" would get no
                                // mailbox until the first is removed.
                                if (folder == null || AllMailboxes.FirstOrDefault(x => x.DisplayName == folder.Name) != null)
                                {
                                    continue;
                                }
                                // Every drive mailbox gets the same Id 5, the DeviceAccount group
                                // and the local group's localization key, so only DisplayName
                                // tells drives apart in later lookups.
                                var mailboxInfo = new LantavoMailboxInfo(-1, folder.Name, true, LantavoMailboxGroup.DeviceAccount, _defaultNamingSchemeForRemovableDevices)
                                {
                                    IsActive = true,                                        
                                    Id = 5,
                                    MailboxLogo = Convert.FromBase64String(_logoUsbBase64),
                                    LocalizationKey = "MailboxGroup_Local"
                                };

                                // The module is added before the info is inserted, so a module
                                // already exists once the mailbox appears in AllMailboxes.
                                _mailboxModules.Add(_fileSystemManager.CreateMailboxModule(mailboxInfo));
                                //As long as we don't have something like the MailboxId for the removable drives, the device name will be used as a unique identifier, because it's unlikely that a user has two removable drives with the same name and the dictionary/allmailboxes requires a unique Id.
                                AllMailboxes.InsertMailboxInfo(mailboxInfo);
                            }
                            break;

                        case NotifyCollectionChangedAction.Reset:
                            // ToList takes a snapshot so AllMailboxes can be changed while
                            // looping. Every mailbox with IsLocal set is removed, not only drives,
                            // and all modules are cleared.
                            foreach (var mailbox in AllMailboxes.ToList())
                            {
                                if (mailbox != null && mailbox.IsLocal)
                                {
                                    AllMailboxes.Remove(mailbox);
                                }
                            }
                            _mailboxModules.Clear();
                            break;
                    }
                }
            });
        }

        #endregion

        #region eventhandling

        private void AuthenticationProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only the authentication property matters, since it decides
                // AllowedByAuthentication in FilterMailboxes.
                if (e.PropertyName == LantavoUserAccountingController.AuthenticationPropertyName)
                {
                    TriggerFilterMailboxes();
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        private void LantavoMailboxControllerTouch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e != null && e.PropertyName == "MailboxFilter")
                {
                    TriggerFilterMailboxes();
                }
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// Any change to AvailableMailboxes, whatever its action, queues a full refilter.
        /// </summary>
        private void AvailableMailboxes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                TriggerFilterMailboxes();
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread; FilterMailboxes hands the
        /// collection update to the dispatcher, and exceptions are traced so they don't leave the
        /// timer thread.
        /// </summary>
        private void SettingsChangedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                FilterMailboxes();
            }
            catch (Exception ex)
            {
                LantavoTracer.TraceException(ex);
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Handles the mailbox request needs authentication.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="url">The URL.</param>
        protected override void HandleMailboxAuthenticationNeeded(LantavoMailboxRequest request, Uri url)
        {
            Tuple<Guid, LantavoMailboxRequestType> requestKey;
            // The catalog key whose request has this RequestId carries the mailbox key as Item1;
            // if no key matches, nothing happens.
            if (_mailboxRequestCatalog.TryGetKey(x => x.RequestId == request.RequestId, out requestKey))
            {
                GetMailboxHelper(requestKey.Item1).SetAuthenticationNeeded(url, request.RequestId);
            }
        }

        /// <summary>
        /// Sets the current directory.
        /// </summary>
        /// <param name="mailboxKey">The mailbox key.</param>
        /// <param name="toParent">The direction.</param>
        /// <param name="directory">The directory.</param>
        /// <param name="mailbox">The mailbox.</param>
        protected override void DoSetCurrentDirectory(Guid mailboxKey, bool? toParent, LantavoMailboxObject directory, LantavoMailboxInfo mailbox)
        {
            // true or false for toParent needs a directory to move from or to; a null toParent
            // means go to the root and may come without a directory.
            if (toParent.HasValue && directory == null)
            {
                //If null for parent and child directories (two different cases), do nothing.
                return;
            }
            // The mailbox is looked up through the directory's MailboxId when a directory is
            // given, and otherwise the passed mailbox is used.
            // Every removable drive has the same Id, so a local one must also be the drive (its
            // DisplayName) that the directory lies on.
            var mailboxInfo = directory != null ? AllMailboxes.FirstOrDefault(x => x.Id == directory.MailboxId && (!x.IsLocal || directory.FullPath?.StartsWith(x.DisplayName, StringComparison.OrdinalIgnoreCase) == true)) : mailbox;
            if (mailboxInfo == null)
            {
                LantavoTracer.TraceError("Trying to change directory for mailbox {0} not in AllMailboxes list", directory.MailboxId);
                return;
            }

            // Non-local mailboxes go to the base class as well. The dispatched part still runs,
            // but modules are only made for removable drives, so it acts only where a module with
            // the same Id and DisplayName exists.
            if (!mailboxInfo.IsLocal)
            {
                base.DoSetCurrentDirectory(mailboxKey, toParent, directory, mailbox);
            }

            LantavoDispatcherHelper.RunNormalPriorityAsync(
                () =>
                {
                    var mailboxHelper = GetMailboxHelper(mailboxKey);
                    var mailboxModule = _mailboxModules.FirstOrDefault(
                        x => x.MailboxInfo.Id == mailboxInfo.Id && x.MailboxInfo.DisplayName == mailboxInfo.DisplayName);
                    if (mailboxModule == null)
                    {
                        return;
                    }

                    // null goes to the module root, true to the parent of directory, and false to
                    // directory itself.
                    if (toParent == null)
                    {
                        mailboxHelper.SetCurrentLocation(mailboxModule.GetRoot());
                    }
                    else if (toParent.Value)
                    {
                        mailboxHelper.SetCurrentLocation(mailboxModule.GetParent(directory));
                    }
                    else
                    {
                        mailboxHelper.SetCurrentLocation(directory);
                    }

                    // Folders get the key "A" plus name and files "B" plus name, so folders list
                    // first; e.g. folder "Scans" gives "AScans", which sorts before file "a.pdf"
                    // as "Ba.pdf". Within each group, _windowsSortComparer orders the names.
                    mailboxHelper.UpdateChildren(
                        mailboxModule.GetChildren(mailboxHelper.CurrentDirectory)
                            .OrderBy(x => (x.IsFile ? "B" : "A") + x.DisplayName, _windowsSortComparer));
                });
        }

        /// <summary>
        /// Does the service mailbox request.
        /// </summary>
        /// <param name="mailboxKey">The mailbox key.</param>
        /// <param name="requestType">The request type.</param>
        /// <param name="testPathObject">The test path object.</param>
        /// <exception cref="System.ArgumentNullException">testPathObject</exception>
        protected override void DoServiceMailboxRequest(Guid mailboxKey, LantavoMailboxRequestType requestType, LantavoMailboxTestPathObject testPathObject)
        {
            if (testPathObject == null)
            {
                throw new ArgumentNullException("testPathObject");
            }
            // As for directories, a local mailbox must also be the drive the destination folder lies on.
            var mailboxInfo = AllMailboxes.FirstOrDefault(x => x.Id == testPathObject.MailboxId && (!x.IsLocal || testPathObject.FileDestinationFolder?.StartsWith(x.DisplayName, StringComparison.OrdinalIgnoreCase) == true));
            if (mailboxInfo == null)
            {
                LantavoTracer.TraceError("Trying to find mailbox with Id {0} wasn't successful", testPathObject.MailboxId);
                return;
            }

            // Non-local requests go to the base class; the module lookup below only acts for a
            // matching drive module.
            if (!mailboxInfo.IsLocal)
            {
                base.DoServiceMailboxRequest(mailboxKey, requestType, testPathObject);
            }

            LantavoDispatcherHelper.RunNormalPriorityAsync(
                () =>
                {
                    var mailboxHelper = GetMailboxHelper(mailboxKey);
                    var mailboxModule = _mailboxModules.FirstOrDefault(
                        x => x.MailboxInfo.Id == mailboxInfo.Id && x.MailboxInfo.DisplayName == mailboxInfo.DisplayName);
                    if (mailboxModule == null)
                    {
                        return;
                    }

                    // TestPath returns a five-item tuple, passed on item by item as the path test
                    // result.
                    var result = mailboxModule.TestPath(testPathObject);

                    mailboxHelper.SetPathTestResult(result.Item1, result.Item2, result.Item3, result.Item4, result.Item5);
                });
        }
        #endregion

        #region filteringMailboxes

        /// <summary>
        /// Triggers the settings changed timer.
        /// This way we avoid spamming the UI Thread - just for insurance
        /// </summary>
        private void TriggerFilterMailboxes()
        {
            // Stop then Start restarts the 100 ms countdown, so triggers closer together than that
            // produce one FilterMailboxes call, 100 ms after the last.
            _settingsChangedTimer.Stop();
            _settingsChangedTimer.Start();
        }

        /// <summary>
        /// Filters the mailboxes.
        /// </summary>
        private void FilterMailboxes()
        {           
            // Both queries are deferred: nothing is evaluated until the dispatched ClearAndAdd
            // enumerates them, so the authentication, filter text and AvailableMailboxes current
            // at that moment apply.
            IEnumerable<LantavoMailboxInfo> authedByAuthentication = AvailableMailboxes.Where(x => x.AllowedByAuthentication(_authenticationProvider.Authentication));
            // The match ignores case by upper-casing both sides, so the filter "sc" keeps
            // "Scanner"; mailboxes of type Local pass whatever the filter text is.
            var filteredMailboxes = authedByAuthentication.Where(x => x.DisplayName.ToUpperInvariant().Contains(MailboxFilter.ToUpperInvariant()) || x.MailboxTypeId == (int)LantavoMailboxGroup.Local);
            LantavoDispatcherHelper.RunNormalPriorityAsync(() =>
            {
                // The key is int plus string, which C# joins into one string: Local mailboxes get
                // "1" plus name and others "2" plus name, so "1Scanner" lists before "2Archive"
                // and locals come first, each group ordered by name.
                FilteredMailboxes.ClearAndAdd(filteredMailboxes.OrderBy(mailbox => (mailbox.MailboxTypeId == (int)LantavoMailboxGroup.Local ? 1 : 2) + mailbox.DisplayName));
            });
        }
        #endregion
    }
}
