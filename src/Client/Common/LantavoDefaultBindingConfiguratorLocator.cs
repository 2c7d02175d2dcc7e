using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// <see cref="ILantavoBindingConfiguratorLocator"/> that holds one configurator per binding type; it starts empty.
    /// </summary>
    public class LantavoDefaultBindingConfiguratorLocator : ILantavoBindingConfiguratorLocator
    {
        /// <summary>
        /// The configurators by binding type.
        /// </summary>
        private readonly Dictionary<Type, object> _configurators = new Dictionary<Type, object>();

        /// <inheritdoc />
        public void Register<TBinding, TConfigurator>()
            where TBinding : Binding
            where TConfigurator : ILantavoBindingConfigurator<TBinding>, new()
        {
            this._configurators[typeof(TBinding)] = new TConfigurator();
        }

        /// <inheritdoc />
        /// <exception cref="KeyNotFoundException">No configurator is registered for <typeparamref name="TBinding"/>.</exception>
        public ILantavoBindingConfigurator<TBinding> GetConfiguratorFor<TBinding>() where TBinding : Binding
        {
            return (ILantavoBindingConfigurator<TBinding>)this._configurators[typeof(TBinding)];
        }
    }
}
