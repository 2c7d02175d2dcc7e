namespace De.Lantavo.Client.Common {
    using System.ServiceModel;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;

    /// <summary>
    /// The callback instance the server calls. Each callback is forwarded to the handler given to
    /// <see cref="InitializeServiceCallbackHandlers"/>; a callback whose handler is null (or not yet given) is skipped.
    /// The forwarding methods of each area are in the partial files LantavoStandardServiceCallback.*.cs.
    /// Under Mono a callback runs on the receive loop of the channel, so a handler must not wait for a reply on the same
    /// channel (a call to the server, or a lock held by a thread that waits for one).
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public partial class LantavoStandardServiceCallback : ILantavoServiceCallback
    {
        #region Fields

        private ILantavoFileTransferController _fileTransferController;

        private ILantavoPrintSetController _printSetController;

        private ILantavoPrintServicePrinterController _printServicePrinterController;

        private ILantavoChangesManager _changesManager;

        private ILantavoJobItemsController _jobItemsPreparationHandler;

        private ILantavoMailboxController _mailboxController;

        private ILantavoSoftwareUpdateController _softwareUpdateController;

        private ILantavoPowerManagementController _powerManagementController;

        #endregion

        /// <summary>
        /// Sets the handlers that the callbacks are forwarded to. Any of them may be null. The job items controller,
        /// connection controller, setting controller and providers get no callback.
        /// </summary>
        public void InitializeServiceCallbackHandlers(
            ILantavoJobItemsController jobItemsController,
            ILantavoFileTransferController fileTransferController,
            ILantavoPrintSetController printSetController,
            ILantavoPrintServicePrinterController printServicePrinterController,
            ILantavoChangesManager changesManager,
            ILantavoConnectionController connectionController,
            ILantavoJobItemsController jobItemsPreparationHandler,
            ILantavoSettingController settingController,
            ILantavoMailboxController mailboxController,
            ILantavoSoftwareUpdateController softwareUpdateController,
            ILantavoPowerManagementController powerManagementController,
            ILantavoProviders providers)
        {
            this._fileTransferController = fileTransferController;
            this._printSetController = printSetController;
            this._printServicePrinterController = printServicePrinterController;
            this._changesManager = changesManager;
            this._jobItemsPreparationHandler = jobItemsPreparationHandler;
            this._mailboxController = mailboxController;
            this._softwareUpdateController = softwareUpdateController;
            this._powerManagementController = powerManagementController;
        }
    }
}
