using System.ServiceModel.Channels;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// Finds the configurator registered for a binding type.
    /// </summary>
    public interface ILantavoBindingConfiguratorLocator
    {
        /// <summary>
        /// Registers the configurator for a binding type; a later registration for the same type replaces it.
        /// </summary>
        /// <typeparam name="TBinding">The binding type.</typeparam>
        /// <typeparam name="TConfigurator">The configurator type.</typeparam>
        void Register<TBinding, TConfigurator>()
            where TBinding : Binding
            where TConfigurator : ILantavoBindingConfigurator<TBinding>, new();

        /// <summary>
        /// Gets the configurator registered for a binding type.
        /// </summary>
        /// <typeparam name="TBinding">The binding type.</typeparam>
        /// <returns>The configurator.</returns>
        ILantavoBindingConfigurator<TBinding> GetConfiguratorFor<TBinding>() where TBinding : Binding;
    }
}
