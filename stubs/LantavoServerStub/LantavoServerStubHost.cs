namespace De.Lantavo.ServerStub {
    using System;
    using System.IO;
    using System.ServiceModel;

    /// <summary>
    /// Hosts the stand-in service over net.tcp (security None) on localhost at the given port.
    /// </summary>
    public sealed class LantavoServerStubHost : IDisposable
    {
        private readonly ServiceHost _serviceHost;

        /// <summary>
        /// Creates the service and opens the host.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="dataFolder">The data folder (created when missing).</param>
        /// <param name="output">Where the service prints what it receives.</param>
        public LantavoServerStubHost(int port, string dataFolder, TextWriter output)
        {
            Directory.CreateDirectory(dataFolder);
            this.Service = new LantavoServerStubService(dataFolder, output);
            this.Address = new Uri("net.tcp://localhost:" + port + "/");
            this._serviceHost = new ServiceHost(this.Service, this.Address);
            this._serviceHost.AddServiceEndpoint(typeof(ILantavoServerStubContract), new NetTcpBinding(SecurityMode.None), string.Empty);
            this._serviceHost.Open();
        }

        /// <summary>
        /// Gets the service instance with its state.
        /// </summary>
        public LantavoServerStubService Service { get; }

        /// <summary>
        /// Gets the address the service listens on.
        /// </summary>
        public Uri Address { get; }

        public void Dispose()
        {
            try
            {
                this._serviceHost.Close(TimeSpan.FromSeconds(2));
            }
            catch (Exception)
            {
                this._serviceHost.Abort();
            }
        }
    }
}
