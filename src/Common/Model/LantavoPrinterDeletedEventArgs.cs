namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A printer that the server deleted.
    /// </summary>
    [DataContract]
    public class LantavoPrinterDeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the printer's id.
        /// </summary>
        [DataMember]
        public long PrinterId { get; set; }
    }
}
