namespace De.Lantavo.ServerStub {
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using De.Lantavo.Common;

    /// <summary>
    /// The callback channel of a client, with a raw one-way send for the callbacks.
    /// </summary>
    public interface ILantavoServerStubCallback : ILantavoServiceCallback
    {
        /// <summary>Sends a message to the client.</summary>
        [OperationContract(IsOneWay = true, Action = "*")]
        void SendRequest(Message request);
    }
}
