namespace De.Lantavo.Common {
    using System.ServiceModel;
    using De.Lantavo.Common.Model;

    public partial interface ILantavoServiceCallback
    {
        /// <summary>A printer was added.</summary>
        [OperationContract]
        void OnServiceAddPrinter(LantavoPrinterChangedEventArgs e);

        /// <summary>A printer was updated.</summary>
        [OperationContract]
        void OnServiceUpdatePrinter(LantavoPrinterChangedEventArgs e);

        /// <summary>The client is asked to execute a function of the host printer.</summary>
        [OperationContract]
        void OnServiceExecuteHostPrinterFunction(LantavoHostPrinterFunctionEventArgs e);

        /// <summary>The client is asked to reset a counter of the host printer.</summary>
        [OperationContract]
        void OnServiceExecuteHostPrinterResetCounter(LantavoHostPrinterResetCounterEventArgs e);

        /// <summary>A printer was deleted.</summary>
        [OperationContract]
        void OnServiceDeletePrinter(LantavoPrinterDeletedEventArgs e);
    }
}
