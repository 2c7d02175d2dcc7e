namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// The printer callbacks of the server, as the service callback forwards them.
    /// </summary>
    public interface ILantavoServiceCallbackPrintServicePrinter
    {
        /// <summary>A printer was added.</summary>
        void OnServiceAddPrinter(LantavoPrinterChangedEventArgs e);

        /// <summary>A printer was updated.</summary>
        void OnServiceUpdatePrinter(LantavoPrinterChangedEventArgs e);

        /// <summary>The client is asked to execute a function of the host printer.</summary>
        void OnServiceExecuteHostPrinterFunction(LantavoHostPrinterFunctionEventArgs e);

        /// <summary>The client is asked to reset a counter of the host printer.</summary>
        void OnServiceExecuteHostPrinterResetCounter(LantavoHostPrinterResetCounterEventArgs e);

        /// <summary>A printer was deleted.</summary>
        void OnServiceDeletePrinter(LantavoPrinterDeletedEventArgs e);
    }
}
