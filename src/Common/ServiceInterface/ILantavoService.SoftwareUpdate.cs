namespace De.Lantavo.ServiceInterface {
    using System;
    using System.ServiceModel;
    using De.Lantavo.Common;

    /// <content>
    /// The software update operations of the service contract.
    /// </content>
    public partial interface ILantavoService
    {
        /// <summary>
        /// Informs the server whether the version update package of an update is verified.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        /// <param name="verifyStatus">The result of the verification.</param>
        [OperationContract]
        void ServiceUpdateVerified(Guid updateId, LantavoUpdatePackageStatus verifyStatus);
    }
}
