using System.ServiceModel.Channels;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// Creates and configures a binding of one type.
    /// </summary>
    /// <typeparam name="TBinding">The binding type.</typeparam>
    public interface ILantavoBindingConfigurator<TBinding> where TBinding : Binding
    {
        /// <summary>
        /// Creates and configures a binding.
        /// </summary>
        /// <param name="setting">The connection setting.</param>
        /// <returns>The configured binding.</returns>
        TBinding CreateAndConfigureBinding(ILantavoClientConnectionSettingReadOnly setting);
    }
}
