namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;
    using System.Xml;
    using De.Lantavo.Common;

    /// <summary>
    /// A client's <see cref="ILantavoServiceCallback"/> for the stand-in. Under Mono the server loses the reply of a
    /// two-way callback made outside an operation (its receive loop takes the reply as a request), so each callback is
    /// sent as a raw one-way request and its reply, which arrives at <see cref="ILantavoServerStubContract.ReceiveReply"/>,
    /// is matched by its message id.
    /// </summary>
    public class LantavoServerStubCallbackProxy : RealProxy
    {
        private const string ContractNamespace = "http://tempuri.org/";

        /// <summary>How long a callback waits for its reply.</summary>
        private static readonly TimeSpan ReplyTimeout = TimeSpan.FromSeconds(30);

        private static readonly ConcurrentDictionary<UniqueId, TaskCompletionSource<MessageBuffer>> PendingReplies = new ConcurrentDictionary<UniqueId, TaskCompletionSource<MessageBuffer>>();

        private readonly ILantavoServerStubCallback _channel;

        private LantavoServerStubCallbackProxy(ILantavoServerStubCallback channel)
            : base(typeof(ILantavoServiceCallback))
        {
            this._channel = channel;
        }

        /// <summary>
        /// Creates the callback of a client from its callback channel.
        /// </summary>
        public static ILantavoServiceCallback Create(ILantavoServerStubCallback channel)
        {
            return (ILantavoServiceCallback)new LantavoServerStubCallbackProxy(channel).GetTransparentProxy();
        }

        /// <summary>
        /// Hands a client's reply to the callback waiting for it.
        /// </summary>
        public static void CompleteReply(Message reply)
        {
            var relatesTo = reply.Headers.RelatesTo;
            if (relatesTo != null && PendingReplies.TryRemove(relatesTo, out var pending))
            {
                pending.SetResult(reply.CreateBufferedCopy(int.MaxValue));
            }
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            try
            {
                return new ReturnMessage(this.Call((MethodInfo)call.MethodBase, call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private object Call(MethodInfo method, object[] args)
        {
            var operation = method.GetCustomAttribute<OperationContractAttribute>();
            var name = operation?.Name ?? method.Name;
            var request = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, operation?.Action ?? ContractNamespace + "ILantavoService/" + name, new ParametersBodyWriter(name, method.GetParameters(), args));
            if (operation?.IsOneWay == true)
            {
                this._channel.SendRequest(request);
                return null;
            }

            var messageId = new UniqueId();
            request.Headers.MessageId = messageId;
            request.Headers.ReplyTo = new EndpointAddress(EndpointAddress.AnonymousUri);
            var pending = new TaskCompletionSource<MessageBuffer>();
            PendingReplies[messageId] = pending;
            this._channel.SendRequest(request);
            if (!pending.Task.Wait(ReplyTimeout))
            {
                PendingReplies.TryRemove(messageId, out _);
                throw new TimeoutException(name + " got no reply.");
            }

            var reply = pending.Task.Result.CreateMessage();
            if (reply.IsFault)
            {
                throw new FaultException(MessageFault.CreateFault(reply, int.MaxValue));
            }

            if (method.ReturnType == typeof(void))
            {
                return null;
            }

            using (var reader = reply.GetReaderAtBodyContents())
            {
                reader.ReadStartElement(name + "Response", ContractNamespace);
                return new DataContractSerializer(method.ReturnType, name + "Result", ContractNamespace).ReadObject(reader);
            }
        }

        private sealed class ParametersBodyWriter : BodyWriter
        {
            private readonly string _name;

            private readonly ParameterInfo[] _parameters;

            private readonly object[] _args;

            public ParametersBodyWriter(string name, ParameterInfo[] parameters, object[] args)
                : base(true)
            {
                this._name = name;
                this._parameters = parameters;
                this._args = args;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(this._name, ContractNamespace);
                for (var index = 0; index < this._parameters.Length; index++)
                {
                    new DataContractSerializer(this._parameters[index].ParameterType, this._parameters[index].Name, ContractNamespace).WriteObject(writer, this._args[index]);
                }

                writer.WriteEndElement();
            }
        }
    }
}
