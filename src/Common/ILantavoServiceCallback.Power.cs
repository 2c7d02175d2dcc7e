namespace De.Lantavo.Common {
    using System;
    using System.ServiceModel;

    public partial interface ILantavoServiceCallback
    {
        /// <summary>Asks the client for the time (UTC) of its last activity.</summary>
        [OperationContract]
        DateTime ServiceCallbackRequestLastActivityDateTime();

        /// <summary>Tells the client the printer's new power state.</summary>
        [OperationContract]
        void ServiceCallbackPrinterPowerStateChanged(LantavoPrinterPowerState printerPowerState);
    }
}
