namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using De.Lantavo.Common.Model;

    public partial class LantavoServerStubService
    {
        /// <summary>Gets the progress (percent) of each print job object.</summary>
        public ConcurrentDictionary<long, double> JobObjectProgress { get; } = new ConcurrentDictionary<long, double>();

        /// <summary>Gets the lists of statuses as they arrived, one per call.</summary>
        public ConcurrentQueue<List<Tuple<long, Tuple<LantavoProcessingStatuses, DateTime?>>>> JobObjectStatusUpdates { get; } = new ConcurrentQueue<List<Tuple<long, Tuple<LantavoProcessingStatuses, DateTime?>>>>();

        /// <summary>Gets the cost tracking data of each print job object.</summary>
        public ConcurrentDictionary<long, LantavoCostTrackingData> JobObjectCostTrackingData { get; } = new ConcurrentDictionary<long, LantavoCostTrackingData>();

        /// <summary>Gets the ids of the printers reported idle, in order.</summary>
        public ConcurrentQueue<long> IdlePrinters { get; } = new ConcurrentQueue<long>();

        public void ServiceUpdateJobObjectProgress(long printObjectId, double progress)
        {
            this.JobObjectProgress[printObjectId] = progress;
            this.Log("progress of job object {0}: {1}%", printObjectId, progress);
        }

        public void ServiceUpdateJobObjectStatus(IEnumerable<Tuple<long, Tuple<LantavoProcessingStatuses, DateTime?>>> statuses)
        {
            var list = statuses.ToList();
            this.JobObjectStatusUpdates.Enqueue(list);
            this.Log("status of {0} job object(s): {1}", list.Count, string.Join(", ", list.Select(x => x.Item1 + " " + x.Item2.Item1 + (x.Item2.Item2.HasValue ? " finished " + x.Item2.Item2.Value.ToString("o") : string.Empty))));
        }

        public void ServiceUpdateJobObjectCostTrackingData(long printObjectId, LantavoCostTrackingData costTrackingData)
        {
            this.JobObjectCostTrackingData[printObjectId] = costTrackingData;
            this.Log("cost tracking data of job object {0}: {1} page(s), {2} m²", printObjectId, costTrackingData?.PageCount, costTrackingData?.PrintedArea);
        }

        public void ServiceNotifyPrinterIdle(long printerId)
        {
            this.IdlePrinters.Enqueue(printerId);
            this.Log("printer {0} is idle", printerId);
        }

        [LantavoServerStubCommand("printset", "<print set id> <name>: offers a print set and prints each client's Accepted")]
        public string OfferPrintSet(string[] args)
        {
            var e = new LantavoPrintSetReceivedEventArgs { PrintSet = new LantavoPrintSet { PrintSetId = ParseLong(args[0]), Name = args[1] } };
            return this.CallClients(client => client.OnServiceSubmitPrintSet(e));
        }

        [LantavoServerStubCommand("printset-test", "<printer id>: offers a test object and prints each client's Accepted")]
        public string OfferTestPrintSet(string[] args)
        {
            var e = new LantavoPrintSetTestEventArgs { PrinterId = ParseLong(args[0]) };
            return this.CallClients(client => client.OnServiceTestSubmitPrintSet(e));
        }

        [LantavoServerStubCommand("interrupt", "<print job id> <Cancel|Abort>: interrupts the processing of a print job")]
        public string InterruptPrintJob(string[] args)
        {
            var e = new LantavoPrintJobInterruptedEventArgs { PrintJobId = ParseLong(args[0]), CancelType = (LantavoPrintJobCancelType)Enum.Parse(typeof(LantavoPrintJobCancelType), args[1], true) };
            return this.CallClients(client => client.OnServiceInterruptPrintJobProcessing(e));
        }
    }
}
