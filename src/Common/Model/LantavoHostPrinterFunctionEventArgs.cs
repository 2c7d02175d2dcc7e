namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A function of the host printer that the server asks the client to execute.
    /// </summary>
    [DataContract]
    public class LantavoHostPrinterFunctionEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the printer's id.
        /// </summary>
        [DataMember]
        public long PrinterId { get; set; }

        /// <summary>
        /// Gets or sets the name of the function.
        /// </summary>
        [DataMember]
        public string Function { get; set; }
    }
}
