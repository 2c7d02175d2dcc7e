namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Threading;
    using De.Lantavo.Client.Common.Controllers;
    using Xunit;

    /// <summary>
    /// A client of the stand-in server joined from the real classes, as the module binds them: a client setting of type
    /// TcpIp on localhost and the port, the binding factory, the service callback, the channel builder, the
    /// communication context, the changes manager and the connection controller. Create the controllers with these,
    /// pass them to <see cref="SetHandlers"/>, then <see cref="LogOn"/>.
    /// </summary>
    public sealed class LantavoStubClient : IDisposable {
        public LantavoStubClient(int port) {
            this.Setting = new LantavoClientSetting();
            this.Setting.UpdateConnectionSetting(new LantavoClientConnectionSetting {
                DisplayName = "Stand-in",
                ClientId = Guid.NewGuid(),
                ClientConnectionType = LantavoClientConnectionType.TcpIp,
                ServerHost = "localhost",
                ServerPort = port,
                UseSecuredConnection = false
            });
            this.Setting.SetActiveConnectionSetting("Stand-in");
            this.ServiceCallback = new LantavoStandardServiceCallback();
            this.CommunicationContext = new LantavoStandardCommunicationContext();
            this.ChangesManager = new LantavoChangesManager();
            this.ConnectionController = new LantavoConnectionController<LantavoClientSetting>(this.Setting,
                new LantavoStandardChannelBuilder(new LantavoBindingFactory(), this.ServiceCallback), this.CommunicationContext);
        }

        public LantavoClientSetting Setting { get; }

        public LantavoStandardServiceCallback ServiceCallback { get; }

        public LantavoStandardCommunicationContext CommunicationContext { get; }

        public LantavoChangesManager ChangesManager { get; }

        public LantavoConnectionController<LantavoClientSetting> ConnectionController { get; }

        /// <summary> Gives the service callback its handlers, in the module's order; the changes manager and connection controller are this client's. </summary>
        public void SetHandlers(ILantavoJobItemsController jobItemsController = null, ILantavoFileTransferController fileTransferController = null,
            ILantavoPrintSetController printSetController = null, ILantavoPrintServicePrinterController printServicePrinterController = null,
            ILantavoSettingController settingController = null, ILantavoMailboxController mailboxController = null,
            ILantavoSoftwareUpdateController softwareUpdateController = null, ILantavoPowerManagementController powerManagementController = null,
            ILantavoProviders providers = null) {
            this.ServiceCallback.InitializeServiceCallbackHandlers(jobItemsController, fileTransferController, printSetController, printServicePrinterController,
                this.ChangesManager, this.ConnectionController, jobItemsController, settingController, mailboxController, softwareUpdateController,
                powerManagementController, providers);
        }

        /// <summary> Starts the reconnect timer and waits until the log on and its handlers are done. </summary>
        public void LogOn() {
            using (var loggedOn = new ManualResetEventSlim()) {
                EventHandler<LantavoLogOnSuccessfulEventArgs> handler = (sender, e) => loggedOn.Set();
                this.ConnectionController.LogOnSuccessful += handler;
                this.ConnectionController.StartReconnectTimer();
                var done = loggedOn.Wait(TimeSpan.FromSeconds(15));
                this.ConnectionController.LogOnSuccessful -= handler;
                Assert.True(done, "The client did not log on to the stand-in server.");
            }
        }

        public void Dispose() {
            this.ConnectionController.Dispose();
        }
    }
}
