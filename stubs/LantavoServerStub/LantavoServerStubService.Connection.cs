namespace De.Lantavo.ServerStub {
    using System;
    using System.ServiceModel;
    using De.Lantavo.Common;

    public partial class LantavoServerStubService
    {
        public void ServiceLogOn(Guid clientId, string programVersion)
        {
            this.Clients[clientId] = LantavoServerStubCallbackProxy.Create(OperationContext.Current.GetCallbackChannel<ILantavoServerStubCallback>());
            this.Log("log on: client {0}, program version {1}", clientId, programVersion);
        }

        public void ServiceLogOff(Guid clientId)
        {
            this.Clients.TryRemove(clientId, out _);
            this.Log("log off: client {0}", clientId);
        }

        [LantavoServerStubCommand("clients", "lists the logged-on clients")]
        public string ListClients(string[] args)
        {
            return this.Clients.Count + " client(s): " + string.Join(", ", this.Clients.Keys);
        }

        [LantavoServerStubCommand("changes", "<Mailboxes>: tells the clients that these data changed")]
        public string ReportChanges(string[] args)
        {
            var changes = (LantavoChanges)Enum.Parse(typeof(LantavoChanges), args[0], true);
            return this.CallClients(client => client.OnServiceChanges(changes));
        }
    }
}
