namespace De.Lantavo.Client.Common {
    using System;
    using System.Globalization;
    using System.Runtime.Serialization;

    using De.Lantavo.Common;
    using De.Lantavo.Service.Interface.Model;

    /// <summary> A connection setting of the client: which server it connects to, how, and as which client. </summary>
    [DataContract]
    public class LantavoClientConnectionSetting : ILantavoClientConnectionSettingReadOnly {

        #region Constructors

        /// <summary> Initializes a new instance of the <see cref="LantavoClientConnectionSetting"/> class. </summary>
        public LantavoClientConnectionSetting() {
        }

        /// <summary> Initializes a new instance of the <see cref="LantavoClientConnectionSetting"/> class with the values of another setting. </summary>
        /// <param name="source"> The setting whose values are copied. </param>
        public LantavoClientConnectionSetting(ILantavoClientConnectionSettingReadOnly source) {
            this.UpdateFrom(source);
        }

        #endregion // Constructors

        #region ILantavoClientConnectionSettingReadOnly

        /// <inheritdoc />
        [DataMember]
        public string DisplayName { get; set; }

        /// <inheritdoc />
        [DataMember]
        public Guid ClientId { get; set; }

        /// <inheritdoc />
        [DataMember]
        public LantavoClientTypes ClientType { get; set; }

        /// <inheritdoc />
        [DataMember]
        public LantavoClientConnectionType ClientConnectionType { get; set; }

        /// <inheritdoc />
        [DataMember]
        public string ServerHost { get; set; }

        /// <inheritdoc />
        [DataMember]
        public int ServerPort { get; set; }

        /// <inheritdoc />
        [DataMember]
        public string ServerMacAddress { get; set; }

        /// <inheritdoc />
        [DataMember]
        public bool UseSecuredConnection { get; set; }

        /// <inheritdoc />
        [DataMember]
        public LantavoLocalFileTransmissionMode LocalFileTransmissionMode { get; set; }

        /// <inheritdoc />
        [DataMember]
        public bool WorkingOffline { get; set; }

        #endregion // ILantavoClientConnectionSettingReadOnly

        #region Methods

        /// <summary> Compares the values of two settings. </summary>
        /// <param name="first"> The first setting. </param>
        /// <param name="second"> The second setting. </param>
        /// <returns> <see langword="true"/> if both are set and all their values are equal; <see langword="false"/> if one is null. </returns>
        public static bool ValueEquals(ILantavoClientConnectionSettingReadOnly first, ILantavoClientConnectionSettingReadOnly second) {
            if (first == null || second == null) {
                return false;
            }

            return first.DisplayName == second.DisplayName
                   && first.ClientId == second.ClientId
                   && first.ClientType == second.ClientType
                   && first.ClientConnectionType == second.ClientConnectionType
                   && first.ServerHost == second.ServerHost
                   && first.ServerPort == second.ServerPort
                   && first.ServerMacAddress == second.ServerMacAddress
                   && first.UseSecuredConnection == second.UseSecuredConnection
                   && first.LocalFileTransmissionMode == second.LocalFileTransmissionMode
                   && first.WorkingOffline == second.WorkingOffline;
        }

        /// <summary> Copies every value of another setting, the display name included. </summary>
        /// <param name="source"> The setting whose values are copied. </param>
        public void UpdateFrom(ILantavoClientConnectionSettingReadOnly source) {
            if (source == null) {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => source));
            }

            this.DisplayName = source.DisplayName;
            this.ClientId = source.ClientId;
            this.ClientType = source.ClientType;
            this.ClientConnectionType = source.ClientConnectionType;
            this.ServerHost = source.ServerHost;
            this.ServerPort = source.ServerPort;
            this.ServerMacAddress = source.ServerMacAddress;
            this.UseSecuredConnection = source.UseSecuredConnection;
            this.LocalFileTransmissionMode = source.LocalFileTransmissionMode;
            this.WorkingOffline = source.WorkingOffline;
        }

        /// <inheritdoc />
        public override string ToString() {
            return string.Format(CultureInfo.InvariantCulture, "'{0}' ({1} {2}:{3})", this.DisplayName, this.ClientConnectionType, this.ServerHost, this.ServerPort);
        }

        #endregion // Methods
    }
}
