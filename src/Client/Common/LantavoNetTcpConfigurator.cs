using System;
using System.ServiceModel;
using De.Lantavo.Common;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// Defines a client binding configuration object for WCF at TCP level.
    /// </summary>
    public class LantavoNetTcpConfigurator : LantavoConfiguratorBase, ILantavoBindingConfigurator<NetTcpBinding>
    {
        /// <summary>
        /// Creates and configures a TCP binding.
        /// </summary>
        /// <param name="setting">The connection setting.</param>
        /// <exception cref="ArgumentNullException">Is thrown if <paramref name="setting"/> is null.</exception>
        /// <returns>The configured binding.</returns>
        [LantavoTraceEntryExit]
        public NetTcpBinding CreateAndConfigureBinding(ILantavoClientConnectionSettingReadOnly setting)
        {
            // As for named pipes: all size limits use MaxBufferSize, and transport security is used
            // only when UseSecuredConnection is set.
            if (setting == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => setting));
            }

            return new NetTcpBinding(setting.UseSecuredConnection ? SecurityMode.Transport : SecurityMode.None)
            {
                MaxReceivedMessageSize = MaxBufferSize,
                MaxBufferSize = MaxBufferSize,
                MaxBufferPoolSize = MaxBufferSize,
                ReceiveTimeout = ReceiveTimeOut
            };
        }
    }
}
