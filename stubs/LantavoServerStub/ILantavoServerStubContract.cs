namespace De.Lantavo.ServerStub {
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using De.Lantavo.ServiceInterface;

    /// <summary>
    /// The contract the stand-in hosts: <see cref="ILantavoService"/> under its own name, plus the raw replies of the
    /// clients to the callbacks (see <see cref="LantavoServerStubCallbackProxy"/>).
    /// </summary>
    [ServiceContract(Name = "ILantavoService", CallbackContract = typeof(ILantavoServerStubCallback))]
    public interface ILantavoServerStubContract : ILantavoService
    {
        /// <summary>Takes every message that no operation takes: the replies of the clients to the callbacks.</summary>
        [OperationContract(IsOneWay = true, Action = "*")]
        void ReceiveReply(Message reply);
    }
}
