namespace De.Lantavo.Client.Common {
    using System;
    using De.Lantavo.Common;

    public partial class LantavoStandardServiceCallback
    {
        /// <inheritdoc />
        public void ServiceCallbackHandleMailboxResponseMailboxObjects(Guid requestId, LantavoMailboxResponse mailboxResponse)
        {
            this._mailboxController?.ServiceCallbackHandleMailboxResponseMailboxObjects(requestId, mailboxResponse);
        }

        /// <inheritdoc />
        public void ServiceCallbackHandleMailboxResponseError(Guid requestId, LantavoMailboxException mailboxError)
        {
            this._mailboxController?.ServiceCallbackHandleMailboxResponseError(requestId, mailboxError);
        }

        /// <inheritdoc />
        public void ServiceCallbackHandleMailboxAuthenticationNeeded(LantavoMailboxRequest request, Uri url)
        {
            this._mailboxController?.ServiceCallbackHandleMailboxAuthenticationNeeded(request, url);
        }

        /// <inheritdoc />
        public void ServiceCallbackHandleServerFileUpload(Guid requestId, bool successful)
        {
            this._mailboxController?.ServiceCallbackHandleServerFileUpload(requestId, successful);
        }
    }
}
