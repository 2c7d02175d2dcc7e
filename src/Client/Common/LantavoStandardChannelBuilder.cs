namespace De.Lantavo.Client.Common {
    using System;
    using System.ServiceModel;
    using De.Lantavo.Common;
    using De.Lantavo.ServiceInterface;

    /// <summary>
    /// Builds the channel factories from the binding of the binding factory and the server host and port of the
    /// connection setting.
    /// </summary>
    public class LantavoStandardChannelBuilder : ILantavoChannelBuilder
    {
        #region Fields

        private readonly ILantavoBindingFactory _bindingFactory;

        private readonly ILantavoServiceCallback _serviceCallback;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoStandardChannelBuilder"/> class.
        /// </summary>
        /// <param name="bindingFactory">The binding factory.</param>
        /// <param name="serviceCallback">The callback instance the server calls.</param>
        public LantavoStandardChannelBuilder(ILantavoBindingFactory bindingFactory, ILantavoServiceCallback serviceCallback)
        {
            this._bindingFactory = bindingFactory ?? throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => bindingFactory));
            this._serviceCallback = serviceCallback ?? throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => serviceCallback));
        }

        #region ILantavoChannelBuilder Members

        /// <inheritdoc />
        public DuplexChannelFactory<ILantavoService> CreateChannelFactory(ILantavoClientConnectionSettingReadOnly connectionSetting)
        {
            var binding = this._bindingFactory.CreateBindingFor(connectionSetting);
            if (binding == null)
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat("No binding for the connection setting '{0}'.", connectionSetting?.DisplayName));
            }

            var address = new UriBuilder(binding.Scheme, connectionSetting.ServerHost, connectionSetting.ServerPort).Uri;
            LantavoTracer.TraceInfo("Channel to {0}", address);
            return new DuplexChannelFactory<ILantavoService>(new InstanceContext(this._serviceCallback), binding, new EndpointAddress(address));
        }

        #endregion
    }
}
