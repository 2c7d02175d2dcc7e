#region

using System;
using System.Linq;
using De.Lantavo.Client.Common.Properties;
using De.Lantavo.Common;
using Ninject;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// Controller managing power saving of the printer. If idle the printer is requested to power save.
	/// </summary>
	public class LantavoPowerSaveController : LantavoController, ILantavoPowerManagementController
	{
		#region readonly members

		/// <summary>
		/// Encapsulate timer logic
		/// </summary>
		private readonly object _lockTimer = new object();

		/// <summary>
		/// used to attach to the events of the other controller
		/// </summary>
		private readonly ILantavoConnectionController _connectionController;

		#endregion readonly members

		#region private members

		/// <summary>
		///		Time of last activity noticed at a client application.
		/// </summary>
		private DateTime _idleTimerLastActionLocalDateTime;

		/// <summary>
		///		Desired printer state. Used to avoid sending the desired printer state repeatedly, if the printer state
		///		indicates that it prepared being in the desired power state already.
		/// </summary>
		private LantavoPrinterPowerState _printerPowerStateRequested;

		/// <summary>
		///		Set to true by event handler of LogOn. Used to switch back to normal mode.</summary>
		private bool _recallPowerSaveTimerResetAfterLogOn;

		/// <summary>
		/// Backing field of <see cref="PrinterPowerState"/>.
		/// </summary>
		private LantavoPrinterPowerState _printerPowerState;

		#endregion private members

		#region public properties

		/// <summary>
		/// Gets the printer power state.
		/// </summary>
		public LantavoPrinterPowerState PrinterPowerState
		{
			get { return this._printerPowerState; }
			private set
			{
				// Raises PropertyChanged only on an actual change. Setting the same state twice
				// sends no notification.
				if (this._printerPowerState != value)
				{
					this._printerPowerState = value;
					this.OnPropertyChanged("PrinterPowerState");
				}
			}
		}

		#endregion public properties

		#region public constructor

		/// <summary>
		/// Initialize a new instance of <see cref="LantavoPowerSaveController"/>.
		/// </summary>
		/// <param name="communicationContext"></param>
		/// <param name="changesManager">Used to store unsent changes.</param>
		/// <param name="connectionController">controller managing the connection to the server</param>
		/// <exception cref="ArgumentNullException">Is thrown if <paramref name="connectionController"/> is null.</exception>
		[Inject, LantavoTraceEntryExit]
		public LantavoPowerSaveController(
			ILantavoCommunicationContext communicationContext,
			ILantavoChangesManager changesManager,
			ILantavoConnectionController connectionController
			)
			: base(communicationContext, changesManager, connectionController)
		{
			if (connectionController == null)
			{
				// Checked here even though the base constructor also receives the controller,
				// because the event subscriptions below dereference it.
				throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => connectionController));
			}

			this._connectionController = connectionController;

			// The handlers are attached once and never detached, so the connection controller
			// keeps this instance alive.
			this._connectionController.LogOnSuccessful += this.ConnectionController_LogOnSuccessful;
			this._connectionController.LogOnFailed += this.ConnectionController_LogOnFailed;
			this._connectionController.LogOffSuccessful += this.ConnectionController_LogOffSuccessful;
			this._connectionController.LogOffFailed += this.ConnectionController_LogOffFailed;

			// SystemEvents is static. The subscription roots this controller for the life of the
			// process.
			Microsoft.Win32.SystemEvents.TimeChanged += this.SystemEvents_TimeChanged;

			// MinValue marks "no activity seen yet". ServiceCallbackRequestLastActivityDateTime
			// passes it through unconverted.
			this._idleTimerLastActionLocalDateTime = DateTime.MinValue;

			this.FinalizeConstructor(null);
		}

		#endregion public constructor

		#region event handler

		/// <summary>
		/// Handles event raised when logging on to the server fails.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void ConnectionController_LogOnFailed(object sender, EventArgs e)
		{
			try
			{
				LantavoTracer.TraceInfo("log on failed");
			}
			catch (Exception exception)
			{
				LantavoTracer.TraceException(exception);
			}
		}

		/// <summary>
		/// Handles event raised when logging off from the server fails.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void ConnectionController_LogOffFailed(object sender, EventArgs e)
		{
			try
			{
				LantavoTracer.TraceInfo("log off failed");
				lock (_lockTimer)
				{
					// None means the state is unknown. The next timer reset then asks the server
					// again before deciding anything.
					this.PrinterPowerState = LantavoPrinterPowerState.None;
					this._printerPowerStateRequested = LantavoPrinterPowerState.None;
				}
			}
			catch (Exception exception)
			{
				LantavoTracer.TraceException(exception);
			}
		}

		/// <summary>
		/// Handles event raised after successfully logging off from the server.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void ConnectionController_LogOffSuccessful(object sender, EventArgs e)
		{
			try
			{
				LantavoTracer.TraceInfo("log off successful");
				lock (_lockTimer)
				{
					// After log off the cached state can go stale, so it is reset to unknown for
					// the same reason as on a failed log off.
					this.PrinterPowerState = LantavoPrinterPowerState.None;
					this._printerPowerStateRequested = LantavoPrinterPowerState.None;
				}
			}
			catch (Exception exception)
			{
				LantavoTracer.TraceException(exception);
			}
		}

		/// <summary>
		/// Handles event raised after successfully logging on to the server. Retrieves current printer power state.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="LantavoLogOnSuccessfulEventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void ConnectionController_LogOnSuccessful(object sender, LantavoLogOnSuccessfulEventArgs e)
		{
			try
			{
				LantavoTracer.TraceInfo("log on successful");
				lock (_lockTimer)
				{
					// Refreshes the power state first, so that a deferred reset afterwards sees
					// the real server state and not None.
					this.PrinterPowerState = this.ServiceGetPrinterPowerState();
					// The flag is set only when a reset came in while logged off. It is cleared
					// here, so only the next log on repeats the deferred reset.
					if (_recallPowerSaveTimerResetAfterLogOn)
					{
						_recallPowerSaveTimerResetAfterLogOn = false;
						this.PowerSaveTimerResetInternal();
					}
				}
			}
			catch (Exception exception)
			{
				LantavoTracer.TraceException(exception);
			}
		}

		/// <summary>
		/// Occurs when the time of the system clock is changed.
		///		Prevents jump of idle timer, if system time change.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		[LantavoTraceEntryExit]
		private void SystemEvents_TimeChanged(object sender, EventArgs e)
		{
			try
			{
				LantavoTracer.TraceInfo("A system time changed event has been received. Hence, we will reset the idle timer.");
				lock (_lockTimer)
				{
					// The last action time is stored as local wall-clock time, so a clock change
					// would distort the idle span. Resetting treats the change as fresh activity.
					this.PowerSaveTimerResetInternal();
				}
			}
			catch (Exception exception)
			{
				LantavoTracer.TraceException(exception);
			}
		}

		#endregion event handler

		#region interface ILantavoPowerManagement

		/// <summary>
		/// Is called from clients to reset the power save timer because of some activity.
		/// </summary>
		public void PowerSaveTimerReset()
		{
			lock (this._lockTimer)
			{
				this.PowerSaveTimerResetInternal();
			}
		}

		#endregion interface ILantavoPowerManagement

		#region interface ILantavoServiceCallbackPowerManagement

		/// <summary>
		///  Is called from server to retrieve last activity time, used to initialize idle timer at server.
		/// </summary>
		[LantavoTraceEntryExit]
		public DateTime ServiceCallbackRequestLastActivityDateTime()
		{
			DateTime lastActivityUtc;
			lock (_lockTimer)
			{
				// MinValue is returned as is rather than converted. ToUniversalTime on MinValue
				// could shift it by the local offset, or clamp it.
				lastActivityUtc = this._idleTimerLastActionLocalDateTime > DateTime.MinValue
					? this._idleTimerLastActionLocalDateTime.ToUniversalTime()
					: DateTime.MinValue;
				LantavoTracer.TraceInfo("LastActionTime=" + lastActivityUtc);
			}
			return lastActivityUtc;
		}

		/// <summary>
		///  Is called from server to restore printer power state.
		/// </summary>
		[LantavoTraceEntryExit]
		public void ServiceCallbackPrinterPowerStateChanged(LantavoPrinterPowerState printerPowerState)
		{
			lock (_lockTimer)
			{
				LantavoTracer.TraceInfo("Change power state from {0} to {1} (callback from server)", this.PrinterPowerState, printerPowerState);
				this.PrinterPowerState = printerPowerState;

				// Once the printer reports PowerSave or None, the pending Ready request is
				// cleared. This lets the next activity send a new wake request.
				if (this.PrinterPowerState == LantavoPrinterPowerState.PowerSave || this.PrinterPowerState == LantavoPrinterPowerState.None)
				{
					this._printerPowerStateRequested = LantavoPrinterPowerState.None;
				}
			}
		}

		#endregion interface ILantavoServiceCallbackPowerManagement

		#region private/internal methods

		/// <summary>
		/// Requests the printer power state from the server.
		/// </summary>
		/// <returns>The printer power state.</returns>
		private LantavoPrinterPowerState ServiceGetPrinterPowerState()
		{
			var theState = this.CommunicationContext.Execute(
				service => service.ServiceGetPrinterPowerState(),
				"service.ServiceGetPrinterPowerState()", "ServiceGetPrinterPowerState");
			LantavoTracer.TraceInfo("Current power state is {0}.", theState);
			return theState;
		}

		/// <summary>
		/// Requests the printer power state change.
		/// </summary>
		/// <param name="printerPowerState">Desired power state.</param>
		private void ServiceChangePrinterPowerStateRequest(LantavoPrinterPowerState printerPowerState)
		{
			this.CommunicationContext.Execute(
				service => service.ServiceChangePrinterPowerStateRequest(printerPowerState),
				"service.ServiceChangePrinterPowerStateRequest(_printerPowerStateRequested)", "ServiceChangePrinterPowerStateRequest");
			LantavoTracer.TraceInfo("Requested power state change to {0}.", printerPowerState);
		}

		/// <summary>
		/// Helper of <see cref="ILantavoPowerManagementController.PowerSaveTimerReset"/> and event handlers.
		/// </summary>
		private void PowerSaveTimerResetInternal()
		{
			// The time is stamped before the logged-on check, so activity is recorded even when
			// the server cannot be reached.
			this._idleTimerLastActionLocalDateTime = DateTime.Now;
			try
			{
				if (this._connectionController.IsLoggedOn)
				{
					if (this.PrinterPowerState == LantavoPrinterPowerState.None)
					{
						// we do not know the printer power state, so we first get the current printer power state from the server 
						this.PrinterPowerState = this.ServiceGetPrinterPowerState();
						LantavoTracer.TraceInfo(
							"Because the printer power state was unknown, the server was called for an update. New power state is {0}.",
							this.PrinterPowerState);
					}
					// A wake request is sent only once per cycle. While a Ready request is
					// pending, further activity sends nothing until a server callback clears it.
					if ((this.PrinterPowerState == LantavoPrinterPowerState.PowerSave || this.PrinterPowerState == LantavoPrinterPowerState.None) &&
						this._printerPowerStateRequested == LantavoPrinterPowerState.None)
					{
						this._printerPowerStateRequested = LantavoPrinterPowerState.Ready;
						this.ServiceChangePrinterPowerStateRequest(this._printerPowerStateRequested);
					}
				}
				else
				{
					LantavoTracer.TraceInfo("Power save timer not yet reset, because the client is not logged in.");
					this._recallPowerSaveTimerResetAfterLogOn = true;
				}
			}
			catch (System.InvalidOperationException e)
			{
				LantavoTracer.TraceException(e);
				// A wake request that was not sent is not pending, so the next activity sends it again.
				this._printerPowerStateRequested = LantavoPrinterPowerState.None;
			}
		}

		#endregion private/internal methods
	}
}
