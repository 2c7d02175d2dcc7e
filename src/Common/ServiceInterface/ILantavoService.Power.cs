namespace De.Lantavo.ServiceInterface {
    using System.ServiceModel;
    using De.Lantavo.Common;

    public partial interface ILantavoService
    {
        /// <summary>Gets the printer power state.</summary>
        [OperationContract]
        LantavoPrinterPowerState ServiceGetPrinterPowerState();

        /// <summary>Asks the server to bring the printer into the given power state.</summary>
        [OperationContract]
        void ServiceChangePrinterPowerStateRequest(LantavoPrinterPowerState printerPowerState);
    }
}
