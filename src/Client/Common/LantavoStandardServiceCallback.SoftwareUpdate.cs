namespace De.Lantavo.Client.Common {
    using System;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public void ServiceCallbackVerifyUpdate(Guid updateId, string pathToUpdatePackage)
        {
            this._softwareUpdateController?.ServiceCallbackVerifyUpdate(updateId, pathToUpdatePackage);
        }

        /// <inheritdoc />
        public void ServiceCallbackTriggerUpdate(Guid updateId)
        {
            this._softwareUpdateController?.ServiceCallbackTriggerUpdate(updateId);
        }

        /// <inheritdoc />
        public void ServiceCallbackTriggerShutdown()
        {
            this._softwareUpdateController?.ServiceCallbackTriggerShutdown();
        }
    }
}
