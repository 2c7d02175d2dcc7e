namespace De.Lantavo.Client.Common
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;

    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;
    using De.Lantavo.Common.Model;
    using De.Lantavo.Exceptions;

    /// <summary>
    ///   Abstract base class for handling LANTAVO jobs with multiple files.
    /// </summary>
    public abstract class LantavoMultiFileJobHandler
    {
        #region Private Fields

        /// <summary>
        ///   The inner synchronization lock. Used in methods <see cref = "JobFile_PropertyChanged" />.
        ///   Also used in <see cref = "JobItem_JobFileCollectionChanged" />.
        /// </summary>
        private readonly object _syncLock = new object();

        /// <summary>
        ///   Whether the template has been applied to the job. Used in <see cref = "JobFile_PropertyChanged" />.
        /// </summary>
        private bool _templateApplied;

        /// <summary>
        ///   Controller for the job objects.
        /// </summary>
        private ILantavoJobItemsController _jobItemsController;

        /// <summary>
        ///   Provider for user authentication.
        /// </summary>
        private ILantavoAuthenticationProvider _authenticationProvider;

        /// <summary>
        ///   The (registered) <see cref = "JobItem" />.
        /// </summary>
        private LantavoJobItem _jobItem;

        #endregion

        #region Public Properties
        public LantavoJobTypes JobType { get; set; }
        public Guid JobKey { get; set; }
        public List<string> FileNames { get; private set; }
        public bool DeleteFileAfterUpload { get; set; }
        public LantavoSubmissionMode SubmissionMode { get; set; }
        public string TemplateName { get; set; }
        public Guid TemplateId { get; set; }
        #endregion Public Properties

        #region Public Methods

        public override string ToString()
        {
            return FileNamesToString();
        }

        /// <summary>
        /// The trace info.
        /// </summary>
        /// <param name="prefix">
        /// The prefix.
        /// </param>
        public virtual void TraceInfo(string prefix)
        {

            LantavoTracer.TraceInfo("{0}FileNames: {1}", prefix, FileNamesToString());
            LantavoTracer.TraceInfo("{0}DeleteFileAfterUpload: {1}", prefix, DeleteFileAfterUpload);
            LantavoTracer.TraceInfo("{0}SubmissionMode: {1}", prefix, SubmissionMode);
            LantavoTracer.TraceInfo("{0}TemplateName: {1}", prefix, TemplateName);
            LantavoTracer.TraceInfo("{0}TemplateId: {1}", prefix, TemplateId);
        }
        #endregion Public Methods

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref = "LantavoMultiFileJobHandler" /> class.
        /// </summary>
        [LantavoTraceEntryExit]
        protected LantavoMultiFileJobHandler(
            ILantavoJobItemsController jobItemsController, ILantavoAuthenticationProvider authenticationProvider)
        {
            if (jobItemsController == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => jobItemsController));
            }

            if (authenticationProvider == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => authenticationProvider));
            }

            // FileNames has only a private setter. Callers fill this list before StartFileUpload,
            // because its contents are read when the job item appears.
            FileNames = new List<string>();
            _jobItemsController = jobItemsController;
            _authenticationProvider = authenticationProvider;

            // Jobs are queued unless the caller chooses another submission mode.
            SubmissionMode = LantavoSubmissionMode.Queued;
            this.JobKey = Guid.Empty;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        ///   Starts the file upload.
        /// </summary>
        [LantavoTraceEntryExit]
        public void StartFileUpload()
        {
            LantavoTracer.TraceInfo("Starting processing for {0}", FileNamesToString());

            // Subscribe before constructing the job item, so the JobItemChanged raised for the new
            // key is not missed.
            _jobItemsController.JobItemChanged += JobItemsController_JobItemChanged;

            // With the default JobKey of Guid.Empty, the job is constructed under the empty key
            // unless a caller sets JobKey first.
            _jobItemsController.ConstructNewJobItem(this.JobKey, this.JobType);
        }

        /// <summary>
        /// Default is that no authentication is needed. Returning false cancels the job instead of
        /// submitting it.
        /// </summary>
        protected virtual bool TryAuthenticateUser()
        {
            return true;
        }

        /// <summary>
        ///   Occurs when the job has been submitted.
        /// </summary>
        public event EventHandler<EventArgs> JobSubmitFinished;

        /// <summary>
        /// The on job submit finished.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        [LantavoTraceEntryExit]
        private void OnJobSubmitFinished(EventArgs e)
        {
            LantavoNewToolsPortable.Raise(JobSubmitFinished, this, e);
        }

        [LantavoTraceEntryExit]
        private void OnJobSubmitFinished()
        {
            OnJobSubmitFinished(new EventArgs());
        }

        /// <summary>
        /// Occurs when [job not authenticated].
        /// </summary>
        public event EventHandler<EventArgs> JobNotAuthenticated;

        /// <summary>
        /// The on job not authenticated.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        [LantavoTraceEntryExit]
        private void OnJobNotAuthenticated(EventArgs e)
        {
            LantavoNewToolsPortable.Raise(JobNotAuthenticated, this, e);
        }

        [LantavoTraceEntryExit]
        private void OnJobNotAuthenticated()
        {
            OnJobNotAuthenticated(new EventArgs());
        }
        #endregion Public Methods

        #region Event Handlers

        /// <summary>
        /// The job file_ property changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        [LantavoTraceEntryExit]
        private void JobFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e != null)
            {
                // Files may report Ready concurrently. The lock keeps the "all files ready" check
                // and the single submit or cancel from running in parallel for the same job.
                lock (_syncLock)
                {
                    try
                    {
                        if (e.PropertyName == "PreparationStatus")
                        {
                            LantavoJobFile jobFile = sender as LantavoJobFile;
                            if (jobFile != null)
                            {
                                LantavoTracer.TraceInfo("JobFile.PreparationStatus = {0}", jobFile.PreparationStatus);

                                if (jobFile.PreparationStatus == LantavoPreparationStatuses.Ready)
                                {
                                    LantavoJobTemplateSubset template = null;
                                    // An empty TemplateId counts as "no template id", so the id
                                    // lookup is skipped and only the name lookup below can pick a
                                    // template.
                                    if (TemplateId != Guid.Empty)
                                    {
                                        template =
                                            _jobItemsController.JobTemplateSubsets.FirstOrDefault(
                                                x => x.Id == TemplateId && x.JobType.HasAny(LantavoJobTypes.SendJob));

                                        if (template != null)
                                        {
                                            LantavoTracer.TraceInfo("Apply Template. TemplateId = {0}", TemplateId);
                                        }
                                        else
                                        {
                                            LantavoTracer.TraceWarning(
                                                "Template not found! TemplateId = {0}", TemplateId);
                                        }
                                    }

                                    if (template == null && !string.IsNullOrWhiteSpace(TemplateName))
                                    {
                                        template = _jobItemsController.JobTemplateSubsets.FirstOrDefault(
                                            x => x.DisplayName == TemplateName && x.JobType.HasAny(LantavoJobTypes.SendJob));

                                        if (template != null)
                                        {
                                            LantavoTracer.TraceInfo(
                                                "Apply Template. TemplateName = {0}", TemplateName);
                                        }
                                        else
                                        {
                                            LantavoTracer.TraceWarning(
                                                "Template not found! TemplateName = {0}", TemplateName);
                                        }
                                    }

                                    if (template != null && !_templateApplied)
                                    {
                                        // The template is applied to the whole job before
                                        // ApplySettings runs for the file and the job item, so
                                        // values set in ApplySettings are applied after the
                                        // template's values.
                                        // It is applied once, at the first Ready event, so a later
                                        // file's Ready event does not overwrite them.
                                        _jobItemsController.ApplyTemplate(JobKey, template.Id, true, false);
                                        _templateApplied = true;
                                    }

                                    this.ApplySettings(jobFile);

                                    var jobItem = _jobItemsController.JobItems[this.JobKey];
                                    var jobFiles = jobItem.JobFiles;
                                    if (jobFiles != null)
                                    {
                                        // Submission or cancellation happens only once every file
                                        // of the job reports Ready. Earlier Ready events only
                                        // apply per-file settings and return.
                                        if (jobFiles.All(x => x.PreparationStatus == LantavoPreparationStatuses.Ready))
                                        {
                                            this.ApplySettings(jobItem);

                                            // A job whose pages are all placeholder items cannot
                                            // be submitted. It is cancelled, and that raises
                                            // JobNotAuthenticated even though authentication was
                                            // never attempted.
                                            if (!jobFile.JobItem.JobPages.Any(x => x.IsPlaceholderItem == false))
                                            {
                                                LantavoTracer.TraceWarning("Submitting job not possible: Not valid pages!");
                                                this.CancelJob();
                                            }
                                            else if (TryAuthenticateUser())
                                            {
                                                LantavoTracer.TraceInfo("Submitting job possible: UserAuthentication not needed or successful!");
                                                this.SubmitJob(this.SubmissionMode);
                                            }
                                            else
                                            {
                                                LantavoTracer.TraceWarning("Submitting job not possible: UserAuthentication unsuccessful!");
                                                this.CancelJob();
                                            }

                                            // Unsubscribes every file once the job has been
                                            // submitted or cancelled, so later PreparationStatus
                                            // changes cannot start a second submit or cancel for
                                            // the same job.
                                            foreach (var lantavoJobFile in jobFiles)
                                            {
                                                lantavoJobFile.PropertyChanged -= JobFile_PropertyChanged;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LantavoTracer.TraceException(ex);

                        // A job whose settings or submission failed is cancelled, so its end is
                        // reported. A job already submitted or cancelled is no longer listed.
                        if (_jobItemsController.JobItems.ContainsKey(this.JobKey))
                        {
                            this.CancelJob();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The job item_ job file collection changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        [LantavoTraceEntryExit]
        private void JobItem_JobFileCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e != null)
            {
                // Takes the lock of JobFile_PropertyChanged, so a Ready event of another file cannot
                // run its "all files ready" check and submit alongside this one.
                lock (_syncLock)
                try
                {
                    LantavoTracer.TraceInfo("JobFileCollectionChanged: Action = {0}", e.Action);
                    // Only Add and Remove are handled. Replace, Move and Reset are logged and ignored.
                    switch (e.Action)
                    {
                        case NotifyCollectionChangedAction.Add:
                            {
                                var newItems = new List<LantavoJobFile>();
                                if (e.NewItems != null)
                                {
                                    foreach (LantavoJobFile newItem in e.NewItems)
                                    {
                                        newItems.Add(newItem);
                                    }
                                }

                                // Subscribing before the checks below means a file that is still
                                // preparing is watched from here on: if it becomes Ready meanwhile,
                                // the check sees it, or its Ready event, which waits for the lock,
                                // completes the job in JobFile_PropertyChanged.
                                foreach (var newItem in newItems.Where(x => x.PreparationStatus != LantavoPreparationStatuses.Ready))
                                {
                                    newItem.PropertyChanged += JobFile_PropertyChanged;
                                }

                                // Files that are already Ready when added will never raise a
                                // PreparationStatus change to Ready. Their settings are applied
                                // here, while the others were subscribed above.
                                foreach (var jobFile in newItems.Where(x => x.PreparationStatus == LantavoPreparationStatuses.Ready))
                                {
                                    ApplySettings(jobFile);
                                }

                                var jobFiles = _jobItemsController.JobItems[this.JobKey].JobFiles;

                                // If every file was already Ready on arrival, the job is submitted
                                // directly, or cancelled when TryAuthenticateUser fails. No page
                                // check happens on this path, unlike in JobFile_PropertyChanged.
                                if (jobFiles.All(x => x.PreparationStatus == LantavoPreparationStatuses.Ready))
                                {
                                    foreach (var jobFile in jobFiles)
                                    {
                                        this.ApplySettings(jobFile);
                                    }

                                    this.ApplySettings(_jobItemsController.JobItems[this.JobKey]);

                                    if (TryAuthenticateUser())
                                    {
                                        this.SubmitJob(this.SubmissionMode);
                                    }
                                    else
                                    {
                                        LantavoTracer.TraceWarning("Submitting job not possible: UserAuthentication unsuccessful!");
                                        this.CancelJob();
                                    }
                                }

                                break;
                            }

                        case NotifyCollectionChangedAction.Remove:
                            {
                                // A file left out of the job (Excluded) raises no Ready event. Once
                                // no file is left the job is cancelled; when the remaining files
                                // are all Ready, the job is completed as on a Ready event.
                                var jobFiles = _jobItemsController.JobItems[this.JobKey].JobFiles;
                                if (!jobFiles.Any())
                                {
                                    this.CancelJob();
                                }
                                else if (jobFiles.All(x => x.PreparationStatus == LantavoPreparationStatuses.Ready))
                                {
                                    JobFile_PropertyChanged(jobFiles.First(), new PropertyChangedEventArgs("PreparationStatus"));
                                }

                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    LantavoTracer.TraceException(ex);

                    // A job whose settings or submission failed is cancelled, so its end is
                    // reported. A job already submitted or cancelled is no longer listed.
                    if (_jobItemsController.JobItems.ContainsKey(this.JobKey))
                    {
                        this.CancelJob();
                    }
                }
            }
        }

        /// <summary>
        /// The job items controller_ job item changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        [LantavoTraceEntryExit]
        private void JobItemsController_JobItemChanged(object sender, LantavoJobItemChangedEventArgs e)
        {
            if (e != null)
            {
                try
                {
                    // The controller raises this event for every job it manages, so events for
                    // other job keys are ignored.
                    if (e.JobKey == JobKey)
                    {
                        if (_jobItemsController.JobItems.ContainsKey(this.JobKey))
                        {
                            LantavoJobItem jobItem = _jobItemsController.JobItems[this.JobKey];
                            // Hooks the file collection before the files are added, so the Add
                            // notifications raised by the call below reach
                            // JobItem_JobFileCollectionChanged.
                            RegisterJobItem(jobItem);
                            if (jobItem != null)
                            {
                                // Blocks until the add request has completed. Per-file progress
                                // arrives through the collection and property change events.
                                _jobItemsController.TriggerAddFilesToJobItemAsync(
                                    this.JobKey,
                                    LantavoJobTypes.None,
                                    _jobItemsController.CreateFileInfosFromFilePaths(FileNames),
                                    null).WaitSync();
                            }
                        }
                        else
                        {
                            LantavoTracer.TraceInfo("JobKey={0} not found.", this.JobKey);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LantavoTracer.TraceException(ex);

                    // Files that could not be added never become Ready, so the job is cancelled.
                    this.CancelJob();
                }
            }
        }
        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// Gets a string representation of the files
        /// </summary>
        /// <returns>Semicolon separated list with file names</returns>
        private string FileNamesToString()
        {
            string s = string.Empty;
            bool someFiles = false;
            foreach (string fileName in FileNames)
            {
                // Example: "C:\a\x.pdf" and "y.txt" build "x.pdf; y.txt; ", and the trailing "; "
                // is trimmed below to give "x.pdf; y.txt".
                s += Path.GetFileName(fileName) + "; ";
                someFiles = true;
            }

            if (someFiles)
            {
                s = s.Remove(s.Length - 2, 2);
            }
            else
            {
                // Shown when FileNames is empty.
                s = "<n.a.>";
            }

            return s;
        }

        [LantavoTraceEntryExit]
        private void CancelJob()
        {
            // Detaching from both the controller and the job item prevents further callbacks for a
            // job that is being removed.
            _jobItemsController.JobItemChanged -= JobItemsController_JobItemChanged;
            RegisterJobItem(null);
            _jobItemsController.RemoveJobItemByKey(this.JobKey);
            OnJobNotAuthenticated();

            DeleteFileIfNeeded();
        }

        [LantavoTraceEntryExit]
        private void SubmitJob(LantavoSubmissionMode submissionMode)
        {
            // Stays Guid.Empty when the provider has no authentication container, and the job is
            // then submitted with that value.
            Guid authenticationToken = Guid.Empty;
            LantavoAuthenticationContainer authenticationContainer = _authenticationProvider.Authentication;
            if (authenticationContainer != null)
            {
                authenticationToken = authenticationContainer.AuthenticationToken;
            }
            else
            {
                LantavoTracer.TraceWarning("No authentication, using empty authentication token for job submission");
            }

            // Handlers are detached before submitting, so changes raised during submission do not
            // reach this handler again.
            _jobItemsController.JobItemChanged -= JobItemsController_JobItemChanged;

            RegisterJobItem(null);

            // QueueOrPrint
            if (!_jobItemsController.SubmitJobItem(this.JobKey, submissionMode, authenticationToken))
            {
                _jobItemsController.RemoveJobItemByKey(this.JobKey);
            }

            // Authentication is kept for FastCopyJob jobs and reset for all other job types after
            // each submission.
            if (!JobType.HasFlag(LantavoJobTypes.FastCopyJob))
            {
                _authenticationProvider.Reset();
            }

            OnJobSubmitFinished();
            this.DeleteFileIfNeeded();
        }

        /// <summary>
        /// Runs after both submit and cancel. A failure on one file is traced and does not stop
        /// deletion of the rest. Only LantavoOperationFailedException is caught here.
        /// </summary>
        private void DeleteFileIfNeeded()
        {
            if (DeleteFileAfterUpload)
            {
                LantavoTracer.TraceInfo("Deleting file: {0}", FileNamesToString());

                foreach (string fileName in FileNames)
                {
                    try
                    {
                        LantavoNewTools.SecureOrNormalDeleteFile(fileName, false);
                    }
                    catch (LantavoOperationFailedException ex)
                    {
                        // Traces the inner exception when there is one, otherwise the exception
                        // itself.
                        LantavoTracer.TraceExceptionMessageAndType(ex.InnerException ?? ex, "Error deleting file {0}", fileName);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the JobFiles CollectionChanged subscription from the previous item to the new one.
        /// Passing null only unsubscribes, so it never stays attached to two items.
        /// </summary>
        [LantavoTraceEntryExit]
        private void RegisterJobItem(LantavoJobItem jobItem)
        {
            if (_jobItem != null)
            {
                _jobItem.JobFiles.CollectionChanged -= JobItem_JobFileCollectionChanged;
            }

            _jobItem = jobItem;
            if (_jobItem != null)
            {
                _jobItem.JobFiles.CollectionChanged += JobItem_JobFileCollectionChanged;
            }
        }

        /// <summary>
        /// Applies the settings to a job file.
        /// </summary>
        /// <param name="jobFile">
        /// The job file.
        /// </param>
        protected abstract void ApplySettings(LantavoJobFile jobFile);

        /// <summary>
        /// Called once, after all files are Ready, and before the page check and submit or cancel
        /// decision.
        /// </summary>
        protected abstract void ApplySettings(LantavoJobItem jobItem);
        #endregion Private Methods
    }
}
