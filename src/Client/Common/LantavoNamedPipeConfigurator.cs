using System;
using System.ServiceModel;
using De.Lantavo.Common;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// Defines a client binding configuration object for WCF at named pipe level.
    /// </summary>
    public class LantavoNamedPipeConfigurator : LantavoConfiguratorBase, ILantavoBindingConfigurator<NetNamedPipeBinding>
    {
        /// <summary>
        /// Creates and configures a named pipe binding.
        /// </summary>
        /// <param name="setting">The connection setting.</param>
        /// <exception cref="ArgumentNullException">Is thrown if <paramref name="setting"/> is null.</exception>
        /// <returns>The configured binding.</returns>
        [LantavoTraceEntryExit]
        public NetNamedPipeBinding CreateAndConfigureBinding(ILantavoClientConnectionSettingReadOnly setting)
        {
            // All three size limits use MaxBufferSize. In a buffered binding, WCF requires
            // MaxBufferSize to equal MaxReceivedMessageSize. Transport security is used only when
            // UseSecuredConnection is set; otherwise the pipe is unsecured.
            if (setting == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => setting));
            }

            // transport security is default now
            return new NetNamedPipeBinding()
            {
                MaxReceivedMessageSize = MaxBufferSize,
                MaxBufferSize = MaxBufferSize,
                MaxBufferPoolSize = MaxBufferSize,
                ReceiveTimeout = ReceiveTimeOut,
                Security =
                {
                    Mode = setting.UseSecuredConnection ? NetNamedPipeSecurityMode.Transport : NetNamedPipeSecurityMode.None
                }
            };
        }
    }
}
