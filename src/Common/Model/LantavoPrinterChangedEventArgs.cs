namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A printer that the server added or updated.
    /// </summary>
    [DataContract]
    public class LantavoPrinterChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the printer's id.
        /// </summary>
        [DataMember]
        public long PrinterId { get; set; }

        /// <summary>
        /// Gets or sets the printer's name.
        /// </summary>
        [DataMember]
        public string PrinterName { get; set; }
    }
}
