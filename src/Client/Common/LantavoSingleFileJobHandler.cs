using De.Lantavo.Client.Common.Controllers;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;
using De.Lantavo.Exceptions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace De.Lantavo.Client.Common
	{
	/// <summary>
	/// Helper class to handle the submission of a single file as job.
	/// </summary>
	/// <remarks>Implements signaling mechanisms for successes and failures.</remarks>
	public abstract class LantavoSingleFileJobHandler
		{
		#region Constructor

		#region Constructor PBR>
		/// <summary>
		/// Initializes a new instance of the <see cref="LantavoSingleFileJobHandler"/> class.
		/// </summary>
		/// <param name="jobItemsController">a reference to the job items controller responsible for creating the job item to submit</param>
		/// <param name="authenticationProvider">The authentication provider used to authenticate the sender.</param>
		/// <exception cref="ArgumentNullException">if <paramref name="jobItemsController"/> is <c>null</c>, or</exception>
		/// <exception cref="ArgumentNullException">if <paramref name="authenticationProvider"/> is <c>null</c></exception>
		[LantavoTraceEntryExit]
		protected LantavoSingleFileJobHandler(ILantavoJobItemsController jobItemsController,
			ILantavoAuthenticationProvider authenticationProvider)
			{
			if (jobItemsController == null)
				{
				throw new ArgumentNullException(nameof(jobItemsController));
				}

			if (authenticationProvider == null)
				{
				throw new ArgumentNullException(nameof(authenticationProvider));
				}

			_jobItemsController = jobItemsController;
			_authenticationProvider = authenticationProvider;
			SubmissionMode = LantavoSubmissionMode.SubmitOnly;
			JobKey = Guid.Empty;
			}
		#endregion Constructor

		#endregion

		private ILantavoJobItemsController? _jobItemsController;
		private ILantavoAuthenticationProvider? _authenticationProvider;
		private LantavoJobItem? _jobItem;

		/// <summary>
		/// The synchronization lock of <see cref="JobFile_PropertyChanged"/> and <see cref="JobItem_JobFileCollectionChanged"/>,
		/// so only one of them makes the "all files prepared" check and submits or cancels the job.
		/// </summary>
		private readonly object _syncLock = new object();

		#region Public Properties

		#region JobType PBR>
		/// <summary>
		/// Gets or sets the type of the job.
		/// </summary>
		/// <value>The type of the job.</value>
		public LantavoJobTypes JobType { get; set; }
		#endregion JobType

		#region JobKey PBR>
		/// <summary>
		/// Gets or sets the JobKey of the job.
		/// </summary>
		/// <value>The job key</value>
		public Guid JobKey { get; set; }
		#endregion JobKey

		#region FileName PBR>
		/// <summary>
		/// Gets or sets the name of the file.
		/// </summary>
		/// <value>The name of the file.</value>
		public string FileName { get; set; }
		#endregion FileName

		#region DeleteFileAfterUpload PBR>
		/// <summary>
		/// Gets or sets a value indicating whether [delete file after upload].
		/// </summary>
		/// <value><c>true</c> if [delete file after upload]; otherwise, <c>false</c>.</value>
		public bool DeleteFileAfterUpload { get; set; }
		#endregion DeleteFileAfterUpload

		#region SubmissionMode PBR>
		/// <summary>
		/// Gets or sets the submission mode used to submit the job.
		/// </summary>
		/// <value>The submission mode.</value>
		public LantavoSubmissionMode SubmissionMode { get; set; }
		#endregion SubmissionMode

		#region TemplateName PBR>
		/// <summary>
		/// Gets or sets the name of the template to be applied.
		/// </summary>
		/// <value>The name of the template.</value>
		public string? TemplateName { get; set; }
		#endregion TemplateName

		#region TemplateId PBR>
		/// <summary>
		/// Gets or sets the id of the template to be applied.
		/// </summary>
		/// <value>The id of the template.</value>
		public Guid TemplateId { get; set; }
		#endregion TemplateId

		#region PresetId PBR>
		/// <summary>
		/// Gets or sets the PresetId of the profile to be applied.
		/// </summary>
		/// <value>The profile id.</value>
		public int PresetId { get; set; }
		#endregion PresetId

		#region User PBR>
		/// <summary>
		/// Gets or sets the user applying the settings.
		/// </summary>
		/// <value>The user.</value>
		public LantavoUser? User { get; set; }
		#endregion User

		#endregion Public Properties

		#region Public Methods

		#region ToString PBR>
		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
			{
			return FileName;
			}
		#endregion ToString

		#region TraceInfo PBR>
		/// <summary>
		/// Writes all properties to the trace log.
		/// </summary>
		/// <param name="prefix">Prefix printed in front of all lines</param>
		/// <remarks>To be overriden in derived classes</remarks>
		public virtual void TraceInfo(string prefix)
			{
			LantavoTracer.TraceInfo("{0}FileName: {1}", prefix, FileName);
			LantavoTracer.TraceInfo("{0}DeleteFileAfterUpload: {1}", prefix, DeleteFileAfterUpload);
			LantavoTracer.TraceInfo("{0}SubmissionMode: {1}", prefix, SubmissionMode);
			LantavoTracer.TraceInfo("{0}TemplateName: {1}", prefix, TemplateName);
			LantavoTracer.TraceInfo("{0}TemplateId: {1}", prefix, TemplateId);
			LantavoTracer.TraceInfo("{0}PresetId: {1}", prefix, PresetId);
			}
		#endregion TraceInfo

		#region StartFileUpload PBR>
		/// <summary>
		/// Starts the file upload.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if the job item could be handled
		/// <c>false</c> otherwise
		/// </returns>
		[LantavoTraceEntryExit]
		public bool StartFileUpload()
			{
			bool handled = false;

			// A missing file ends the run here without subscribing to anything, so no event is
			// ever raised for it.
			if (!File.Exists(FileName))
				{
				LantavoTracer.TraceError(@"File {0} does not exist, cannot start upload.", Path.GetFileName(FileName));
				return false;
				}

			LantavoTracer.TraceInfo(@"Starting processing for {0}", Path.GetFileName(FileName));

			// Add job item
			_jobItemsController!.JobItemChanged += JobItemsController_JobItemChanged;
			// The handler is attached before the item is constructed, so a JobItemChanged raised
			// during construction is still handled and adds the file.
			_jobItemsController.ConstructNewJobItem(JobKey, JobType);

			// True only means the job item was requested; submission or cancellation is reported
			// later through JobSubmitFinished or JobNotAuthenticated.
			handled = true;
			return handled;
			}

		/// <summary>
		/// Tries to authenticate user, may be overridden by derived classes
		/// </summary>
		protected virtual bool TryAuthenticateUser()
			{
			// The base class never blocks submission; derived classes override this to refuse,
			// which cancels the job.
			return true;
			}
		#endregion StartFileUpload

		#endregion Public Methods

		#region Events

		#region JobSubmitFinished PBR>
		/// <summary>
		/// Occurs when job submit finished.
		/// </summary>
		public event EventHandler<EventArgs>? JobSubmitFinished;
		#endregion JobSubmitFinished

		#region OnJobSubmitFinished PBR>
		/// <summary>
		/// Raises the <see cref="JobSubmitFinished"/> event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void OnJobSubmitFinished(EventArgs e)
			{
			LantavoNewToolsPortable.Raise(JobSubmitFinished, this, e);
			}

		/// <summary>
		/// Raises the <see cref="JobSubmitFinished"/> event.
		/// </summary>
		/// <remarks>Convenience member</remarks>
		[LantavoTraceEntryExit]
		private void OnJobSubmitFinished()
			{
			OnJobSubmitFinished(new EventArgs());
			}
		#endregion OnJobSubmitFinished

		#region JobNotAuthenticated PBR>
		/// <summary>
		/// Occurs when job not authenticated.
		/// </summary>
		public event EventHandler<EventArgs>? JobNotAuthenticated;
		#endregion JobNotAuthenticated

		#region OnJobNotAuthenticated PBR>
		/// <summary>
		/// Raises the <see cref="JobNotAuthenticated"/> event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void OnJobNotAuthenticated(EventArgs e)
			{
			LantavoNewToolsPortable.Raise(JobNotAuthenticated, this, e);
			}

		/// <summary>
		/// Raises the <see cref="JobNotAuthenticated"/> event.
		/// </summary>
		/// <remarks>Convenience member</remarks>
		[LantavoTraceEntryExit]
		private void OnJobNotAuthenticated()
			{
			OnJobNotAuthenticated(new EventArgs());
			}
		#endregion OnJobNotAuthenticated

		#region JobFile_PropertyChanged EH>
		/// <summary>
		/// Handles the PropertyChanged event of the JobFile control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void JobFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
			lock (_syncLock)
			try
				{
				// Only PreparationStatus changes matter here; every other property change on the
				// file is ignored.
				if (e.PropertyName == nameof(LantavoJobFile.PreparationStatus))
					{
					if (sender is LantavoJobFile jobFile)
						{
						LantavoTracer.TraceInfo("JobFile.PreparationStatus = {0}", jobFile.PreparationStatus);
						if (jobFile.PreparationStatus == LantavoPreparationStatuses.Prepared)
							{
							LantavoJobTemplateSubset? jobTemplateSubset = null;
							// TemplateId is looked up only when it is set, so an empty TemplateId
							// counts as "no id" and falls through to the name lookup.
							if (TemplateId != Guid.Empty)
								{
								jobTemplateSubset = _jobItemsController!.JobTemplateSubsets.FirstOrDefault(x => x.Id == TemplateId && (x.JobType.HasAny(LantavoJobTypes.TemplateOfSingleJobPartBase)));
								if (jobTemplateSubset != null)
									{
									LantavoTracer.TraceInfo(@"Apply Template {0} ({1}).", jobTemplateSubset.DisplayName, TemplateId);
									}
								else
									{
									LantavoTracer.TraceWarning(@"Template with id {0} not found!", TemplateId);
									}
								}

							// The name lookup runs only when no template was found by id, so a
							// matching id always wins over TemplateName.
							if (jobTemplateSubset == null && !string.IsNullOrWhiteSpace(TemplateName))
								{
								jobTemplateSubset = _jobItemsController!.JobTemplateSubsets.FirstOrDefault(x => x.DisplayName == TemplateName && (x.JobType.HasAny(LantavoJobTypes.TemplateOfSingleJobPartBase)));
								if (jobTemplateSubset != null)
									{
									LantavoTracer.TraceInfo(@"Apply Template {0} from TemplateName ""{1}""", jobTemplateSubset.DisplayName, TemplateName);
									}
								else
									{
									LantavoTracer.TraceWarning(@"Template not found for TemplateName ""{0}""", TemplateName);
									}
								}

							if (jobTemplateSubset != null)
								{
								// The template is applied before ApplySettings, so the printer,
								// media and colour settings written afterwards override whatever
								// the template set.
								_jobItemsController!.ApplyTemplate(JobKey, jobTemplateSubset.Id, true, false);
								}

							ApplySettings(jobFile);

							// Submission waits until every file of the job is prepared; with one
							// file this is normally true at the first Prepared notification.
							if (_jobItemsController!.JobItems[JobKey].JobFiles.All(x => x.PreparationStatus == LantavoPreparationStatuses.Prepared))
								{
								// Without a User, the accounting user id and job owner keep
								// whatever the job item already had.
								if (User != null)
									{
									jobFile.JobItem.AccountingSetting.UserId = User.Id;
									jobFile.JobItem.JobOwner = User.DisplayName;
									}

								ApplySettings(jobFile.JobItem);

								// A job whose pages are all placeholders is cancelled rather than
								// submitted.
								if (jobFile.JobItem.JobPages.Any(x => x.IsPlaceholderItem == false))
									{
									// Valid pages

									// Respecting Authentication "settings"
									if (TryAuthenticateUser())
										{
										// SubmitJob may still submit with an empty token if no
										// authentication is present; TryAuthenticateUser alone
										// decides here.
										LantavoTracer.TraceInfo("Submitting job possible: UserAuthentication not needed or successful!");
										// Kick an job Submit or let the user interact
										SubmitJob(SubmissionMode);
										}
									else
										{
										LantavoTracer.TraceWarning("Submitting job not possible: UserAuthentication unsuccessful!");
										CancelJob();
										}
									}
								else
									{
									// No valid pages, cancel job
									LantavoTracer.TraceWarning("Submitting job not possible: Not valid pages!");
									// The handler is detached only on this path; while other files
									// are still unprepared it stays attached and runs again on
									// their next status change.
									CancelJob();
									}
								//Everything done, unregister property changed handler
								jobFile.PropertyChanged -= JobFile_PropertyChanged;
								}
							}
						}
					}
				}
			catch (Exception ex)
				{
				LantavoTracer.TraceException(ex);

				// A job whose settings or submission failed is cancelled, so its end is reported.
				// A job already submitted or cancelled is no longer listed.
				if (_jobItemsController!.JobItems.ContainsKey(JobKey))
					{
					CancelJob();
					}
				}
			}
		#endregion JobFile_PropertyChanged EH


		#region JobItem_JobFileCollectionChanged EH>
		/// <summary>
		/// Handles the JobFileCollectionChanged event of the JobItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void JobItem_JobFileCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
			// Takes the lock of JobFile_PropertyChanged, so the file's PreparationStatus change cannot
			// make the "all files prepared" check and submit alongside this one.
			lock (_syncLock)
			try
				{
				LantavoTracer.TraceInfo("JobFileCollectionChanged: Action = {0}", e.Action);

				switch (e.Action)
					{
					case NotifyCollectionChangedAction.Add:
						{
						List<LantavoJobFile> newJobFiles = new List<LantavoJobFile>();
						if (e.NewItems != null)
							{
							foreach (LantavoJobFile jobFile in e.NewItems)
								{
								newJobFiles.Add(jobFile);
								}
							}

						// Only files still preparing are watched; their handler continues the
						// workflow once they reach Prepared.
						// They are watched before the check below, so one that is prepared
						// meanwhile is seen by the check or by its handler, which waits for the lock.
						var notPreparedJobFiles = newJobFiles.Where(x => x.PreparationStatus != LantavoPreparationStatuses.Prepared);
						foreach (LantavoJobFile jobFile in notPreparedJobFiles)
							{
							jobFile.PropertyChanged += JobFile_PropertyChanged;
							}

						// Files already prepared when added get their settings now, because no
						// later PreparationStatus change will reach them.
						var preparedJobFiles = newJobFiles.Where(x => x.PreparationStatus == LantavoPreparationStatuses.Prepared);
						foreach (LantavoJobFile jobFile in preparedJobFiles)
							{
							ApplySettings(jobFile);
							}

						// When everything is already prepared on arrival, the job is submitted
						// straight away, or cancelled when TryAuthenticateUser fails; this path
						// skips template, user and page checks done in JobFile_PropertyChanged.
						if (_jobItemsController!.JobItems[JobKey].JobFiles.All(x => x.PreparationStatus == LantavoPreparationStatuses.Prepared))
							{
							ApplySettings(_jobItemsController.JobItems[JobKey]);

							if (TryAuthenticateUser())
								{
								// Kick an job Submit or let the user interact
								SubmitJob(SubmissionMode);
								}
							else
								{
								LantavoTracer.TraceWarning("Submitting job not possible: UserAuthentication unsuccessful!");
								CancelJob();
								}
							}
						}

						break;
					case NotifyCollectionChangedAction.Remove:
						break;
					case NotifyCollectionChangedAction.Replace:
						break;
					case NotifyCollectionChangedAction.Move:
						break;
					case NotifyCollectionChangedAction.Reset:
						break;
					default:
						break;
					}
				}
			catch (Exception ex)
				{
				LantavoTracer.TraceException(ex);

				// A job whose settings or submission failed is cancelled, so its end is reported.
				// A job already submitted or cancelled is no longer listed.
				if (_jobItemsController!.JobItems.ContainsKey(JobKey))
					{
					CancelJob();
					}
				}
			}
		#endregion JobItem_JobFileCollectionChanged EH


		#region JobItemsController_JobItemChanged EH>
		/// <summary>
		/// Handles the JobItemChanged event of the JobItemsController control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="LantavoJobItemChangedEventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void JobItemsController_JobItemChanged(object? sender, LantavoJobItemChangedEventArgs e)
			{
			try
				{
				// Check if it is our job
				if (e.JobKey == JobKey)
					{
					if (_jobItemsController!.JobItems.ContainsKey(JobKey))
						{
						LantavoJobItem? jobItem = _jobItemsController!.JobItems[JobKey];
						// Item events are attached before files are added, so the
						// collection-changed notification for the new file is not missed.
						RegisterJobItem(jobItem);

						if (jobItem != null)
							_jobItemsController!.TriggerAddFilesToJobItemAsync(JobKey, LantavoJobTypes.None, _jobItemsController.CreateFileInfosFromFilePaths(new string[] { FileName }), null).WaitSync();
						}
					else
						{
						LantavoTracer.TraceInfo("JobKey={0} not found.", JobKey);
						}
					}
				}
			catch (Exception ex)
				{
				LantavoTracer.TraceException(ex);

				// A file that could not be added never becomes prepared, so the job is cancelled.
				CancelJob();
				}
			}
		#endregion JobItemsController_JobItemChanged EH
		#endregion Events

		#region JobItem_PropertyChanged EH>
		/// <summary>
		/// Handles the PropertyChanged event of the JobItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void JobItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
			try
				{
				if (e.PropertyName == nameof(LantavoJobItem.ExcludedCount))
					{
					if (sender is LantavoJobItem jobItem)
						{
						// Any excluded file cancels the whole job, since the handler submits
						// exactly one file.
						if (jobItem.ExcludedCount > 0)
							{
							LantavoTracer.TraceWarning("Processing job not possible: No valid files found!");
							CancelJob();
							}
						}
					}
				}
			catch (Exception ex)
				{
				LantavoTracer.TraceException(ex);
				}
			}
		#endregion JobItem_PropertyChanged EH


		#region CancelJob PBR>
		/// <summary>
		/// Cancels the job.
		/// </summary>
		[LantavoTraceEntryExit]
		private void CancelJob()
			{
			// Detaching first keeps a later JobItemChanged for this key from re-adding the file
			// after removal.
			_jobItemsController!.JobItemChanged -= JobItemsController_JobItemChanged;
			RegisterJobItem(null);
			_jobItemsController.RemoveJobItemByKey(JobKey);
			// Cancellation for any reason, including no valid pages or excluded files, is reported
			// as JobNotAuthenticated.
			OnJobNotAuthenticated();
			DeleteFileIfNeeded();
			}
		#endregion CancelJob


		#region SubmitJob PBR>
		/// <summary>
		/// Submits the job.
		/// </summary>
		/// <param name="submissionMode">The submission mode.</param>
		[LantavoTraceEntryExit]
		private void SubmitJob(LantavoSubmissionMode submissionMode)
			{
			// Guid.Empty is sent when the provider has no authentication; the job is still
			// submitted.
			Guid token = Guid.Empty;

			LantavoAuthenticationContainer? authentication = _authenticationProvider!.Authentication;
			if (authentication != null)
				{
				token = authentication.AuthenticationToken;
				}
			else
				{
				LantavoTracer.TraceWarning("No authentication, using empty authentication token for job submission");
				}

			// submit job
			_jobItemsController!.JobItemChanged -= JobItemsController_JobItemChanged;
			// Events are detached before submitting so changes raised by the submission do not
			// re-enter the workflow.
			RegisterJobItem(null);

			if (!_jobItemsController.SubmitJobItem(JobKey, submissionMode, token))
				{
				// A rejected submission removes the job item, yet JobSubmitFinished is still
				// raised below.
				_jobItemsController.RemoveJobItemByKey(JobKey);
				}

			OnJobSubmitFinished();
			DeleteFileIfNeeded();
			}
		#endregion SubmitJob

		#region DoApplySettings PBR>
		/// <summary>
		/// Applies the settings.
		/// </summary>
		/// <param name="jobFile">The job file.</param>
		protected abstract void ApplySettings(LantavoJobFile jobFile);

		/// <summary>
		/// Applies the settings.
		/// </summary>
		/// <param name="jobItem">The job item.</param>
		protected abstract void ApplySettings(LantavoJobItem jobItem);
		#endregion DoApplySettings

		#region DeleteFileIfNeeded PBR>
		/// <summary>
		/// Deletes the file after upload.
		/// </summary>
		private void DeleteFileIfNeeded()
			{
			if (DeleteFileAfterUpload)
				{
				LantavoTracer.TraceInfo("Deleting file: {0}", FileName);
				try
					{
					LantavoNewTools.SecureOrNormalDeleteFile(FileName, false);
					}
				catch (LantavoOperationFailedException ex)
					{
					// Only LantavoOperationFailedException is caught; the inner exception is preferred
					// because it carries the underlying cause.
					LantavoTracer.TraceExceptionMessageAndType(ex.InnerException ?? ex, @"Error deleting file {0}", FileName);
					}
				}
			}
		#endregion DeleteFileIfNeeded


		#region RegisterEvents PBR>
		/// <summary>
		/// Registers the job item.
		/// </summary>
		/// <param name="jobItem">The job item.</param>
		[LantavoTraceEntryExit]
		private void RegisterJobItem(LantavoJobItem? jobItem)
			{
			// Unsubscribing the old item first keeps each item subscribed at most once; passing
			// null just detaches.
			if (_jobItem != null)
				{
				_jobItem.JobFiles.CollectionChanged -= JobItem_JobFileCollectionChanged;
				_jobItem.PropertyChanged -= JobItem_PropertyChanged;
				}

			_jobItem = jobItem;

			if (_jobItem != null)
				{
				_jobItem.JobFiles.CollectionChanged += JobItem_JobFileCollectionChanged;
				_jobItem.PropertyChanged += JobItem_PropertyChanged;
				}
			}
		#endregion RegisterEvents
		}
	}
