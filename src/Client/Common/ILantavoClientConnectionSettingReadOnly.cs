namespace De.Lantavo.Client.Common {
    using System;

    using De.Lantavo.Service.Interface.Model;

    /// <summary> The read-only view of a connection setting of the client. </summary>
    public interface ILantavoClientConnectionSettingReadOnly {

        /// <summary> Gets the display name, which identifies the setting. </summary>
        string DisplayName { get; }

        /// <summary> Gets the id of the client. </summary>
        Guid ClientId { get; }

        /// <summary> Gets the type of the client. </summary>
        LantavoClientTypes ClientType { get; }

        /// <summary> Gets how the client connects to the server. </summary>
        LantavoClientConnectionType ClientConnectionType { get; }

        /// <summary> Gets the host name of the server. </summary>
        string ServerHost { get; }

        /// <summary> Gets the port of the server. </summary>
        int ServerPort { get; }

        /// <summary> Gets the MAC address of the server. </summary>
        string ServerMacAddress { get; }

        /// <summary> Gets a value indicating whether the connection is secured. </summary>
        bool UseSecuredConnection { get; }

        /// <summary> Gets how local files are handed to the server. </summary>
        LantavoLocalFileTransmissionMode LocalFileTransmissionMode { get; }

        /// <summary> Gets a value indicating whether the client works offline. </summary>
        bool WorkingOffline { get; }
    }
}
