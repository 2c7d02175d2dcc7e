using System.ServiceModel.Channels;

namespace De.Lantavo.Client.Common {
    using System.ServiceModel;
    using De.Lantavo.Common;


    /// <summary>
    /// <see cref="ILantavoBindingFactory"/> implementation for internal usage.
    /// </summary>
    public class LantavoBindingFactory : ILantavoBindingFactory {

        #region ILantavoBindingFactory Properties

        /// <summary>
        /// Gets the binding configurator locator.
        /// </summary>
        private ILantavoBindingConfiguratorLocator BindingConfiguratorLocator { get; set; }

        #endregion

        #region LantavoBindingFactory Members

        /// <summary>
        /// Initializes a new instance of this class with a specific instance of an <see cref="ILantavoBindingConfiguratorLocator"/>.
        /// </summary>
        /// <param name="bindingConfiguratorLocator">The binding configurator locator.</param>
        public LantavoBindingFactory(ILantavoBindingConfiguratorLocator bindingConfiguratorLocator) {
            this.BindingConfiguratorLocator = bindingConfiguratorLocator;
        }

        /// <summary>
        /// Initializes a new instance of this class with a default <see cref="ILantavoBindingConfiguratorLocator"/>.
        /// </summary>
        public LantavoBindingFactory() {
            // Only TCP and named-pipe bindings are registered, so CreateBindingFor can produce
            // nothing else.
            this.BindingConfiguratorLocator = new LantavoDefaultBindingConfiguratorLocator();
            this.BindingConfiguratorLocator.Register<NetTcpBinding, LantavoNetTcpConfigurator>();
            this.BindingConfiguratorLocator.Register<NetNamedPipeBinding, LantavoNamedPipeConfigurator>();
        }

        #endregion

        #region ILantavoBindingFactory Members

        /// <inheritdoc />
        public Binding CreateBindingFor(ILantavoClientConnectionSettingReadOnly setting) {
            
            Binding binding = null;

            if (setting != null) {
                // Offline mode always uses named pipes, whatever ClientConnectionType says.
                if (setting.WorkingOffline) {
                    binding = this.BindingConfiguratorLocator.GetConfiguratorFor<NetNamedPipeBinding>().CreateAndConfigureBinding(setting);
                } else {
                    // Any other connection type leaves binding null, which is traced below.
                    switch (setting.ClientConnectionType) {
                        case LantavoClientConnectionType.TcpIp:
                            binding = this.BindingConfiguratorLocator.GetConfiguratorFor<NetTcpBinding>().CreateAndConfigureBinding(setting);
                            break;
                        case LantavoClientConnectionType.NamedPipes:
                            binding = this.BindingConfiguratorLocator.GetConfiguratorFor<NetNamedPipeBinding>().CreateAndConfigureBinding(setting);
                            break;
                    }
                }

                if (binding == null) {
                    LantavoTracer.TraceError("The client connection type {0} could not be handled (WorkingOffline={1}).", setting.ClientConnectionType, setting.WorkingOffline);
                }
            }

            // Returns null for a null setting (without tracing) or an unhandled connection type;
            // callers must check.
            return binding;
        }

        #endregion
    }
}
