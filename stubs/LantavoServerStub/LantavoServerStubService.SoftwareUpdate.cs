namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using De.Lantavo.Common;

    public partial class LantavoServerStubService
    {
        /// <summary>Gets the statuses of the offered update packages as the clients reported them, in order.</summary>
        public ConcurrentQueue<Tuple<Guid, LantavoUpdatePackageStatus>> UpdateStatuses { get; } = new ConcurrentQueue<Tuple<Guid, LantavoUpdatePackageStatus>>();

        public void ServiceUpdateVerified(Guid updateId, LantavoUpdatePackageStatus verifyStatus)
        {
            this.UpdateStatuses.Enqueue(Tuple.Create(updateId, verifyStatus));
            this.Log("update {0}: verified {1}, version {2}, descriptions [{3}], localization keys [{4}]", updateId, verifyStatus?.Verified, verifyStatus?.VersionNumber,
                string.Join("; ", verifyStatus?.ExtendedVersionDescriptions ?? Enumerable.Empty<string>()),
                string.Join("; ", verifyStatus?.ExtendedVersionDescriptionLocalizationKeys ?? Enumerable.Empty<string>()));
        }

        [LantavoServerStubCommand("update-verify", "<package path>: offers an update package under a new update id; the status comes back as a line \"update <id>: verified ...\"")]
        public string OfferUpdatePackage(string[] args)
        {
            var updateId = Guid.NewGuid();
            var path = string.Join(" ", args);
            return "update " + updateId + " offered: " + this.CallClients(client => client.ServiceCallbackVerifyUpdate(updateId, path));
        }

        [LantavoServerStubCommand("update-trigger", "<update id>: triggers the update of a package a client reported verified")]
        public string TriggerUpdate(string[] args)
        {
            var updateId = Guid.Parse(args[0]);
            if (!this.UpdateStatuses.Any(x => x.Item1 == updateId && x.Item2 != null && x.Item2.Verified))
            {
                return "update " + updateId + " is not verified";
            }

            return this.CallClients(client => client.ServiceCallbackTriggerUpdate(updateId));
        }

        [LantavoServerStubCommand("shutdown", "asks the clients to shut their system down and restart it")]
        public string TriggerShutdown(string[] args)
        {
            return this.CallClients(client => client.ServiceCallbackTriggerShutdown());
        }
    }
}
