namespace De.Lantavo.ServiceInterface {
    using System.ServiceModel;
    using De.Lantavo.Common.Model;

    public partial interface ILantavoService
    {
        /// <summary>
        /// Tells the server the new state of a printer.
        /// </summary>
        [OperationContract]
        void ServiceUpdatePrinterStateInfo(LantavoPrinterStateInfo printerState, long printerId);
    }
}
