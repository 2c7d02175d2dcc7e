namespace De.Lantavo.ServiceInterface {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using De.Lantavo.Common.Model;

    public partial interface ILantavoService
    {
        /// <summary>Tells the server how many percent of a print job object are processed.</summary>
        [OperationContract]
        void ServiceUpdateJobObjectProgress(long printObjectId, double progress);

        /// <summary>Tells the server the processing statuses of print job objects, with the time each finished.</summary>
        [OperationContract]
        void ServiceUpdateJobObjectStatus(IEnumerable<Tuple<long, Tuple<LantavoProcessingStatuses, DateTime?>>> statuses);

        /// <summary>Tells the server the cost tracking data of a print job object.</summary>
        [OperationContract]
        void ServiceUpdateJobObjectCostTrackingData(long printObjectId, LantavoCostTrackingData costTrackingData);

        /// <summary>Tells the server that a printer is idle.</summary>
        [OperationContract]
        void ServiceNotifyPrinterIdle(long printerId);
    }
}
