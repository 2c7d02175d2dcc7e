#region

using System;
using De.Lantavo.Client.Service;
using De.Lantavo.Common.Model;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// Takes print sets from the server and reports the progress, status and costs of print job objects to it.
	/// </summary>
	public interface ILantavoPrintSetController : ILantavoController, ILantavoDownloadAcceptor
	{
		/// <summary>Raised when the server offers a print set.</summary>
		event EventHandler<LantavoPrintSetReceiveRequestEventArgs> PrintSetReceived;

		/// <summary>Raised when the server offers a test object.</summary>
		event EventHandler<LantavoPrintSetReceiveTestEventArgs> PrintSetReceiveTest;

		/// <summary>Raised when the server interrupts a print job.</summary>
		event EventHandler<LantavoPrintSetInterruptRequestEventArgs> PrintSetInterrupted;

		/// <summary>Server callback: a print set is offered; returns the handlers' answer.</summary>
		bool? OnServiceSubmitPrintSet(LantavoPrintSetReceivedEventArgs e);

		/// <summary>Server callback: a test object is offered; returns the handlers' answer.</summary>
		bool? OnServiceTestSubmitPrintSet(LantavoPrintSetTestEventArgs e);

		/// <summary>Server callback: a print job is interrupted.</summary>
		void OnServiceInterruptPrintJobProcessing(LantavoPrintJobInterruptedEventArgs e);

		/// <summary>Tells the server how many percent of the print job object are processed.</summary>
		void UpdateJobObjectProgress(long printObjectId, double progress);

		/// <summary>Tells the server the processing status of the print job object, at once or collected.</summary>
		void UpdateJobObjectStatus(long printObjectId, LantavoProcessingStatuses status, DateTime? finishedAt);

		/// <summary>Starts collecting the statuses instead of sending each.</summary>
		void StartCollectUpdateJobObjectStatus();

		/// <summary>Sends the collected statuses, the last per object, and stops collecting.</summary>
		void FinishCollectUpdateJobObjectStatus();

		/// <summary>Tells the server the cost tracking data of the print job object.</summary>
		void UpdateJobObjectCostTrackingData(long printObjectId, LantavoCostTrackingData costTrackingData);

		/// <summary>Registers the manager that takes the print-job downloads; null unregisters.</summary>
		void RegisterDownloadManager(ILantavoDownloadAcceptor downloadManager);

		/// <summary>Tells the server that the printer is idle.</summary>
		void NotifyPrinterIdle(long printerId);
	}
}
