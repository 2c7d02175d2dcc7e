#region

using System;
using System.Collections.Generic;
using System.Linq;
using De.Lantavo.Client.Common.Properties;
using De.Lantavo.Client.Service;
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// Takes print sets from the service, reports job progress, status and costs to the server, and
	/// forwards print-job downloads to a registered manager.
	/// </summary>
	public class LantavoPrintSetController : LantavoController, ILantavoPrintSetController, ILantavoDownloadAcceptor
	{
		#region member

		private ILantavoDownloadAcceptor _downloadManager;

		/// <summary>
		/// Collects job status update requests and transmits them as bulk update job status.
		/// </summary>
		private Dictionary<long, Tuple<LantavoProcessingStatuses, DateTime?>> _collectedUpdateJobObjectStatuses;

		/// <summary>
		/// Job status updates sent at once whose transfer timed out. They go along with the next status sent or collected.
		/// </summary>
		private Dictionary<long, Tuple<LantavoProcessingStatuses, DateTime?>> _unsentUpdateJobObjectStatuses = new Dictionary<long, Tuple<LantavoProcessingStatuses, DateTime?>>();

		/// <summary>
		/// object for synchronizing job object status updates
		/// </summary>
		private object _collectedUpdateJobObjectStatusesLock = new object();

		#endregion member

		#region constructor

		/// <summary>
		/// Initialize a new instance of <see cref="LantavoPrintSetController"/>.
		/// </summary>
		public LantavoPrintSetController(ILantavoCommunicationContext communicationContext)
			: base(communicationContext)
		{
			this.FinalizeConstructor(null);
		}

		#endregion constructor

		#region interface ILantavoServiceCallback

		/// <summary>
		/// This event is called for each change in the DataStore and communicated
		/// to the client. A client should create and save a copy of each
		/// <see cref="LantavoPrintSet"/> for later reference. This Copy should 
		/// be considered as the LocalCopy (of DataStore).
		/// For a better performance it is recommended that filters are applied to these
		/// change sets of DataStore.
		/// This method is the public available member to raise a
		/// <see cref="PrintSetReceived"/> event.
		/// </summary>
		/// <param name="e"><see cref="LantavoPrintSet"/> which will
		/// be hold by the local copy.</param>
		/// <returns>Value indicating if the published <paramref name="e"/> was accepted.</returns>
		public event EventHandler<LantavoPrintSetReceiveRequestEventArgs> PrintSetReceived;

		[LantavoTraceEntryExit]
		public bool? OnServiceSubmitPrintSet(LantavoPrintSetReceivedEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => e));
			}

			// Handlers set Accepted on a fresh args object. The result stays null when no handler
			// answers.
			var args = new LantavoPrintSetReceiveRequestEventArgs(e.PrintSet);
			LantavoNewToolsPortable.Raise(this.PrintSetReceived, this, args);
			return args.Accepted;
		}

		/// <summary>
		/// Event triggered when a test object was submitted. Is auto-reset after invocation. Can be marked as accepted
		/// in order to indicate the test object was accepted. If not at least one recipient marks the test object as
		/// accepted, this will trigger an error message at the sender of the test object.
		/// </summary>
		public event EventHandler<LantavoPrintSetReceiveTestEventArgs> PrintSetReceiveTest;

		[LantavoTraceEntryExit]
		public bool? OnServiceTestSubmitPrintSet(LantavoPrintSetTestEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => e));
			}

			var args = new LantavoPrintSetReceiveTestEventArgs(e.PrinterId);
			LantavoNewToolsPortable.Raise(this.PrintSetReceiveTest, this, args);
			// Null, as opposed to false, means no subscriber marked the test object as accepted.
			return args.Accepted;
		}

		#endregion interface ILantavoServiceCallback

		#region interface ILantavoServiceCallbackPrintDispatcher

		public event EventHandler<LantavoPrintSetInterruptRequestEventArgs> PrintSetInterrupted;

		[LantavoTraceEntryExit]
		public void OnServiceInterruptPrintJobProcessing(LantavoPrintJobInterruptedEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => e));
			}

			var args = new LantavoPrintSetInterruptRequestEventArgs(e.PrintJobId, e.CancelType);
			LantavoNewToolsPortable.Raise(this.PrintSetInterrupted, this, args);
		}

		#endregion interface ILantavoServiceCallbackPrintDispatcher

		#region interface ILantavoPrintSetController

		/// <summary>
		/// Tells the server how many percent of the print job are already processed
		/// </summary>
		public void UpdateJobObjectProgress(long printObjectId, double progress)
		{
			try
			{
				// Progress updates are best effort. A timeout drops the update and only traces it,
				// while other exceptions propagate.
				this.CommunicationContext.Execute(service => service.ServiceUpdateJobObjectProgress(printObjectId, progress),
					"service.ServiceUpdateJobObjectProgress(printObjectId, progress)", "UpdateJobObjectProgress");
			}
			catch (TimeoutException timeoutException)
			{
				LantavoTracer.TraceException(timeoutException);
			}
		}

		/// <summary>
		/// Tells the server the processing status of the print job object
		/// </summary>
		[LantavoTraceEntryExit]
		public void UpdateJobObjectStatus(long printObjectId, LantavoProcessingStatuses status, DateTime? finishedAt)
		{
			lock (this._collectedUpdateJobObjectStatusesLock)
			{
				// A non-null dictionary means collection mode is active. Each object keeps only
				// its latest status, overwriting earlier ones until the flush.
				if (this._collectedUpdateJobObjectStatuses != null)
				{
					this._collectedUpdateJobObjectStatuses[printObjectId] = new Tuple<LantavoProcessingStatuses, DateTime?>(status, finishedAt);
				}
				else
				{
					// Outside collection mode, each status is sent immediately as a bulk list, with
					// the earlier ones whose transfer timed out.
					try
					{
						// Avoid lost printobject status changes, because transfer of all status changes is crucial for server.
						var changes = this._unsentUpdateJobObjectStatuses.Where(x => x.Key != printObjectId).Select(x => new Tuple<long, Tuple<LantavoProcessingStatuses, DateTime?>>(x.Key, x.Value)).ToList();
						changes.Add(new Tuple<long, Tuple<LantavoProcessingStatuses, DateTime?>>(printObjectId, new Tuple<LantavoProcessingStatuses, DateTime?>(status, finishedAt)));

						this.CommunicationContext.Execute(service => service.ServiceUpdateJobObjectStatus(changes),
							"service.ServiceUpdateJobObjectStatus(printObjectId, status)", "UpdateJobObjectStatus");
						this._unsentUpdateJobObjectStatuses.Clear();
					}
					catch (TimeoutException timeoutException)
					{
						LantavoTracer.TraceException(timeoutException);
						this._unsentUpdateJobObjectStatuses[printObjectId] = new Tuple<LantavoProcessingStatuses, DateTime?>(status, finishedAt);
					}
				}
			}
		}

		[LantavoTraceEntryExit]
		public void StartCollectUpdateJobObjectStatus()
		{
			lock (this._collectedUpdateJobObjectStatusesLock)
			{
				// Calling this twice keeps the existing dictionary, so statuses already collected
				// are not lost.
				if (this._collectedUpdateJobObjectStatuses == null)
				{
					this._collectedUpdateJobObjectStatuses = new Dictionary<long, Tuple<LantavoProcessingStatuses, DateTime?>>(this._unsentUpdateJobObjectStatuses);
					this._unsentUpdateJobObjectStatuses.Clear();
				}
			}
		}

		[LantavoTraceEntryExit]
		public void FinishCollectUpdateJobObjectStatus()
		{
			lock (this._collectedUpdateJobObjectStatusesLock)
			{
				if (this._collectedUpdateJobObjectStatuses != null)
				{
					try
					{
						// due to the list of attachable status values, it could happen, that we loose single status updates. 
						// In special the final status values like "Done" and "Aborted" could get lost. This could cause indefinitely displayed 
						// status bars at the client. That's why we have to remember the current states under local member, if the service is 
						// not reachable. When connection is re-established, transfer has to take place. In our case, we abandoned obsolete status values 
						// of same printobject. Only the same status value in combination with finished at value takes no harm. (Updates job status is check at 
						// the sending side and refuses updates with same values.

						if (this._collectedUpdateJobObjectStatuses.Any())
						{
							// The Select is lazy and reads the dictionary when the service
							// enumerates it. That stays inside the lock, as long as Execute
							// enumerates synchronously.
							var jobStatusToTransmit =
								this._collectedUpdateJobObjectStatuses.Select(x => new Tuple<long, Tuple<LantavoProcessingStatuses, DateTime?>>(x.Key, x.Value));

							this.CommunicationContext.Execute(service => service.ServiceUpdateJobObjectStatus(jobStatusToTransmit),
								"service.ServiceUpdateJobObjectStatus(printObjectId, status)", "FinishCollectUpdateJobObjectStatus");
						}

						// Runs only when the send did not throw. After a timeout the dictionary
						// stays, collection mode stays on, and the statuses are retried on the
						// next finish.
						this._collectedUpdateJobObjectStatuses = null;
					}
					catch (TimeoutException timeoutException)
					{
						LantavoTracer.TraceException(timeoutException);
					}
				}
			}
		}

		/// <summary>
		/// Tells the server the cost tracking data of the print job object
		/// </summary>
		[LantavoTraceEntryExit]
		public void UpdateJobObjectCostTrackingData(long printObjectId, LantavoCostTrackingData costTrackingData)
		{
			try
			{
				this.CommunicationContext.Execute(service => service.ServiceUpdateJobObjectCostTrackingData(printObjectId, costTrackingData),
					"service.ServiceUpdateJobObjectCostTrackingData(printObjectId, costTrackingData)", "UpdateJobObjectCostTrackingData");
			}
			catch (TimeoutException timeoutException)
			{
				LantavoTracer.TraceException(timeoutException);
			}
		}

		[LantavoTraceEntryExit]
		public void RegisterDownloadManager(ILantavoDownloadAcceptor downloadManager)
		{
			// A null argument unregisters the manager. Download calls then fall back to the
			// unhandled path.
			this._downloadManager = downloadManager;
		}

		#endregion interface 

		#region public methods

		[LantavoTraceEntryExit]
		public void NotifyPrinterIdle(long printerId)
		{
			this.CommunicationContext.Execute(service => service.ServiceNotifyPrinterIdle(printerId),
				"service.ServiceNotifyPrinterIdle(printerId)", "NotifyPrinterIdle");
		}

		#endregion public methods

		#region interface ILantavoDownloadAcceptor

		/// <summary>
		/// Requests a save path for the file from the client.
		/// </summary>
		/// <param name="interactionId">The interaction id of the given interaction</param>
		/// <param name="customId">The custom ID of this file to be downloaded (e.g. ID of the file in a database). This parameter is optional (may be NULL).</param>
		/// <param name="interactionCategory">The interaction category of the given interaction.</param>
		/// <param name="fileInfoBasic">The basic file info of the file to be downloaded</param>
		/// <returns>Returns the download path, if the client wants the given file to be downloaded. Returns NULL otherwise.</returns>
		[LantavoTraceEntryExit]
		public override Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic)
		{
			// Only print-job downloads are routed. Every other category goes to the base unhandled
			// handling.
			if (interactionCategory != LantavoInteractionCategory.PrintJob)
			{
				return this.GetDownloadPathUnhandled(interactionCategory);
			}

			if (this._downloadManager == null)
			{
				return this.GetDownloadPathUnhandled(interactionCategory, "No download manager.");
			}

			return this._downloadManager.GetDownloadPath(interactionId, customId, interactionCategory, fileInfoBasic);
		}

		/// <summary>
		/// Informs the client about the fact, that the given file is downloaded.
		/// </summary>
		/// <param name="interactionId">The interaction id of the given interaction</param>
		/// <param name="customId">The custom ID of this file to be downloaded (e.g. ID of the file in a database). This parameter is optional (may be NULL).</param>
		/// <param name="interactionCategory">The interaction category of the given interaction.</param>
		/// <param name="canceled">A flag indicating whether the download was interrupted (true) or not (false).</param>
		/// <param name="finalFilePath">The path of the finally downloaded file.</param>
		/// <returns>Returns true, if this notification is handled by the client and at least one other function is available to inform the client about success and/or failures. False if an information query is needed.</returns>
		[LantavoTraceEntryExit]
		public override bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath)
		{
			// This uses the same routing as GetDownloadPath, so a download whose path came from
			// the manager is also finished through the manager.
			if (interactionCategory != LantavoInteractionCategory.PrintJob)
			{
				return this.InformDownloadFinishedUnhandled(interactionCategory);
			}

			if (this._downloadManager == null)
			{
				return this.InformDownloadFinishedUnhandled(interactionCategory, "No download manager.");
			}

			return this._downloadManager.InformDownloadFinished(interactionId, customId, interactionCategory, canceled, finalFilePath);
		}

		#endregion interface ILantavoDownloadAcceptor
	}
}
