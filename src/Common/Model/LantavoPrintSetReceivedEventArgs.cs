namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A print set that the server offers to the client.
    /// </summary>
    [DataContract]
    public class LantavoPrintSetReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the offered print set.
        /// </summary>
        [DataMember]
        public LantavoPrintSet PrintSet { get; set; }
    }
}
