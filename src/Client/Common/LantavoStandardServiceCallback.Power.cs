namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public DateTime ServiceCallbackRequestLastActivityDateTime()
        {
            // Without a handler no activity is known, which the power controller answers the same way.
            return this._powerManagementController?.ServiceCallbackRequestLastActivityDateTime() ?? DateTime.MinValue;
        }

        /// <inheritdoc />
        public void ServiceCallbackPrinterPowerStateChanged(LantavoPrinterPowerState printerPowerState)
        {
            this._powerManagementController?.ServiceCallbackPrinterPowerStateChanged(printerPowerState);
        }
    }
}
