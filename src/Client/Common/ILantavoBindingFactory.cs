using System.ServiceModel.Channels;

namespace De.Lantavo.Client.Common {

    /// <summary>
    /// Creates the WCF binding for a connection setting.
    /// </summary>
    public interface ILantavoBindingFactory {

        /// <summary>
        /// Creates the binding for a connection setting.
        /// </summary>
        /// <param name="setting">The connection setting.</param>
        /// <returns>The configured binding, or null for a null setting or a connection type without a binding.</returns>
        Binding CreateBindingFor(ILantavoClientConnectionSettingReadOnly setting);
    }
}
