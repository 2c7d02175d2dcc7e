namespace De.Lantavo.Client.Common.Controllers {
    using System;

    /// <summary>
    /// Controller for the software update.
    /// </summary>
    public interface ILantavoSoftwareUpdateController
    {
        /// <summary>
        /// Request that the installation package will be checked for validity, extracted and prepared for update.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        /// <param name="pathToUpdatePackage">Contains the path to a version update package.</param>
        void ServiceCallbackVerifyUpdate(Guid updateId, string pathToUpdatePackage);

        /// <summary>
        /// Request a software update, that has previously been prepared and reported to be verified.
        /// </summary>
        /// <param name="updateId">The id of the update.</param>
        void ServiceCallbackTriggerUpdate(Guid updateId);

        /// <summary>
        /// Request a system shutdown.
        /// </summary>
        void ServiceCallbackTriggerShutdown();
    }
}
