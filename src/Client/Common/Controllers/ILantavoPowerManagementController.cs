#region

using System;
using System.ComponentModel;
using De.Lantavo.Common;

#endregion

namespace De.Lantavo.Client.Common.Controllers
{
	/// <summary>
	/// Manages the power saving of the printer.
	/// </summary>
	public interface ILantavoPowerManagementController : INotifyPropertyChanged
	{
		/// <summary>Gets the printer power state; None while unknown.</summary>
		LantavoPrinterPowerState PrinterPowerState { get; }

		/// <summary>Resets the power save timer because of some activity; wakes the printer if needed.</summary>
		void PowerSaveTimerReset();

		/// <summary>Server callback: the time (UTC) of the last activity, MinValue before any.</summary>
		DateTime ServiceCallbackRequestLastActivityDateTime();

		/// <summary>Server callback: the printer's new power state.</summary>
		void ServiceCallbackPrinterPowerStateChanged(LantavoPrinterPowerState printerPowerState);
	}
}
