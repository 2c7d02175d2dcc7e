namespace De.Lantavo.Client.Common {

    /// <summary> How a client connects to the server. </summary>
    public enum LantavoClientConnectionType {
        /// <summary> Over TCP/IP (net.tcp). </summary>
        TcpIp,

        /// <summary> Over named pipes on the same machine (net.pipe). </summary>
        NamedPipes,

        /// <summary> No server connection (scan only). </summary>
        Standalone
    }
}
