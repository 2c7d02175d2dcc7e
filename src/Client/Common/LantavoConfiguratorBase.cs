using System;

namespace De.Lantavo.Client.Common
{
    /// <summary>
    /// The limits that every binding configurator applies.
    /// </summary>
    public abstract class LantavoConfiguratorBase
    {
        /// <summary>
        /// The size limit of a message and of the buffers, in bytes (64 MiB).
        /// </summary>
        public const int MaxBufferSize = 64 * 1024 * 1024;

        /// <summary>
        /// How long a connection may stay idle before it is closed: one day, so that a client waiting for
        /// server callbacks keeps its channel.
        /// </summary>
        public static readonly TimeSpan ReceiveTimeOut = TimeSpan.FromDays(1);
    }
}
