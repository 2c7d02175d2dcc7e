namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using De.Lantavo.ServerStub;

    /// <summary>
    /// The stand-in server, started in process on a free loopback port with a fresh data folder, and the clients
    /// created for it. Disposing stops the clients and the server.
    /// </summary>
    public sealed class LantavoServerStubFixture : IDisposable {
        private readonly List<LantavoStubClient> _clients = new List<LantavoStubClient>();

        /// <summary> Creates the fixture; the server is started unless <paramref name="start"/> is false. </summary>
        public LantavoServerStubFixture(bool start = true) {
            this.Port = GetFreePort();
            this.DataFolder = Path.Combine(Path.GetTempPath(), "LantavoStub-" + Guid.NewGuid().ToString("N"));
            if (start) {
                this.Start();
            }
        }

        /// <summary> Gets the port. </summary>
        public int Port { get; }

        /// <summary> Gets the data folder. </summary>
        public string DataFolder { get; }

        /// <summary> Gets what the server printed. </summary>
        public StringWriter Output { get; } = new StringWriter();

        /// <summary> Gets the host; null before <see cref="Start"/>. </summary>
        public LantavoServerStubHost Host { get; private set; }

        /// <summary> Gets the service with its state. </summary>
        public LantavoServerStubService Service => this.Host.Service;

        /// <summary> Starts the server. </summary>
        public void Start() {
            this.Host = new LantavoServerStubHost(this.Port, this.DataFolder, TextWriter.Synchronized(this.Output));
        }

        /// <summary> Creates a client for the server's port (not yet logged on). </summary>
        public LantavoStubClient CreateClient() {
            var client = new LantavoStubClient(this.Port);
            this._clients.Add(client);
            return client;
        }

        /// <summary> Waits until the condition holds, at most 15 s. </summary>
        /// <returns> Whether it holds. </returns>
        public static bool WaitUntil(Func<bool> condition) {
            var end = DateTime.UtcNow.AddSeconds(15);
            while (!condition()) {
                if (DateTime.UtcNow > end) {
                    return false;
                }

                Thread.Sleep(20);
            }

            return true;
        }

        public void Dispose() {
            foreach (var client in this._clients) {
                client.Dispose();
            }

            this.Host?.Dispose();
            if (Directory.Exists(this.DataFolder)) {
                Directory.Delete(this.DataFolder, true);
            }
        }

        private static int GetFreePort() {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
