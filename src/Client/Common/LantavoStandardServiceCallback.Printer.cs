namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common.Model;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public void OnServiceAddPrinter(LantavoPrinterChangedEventArgs e)
        {
            this._printServicePrinterController?.OnServiceAddPrinter(e);
        }

        /// <inheritdoc />
        public void OnServiceUpdatePrinter(LantavoPrinterChangedEventArgs e)
        {
            this._printServicePrinterController?.OnServiceUpdatePrinter(e);
        }

        /// <inheritdoc />
        public void OnServiceExecuteHostPrinterFunction(LantavoHostPrinterFunctionEventArgs e)
        {
            this._printServicePrinterController?.OnServiceExecuteHostPrinterFunction(e);
        }

        /// <inheritdoc />
        public void OnServiceExecuteHostPrinterResetCounter(LantavoHostPrinterResetCounterEventArgs e)
        {
            this._printServicePrinterController?.OnServiceExecuteHostPrinterResetCounter(e);
        }

        /// <inheritdoc />
        public void OnServiceDeletePrinter(LantavoPrinterDeletedEventArgs e)
        {
            this._printServicePrinterController?.OnServiceDeletePrinter(e);
        }
    }
}
