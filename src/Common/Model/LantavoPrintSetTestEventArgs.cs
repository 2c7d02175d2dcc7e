namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A test object the server offers to the clients of a printer.
    /// </summary>
    [DataContract]
    public class LantavoPrintSetTestEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the printer's id.
        /// </summary>
        [DataMember]
        public long PrinterId { get; set; }
    }
}
