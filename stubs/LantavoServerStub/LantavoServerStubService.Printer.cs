namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Globalization;
    using System.Linq;
    using De.Lantavo.Common.Model;

    public partial class LantavoServerStubService
    {
        /// <summary>Gets the last state each printer reported, by printer id.</summary>
        public ConcurrentDictionary<long, LantavoPrinterStateInfo> PrinterStates { get; } = new ConcurrentDictionary<long, LantavoPrinterStateInfo>();

        public void ServiceUpdatePrinterStateInfo(LantavoPrinterStateInfo printerState, long printerId)
        {
            this.PrinterStates[printerId] = printerState;
            this.Log("printer state of {0}: activities {1}, errors {2}, warnings {3}", printerId, printerState?.Activities, printerState?.Errors, printerState?.Warnings);
        }

        [LantavoServerStubCommand("printer-added", "<printer id> <name>: a printer was added")]
        public string PrinterAdded(string[] args)
        {
            var e = new LantavoPrinterChangedEventArgs { PrinterId = ParseLong(args[0]), PrinterName = args[1] };
            return this.CallClients(client => client.OnServiceAddPrinter(e));
        }

        [LantavoServerStubCommand("printer-updated", "<printer id> <name>: a printer was updated")]
        public string PrinterUpdated(string[] args)
        {
            var e = new LantavoPrinterChangedEventArgs { PrinterId = ParseLong(args[0]), PrinterName = args[1] };
            return this.CallClients(client => client.OnServiceUpdatePrinter(e));
        }

        [LantavoServerStubCommand("printer-deleted", "<printer id>: a printer was deleted")]
        public string PrinterDeleted(string[] args)
        {
            var e = new LantavoPrinterDeletedEventArgs { PrinterId = ParseLong(args[0]) };
            return this.CallClients(client => client.OnServiceDeletePrinter(e));
        }

        [LantavoServerStubCommand("host-function", "<printer id> <function>: asks the clients to execute a host printer function")]
        public string HostPrinterFunction(string[] args)
        {
            var e = new LantavoHostPrinterFunctionEventArgs { PrinterId = ParseLong(args[0]), Function = args[1] };
            return this.CallClients(client => client.OnServiceExecuteHostPrinterFunction(e));
        }

        [LantavoServerStubCommand("reset-counter", "<printer id> <counter>: asks the clients to reset a host printer counter")]
        public string HostPrinterResetCounter(string[] args)
        {
            var e = new LantavoHostPrinterResetCounterEventArgs { PrinterId = ParseLong(args[0]), Counter = args[1] };
            return this.CallClients(client => client.OnServiceExecuteHostPrinterResetCounter(e));
        }

        [LantavoServerStubCommand("printer-states", "prints the printer states the clients sent")]
        public string ListPrinterStates(string[] args)
        {
            return this.PrinterStates.Count + " printer state(s)" + string.Concat(this.PrinterStates.Select(
                x => string.Format(CultureInfo.InvariantCulture, "{0}printer {1}: activities {2}, errors {3}, warnings {4}", Environment.NewLine, x.Key, x.Value?.Activities, x.Value?.Errors, x.Value?.Warnings)));
        }

        private static long ParseLong(string text)
        {
            return long.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
