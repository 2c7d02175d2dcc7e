namespace De.Lantavo.Client.Service {
    using System;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// The server interrupts the processing of a print job.
    /// </summary>
    public class LantavoPrintSetInterruptRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoPrintSetInterruptRequestEventArgs"/> class.
        /// </summary>
        /// <param name="printJobId">The print job's id.</param>
        /// <param name="cancelType">How the job is interrupted.</param>
        public LantavoPrintSetInterruptRequestEventArgs(long printJobId, LantavoPrintJobCancelType cancelType)
        {
            this.PrintJobId = printJobId;
            this.CancelType = cancelType;
        }

        /// <summary>
        /// Gets the print job's id.
        /// </summary>
        public long PrintJobId { get; }

        /// <summary>
        /// Gets how the job is interrupted.
        /// </summary>
        public LantavoPrintJobCancelType CancelType { get; }
    }
}
