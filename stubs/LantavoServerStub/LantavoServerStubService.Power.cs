namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using De.Lantavo.Common;

    public partial class LantavoServerStubService
    {
        private readonly object _powerLock = new object();

        /// <summary>Gets or sets the printer power state.</summary>
        public LantavoPrinterPowerState PrinterPowerState { get; set; } = LantavoPrinterPowerState.Ready;

        /// <summary>Gets the power state requests of the clients, in order.</summary>
        public ConcurrentQueue<LantavoPrinterPowerState> PowerStateRequests { get; } = new ConcurrentQueue<LantavoPrinterPowerState>();

        public LantavoPrinterPowerState ServiceGetPrinterPowerState()
        {
            this.Log("power state asked: {0}", this.PrinterPowerState);
            return this.PrinterPowerState;
        }

        public void ServiceChangePrinterPowerStateRequest(LantavoPrinterPowerState printerPowerState)
        {
            this.PowerStateRequests.Enqueue(printerPowerState);
            this.Log("power state request: {0} (state {1})", printerPowerState, this.PrinterPowerState);
            lock (this._powerLock)
            {
                if (printerPowerState == LantavoPrinterPowerState.None || printerPowerState == this.PrinterPowerState)
                {
                    return;
                }

                this.PrinterPowerState = printerPowerState;
            }

            // The printer takes a moment to change its state; then the clients are told. Telling them before the reply of
            // this call is sent would block a client that holds, while waiting for it, what its callback handler needs
            // (Mono raises no OperationCompleted to wait for).
            Task.Delay(200).ContinueWith(t =>
                this.Log("power state changed to {0}: {1}", printerPowerState, this.CallClients(client => client.ServiceCallbackPrinterPowerStateChanged(printerPowerState))));
        }

        [LantavoServerStubCommand("power", "<None|PowerSave|Ready>: sets the printer power state and tells the clients")]
        public string ChangePowerState(string[] args)
        {
            var printerPowerState = (LantavoPrinterPowerState)Enum.Parse(typeof(LantavoPrinterPowerState), args[0], true);
            lock (this._powerLock)
            {
                this.PrinterPowerState = printerPowerState;
            }

            return this.CallClients(client => client.ServiceCallbackPrinterPowerStateChanged(printerPowerState));
        }

        [LantavoServerStubCommand("last-activity", "asks the clients for the time (UTC) of their last activity")]
        public string RequestLastActivity(string[] args)
        {
            return this.CallClients(client => client.ServiceCallbackRequestLastActivityDateTime().ToString("o"));
        }
    }
}
