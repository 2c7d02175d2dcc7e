namespace De.Lantavo.ServiceInterface {
    using System;
    using System.ServiceModel;

    public partial interface ILantavoService
    {
        /// <summary>
        /// Logs the client on. The server calls the client back on the channel of this session until it logs off.
        /// </summary>
        /// <param name="clientId">The client's id.</param>
        /// <param name="programVersion">The client's program version.</param>
        [OperationContract]
        void ServiceLogOn(Guid clientId, string programVersion);

        /// <summary>
        /// Logs the client off.
        /// </summary>
        /// <param name="clientId">The client's id.</param>
        [OperationContract]
        void ServiceLogOff(Guid clientId);
    }
}
