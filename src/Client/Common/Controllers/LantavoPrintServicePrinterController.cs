/*
 * Relays server callbacks about printers to local subscribers and sends printer state changes back
 * to the server. Each On... method hands its event args, with this controller as sender, to the
 * matching event through Raise. PrinterStateInfoChanged serializes its sends on one lock, tries up
 * to ten times to get a deep clone of the state, and calls the server only once a clone exists.
 */
#region

using System;
using De.Lantavo.Client.Common.Properties;
using De.Lantavo.Client.Service;
using De.Lantavo.Common;
using De.Lantavo.Common.Model;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	public class LantavoPrintServicePrinterController : LantavoController, ILantavoPrintServicePrinterController
	{
		#region member

		/// <summary>
		/// Held for the whole clone-and-send step, so concurrent state changes reach the server one
		/// after another.
		/// </summary>
		private object _printerStateSendingLock = new object();

		#endregion member

		#region constructor

		/// <summary>
		/// Initialize a new instance of <see cref="LantavoPrintServicePrinterController"/>.
		/// </summary>
		public LantavoPrintServicePrinterController(ILantavoCommunicationContext communicationContext)
			: base(communicationContext)
		{
			this.FinalizeConstructor(null);
		}

		#endregion constructor

		public event EventHandler<LantavoPrinterChangedEventArgs> PrinterAdded;

		[LantavoTraceEntryExit]
		public void OnServiceAddPrinter(LantavoPrinterChangedEventArgs e)
		{
			LantavoNewToolsPortable.Raise(this.PrinterAdded, this, e);
		}

		public event EventHandler<LantavoPrinterChangedEventArgs> PrinterUpdated;

		[LantavoTraceEntryExit]
		public void OnServiceUpdatePrinter(LantavoPrinterChangedEventArgs e)
		{
			LantavoNewToolsPortable.Raise(this.PrinterUpdated, this, e);
		}

		public event EventHandler<LantavoHostPrinterFunctionEventArgs> ExecuteHostPrinterFunctionRequested;

		[LantavoTraceEntryExit]
		public void OnServiceExecuteHostPrinterFunction(LantavoHostPrinterFunctionEventArgs e)
		{
			LantavoNewToolsPortable.Raise(this.ExecuteHostPrinterFunctionRequested, this, e);
		}

		public event EventHandler<LantavoHostPrinterResetCounterEventArgs> ExecuteHostPrinterResetCounterRequested;

		[LantavoTraceEntryExit]
		public void OnServiceExecuteHostPrinterResetCounter(LantavoHostPrinterResetCounterEventArgs e)
		{
			LantavoNewToolsPortable.Raise(this.ExecuteHostPrinterResetCounterRequested, this, e);
		}

		public event EventHandler<LantavoPrinterDeletedEventArgs> PrinterDeleted;

		[LantavoTraceEntryExit]
		public void OnServiceDeletePrinter(LantavoPrinterDeletedEventArgs e)
		{
			LantavoNewToolsPortable.Raise(this.PrinterDeleted, this, e);
		}

		[LantavoTraceEntryExit]
		public void PrinterStateInfoChanged(long printerId, LantavoPrinterStateInfo printerState)
		{
			lock (this._printerStateSendingLock)
			{
				// Because connection error can be raised during deep clone, we retry here to get completely deep clone.
				var attempt = 0;
				LantavoPrinterStateInfo clonedPrinterState = null;

				// A null result from DeepClone counts as a failed try; the loop stops at the first
				// clone or after ten tries. Example: null twice, then a clone, leaves attempt at
				// 3, which is traced below.
				while (attempt < 10 && clonedPrinterState == null)
				{
					clonedPrinterState = printerState.DeepClone();
					++attempt;
				}

				if (clonedPrinterState != null)
				{
					// A count above 1 means at least one retry was needed.
					if (attempt > 1)
					{
						LantavoTracer.TraceInfo("required {0} attempts to successfully clone the printerState.", attempt);
					}

					// The server receives the clone, not the caller's object.
					this.CommunicationContext.Execute(service => service.ServiceUpdatePrinterStateInfo(clonedPrinterState, printerId),
						"service.ServiceUpdatePrinterStateInfo(clonedPrinterState, printerId)", "PrinterStateInfoChanged");
				}
				else
				{
					// After ten null results nothing is sent for this change; it is only logged.
					LantavoTracer.TraceError("Although {0} attempts were made to clone the printerState, the cloning was not successful.", attempt);
				}
			}
		}
	}
}
