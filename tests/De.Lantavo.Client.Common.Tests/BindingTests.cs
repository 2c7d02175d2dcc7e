/*
 * Checks that LantavoBindingFactory turns a connection setting into a WCF binding of the right
 * kind. Each binding must carry the shared limits and timeout from LantavoConfiguratorBase and the
 * security mode the setting asks for. The factory gives null, with a traced error only where a
 * connection type can't be handled. The error case is seen through a StringListener added to the
 * process-wide Trace.Listeners and removed in finally, so later tests don't write into it.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Diagnostics;
    using System.ServiceModel;

    using Xunit;

    /// <summary> The binding factory with its default configurators. </summary>
    public class BindingTests {

        /// <summary>
        /// The last row shows that working offline wins over the TCP/IP type: the factory is
        /// expected to give a named pipe binding then.
        /// </summary>
        [Theory]
        [InlineData(LantavoClientConnectionType.TcpIp, false, false, typeof(NetTcpBinding))]
        [InlineData(LantavoClientConnectionType.TcpIp, false, true, typeof(NetTcpBinding))]
        [InlineData(LantavoClientConnectionType.NamedPipes, false, false, typeof(NetNamedPipeBinding))]
        [InlineData(LantavoClientConnectionType.NamedPipes, false, true, typeof(NetNamedPipeBinding))]
        [InlineData(LantavoClientConnectionType.TcpIp, true, false, typeof(NetNamedPipeBinding))]
        public void CreateBindingFor_GivesConfiguredBindingOfTheConnectionType(LantavoClientConnectionType type, bool offline, bool secured, Type expected) {
            var setting = new LantavoClientConnectionSetting { ClientConnectionType = type, WorkingOffline = offline, UseSecuredConnection = secured };

            var binding = new LantavoBindingFactory().CreateBindingFor(setting);

            Assert.IsType(expected, binding);
            Assert.Equal(LantavoConfiguratorBase.ReceiveTimeOut, binding.ReceiveTimeout);
            if (binding is NetTcpBinding tcp) {
                // MaxBufferPoolSize is a long, so the expected value is cast to give both tuples
                // the same element types.
                Assert.Equal((LantavoConfiguratorBase.MaxBufferSize, LantavoConfiguratorBase.MaxBufferSize, (long)LantavoConfiguratorBase.MaxBufferSize), (tcp.MaxBufferSize, tcp.MaxReceivedMessageSize, tcp.MaxBufferPoolSize));
                Assert.Equal(secured ? SecurityMode.Transport : SecurityMode.None, tcp.Security.Mode);
            }
            else {
                var pipe = (NetNamedPipeBinding)binding;
                Assert.Equal((LantavoConfiguratorBase.MaxBufferSize, LantavoConfiguratorBase.MaxBufferSize, (long)LantavoConfiguratorBase.MaxBufferSize), (pipe.MaxBufferSize, pipe.MaxReceivedMessageSize, pipe.MaxBufferPoolSize));
                Assert.Equal(secured ? NetNamedPipeSecurityMode.Transport : NetNamedPipeSecurityMode.None, pipe.Security.Mode);
            }
        }

        [Fact]
        public void CreateBindingFor_NullForNullSetting_NullAndTracedErrorForStandaloneOnline() {
            var factory = new LantavoBindingFactory();
            var listener = new StringListener();
            Trace.Listeners.Add(listener);
            try {
                // A null setting is expected to give null quietly, without the error trace that
                // the Standalone call produces next.
                Assert.Null(factory.CreateBindingFor(null));
                Assert.DoesNotContain("could not be handled", listener.Text);

                Assert.Null(factory.CreateBindingFor(new LantavoClientConnectionSetting { ClientConnectionType = LantavoClientConnectionType.Standalone }));
                Assert.Contains("Error: The client connection type Standalone could not be handled (WorkingOffline=False).", listener.Text);
            }
            finally {
                Trace.Listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Collects everything written through Trace. Write locks because trace output can arrive
        /// from several threads at once.
        /// </summary>
        private class StringListener : TraceListener {
            public string Text { get; private set; } = string.Empty;

            public override void Write(string message) {
                lock (this) { this.Text += message; }
            }

            public override void WriteLine(string message) {
                // WriteLine goes through Write, so the lock covers both.
                this.Write(message + "\n");
            }
        }
    }
}
