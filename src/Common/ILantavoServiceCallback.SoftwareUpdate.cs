namespace De.Lantavo.Common {
    using System;
    using System.ServiceModel;

    /// <content>
    /// The software update operations of the callback contract.
    /// </content>
    public partial interface ILantavoServiceCallback
    {
        /// <summary>
        /// Requests that a version update package is checked for validity, extracted and prepared for update.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        /// <param name="pathToUpdatePackage">The path to the version update package.</param>
        [OperationContract]
        void ServiceCallbackVerifyUpdate(Guid updateId, string pathToUpdatePackage);

        /// <summary>
        /// Requests the software update of a verified update.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        [OperationContract]
        void ServiceCallbackTriggerUpdate(Guid updateId);

        /// <summary>
        /// Requests a system shutdown.
        /// </summary>
        [OperationContract]
        void ServiceCallbackTriggerShutdown();
    }
}
