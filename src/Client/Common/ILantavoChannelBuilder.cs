namespace De.Lantavo.Client.Common {
    using System.ServiceModel;
    using De.Lantavo.ServiceInterface;

    /// <summary>
    /// Builds the channel factories to the server.
    /// </summary>
    public interface ILantavoChannelBuilder
    {
        /// <summary>
        /// Creates a channel factory for the server of the given connection setting, with the service callback as the
        /// callback instance.
        /// </summary>
        /// <param name="connectionSetting">The connection setting.</param>
        /// <returns>The channel factory.</returns>
        DuplexChannelFactory<ILantavoService> CreateChannelFactory(ILantavoClientConnectionSettingReadOnly connectionSetting);
    }
}
