namespace De.Lantavo.Common.Model {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A print job whose processing the server interrupts.
    /// </summary>
    [DataContract]
    public class LantavoPrintJobInterruptedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the print job's id.
        /// </summary>
        [DataMember]
        public long PrintJobId { get; set; }

        /// <summary>
        /// Gets or sets how the job is interrupted.
        /// </summary>
        [DataMember]
        public LantavoPrintJobCancelType CancelType { get; set; }
    }
}
