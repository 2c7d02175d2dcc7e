namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A counter of the host printer that the server asks the client to reset.
    /// </summary>
    [DataContract]
    public class LantavoHostPrinterResetCounterEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the printer's id.
        /// </summary>
        [DataMember]
        public long PrinterId { get; set; }

        /// <summary>
        /// Gets or sets the name of the counter.
        /// </summary>
        [DataMember]
        public string Counter { get; set; }
    }
}
