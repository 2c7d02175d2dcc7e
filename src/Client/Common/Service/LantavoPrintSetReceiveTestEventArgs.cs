namespace De.Lantavo.Client.Service {
    using System;

    /// <summary>
    /// A test object offered to the client; a handler answers by setting <see cref="Accepted"/>.
    /// </summary>
    public class LantavoPrintSetReceiveTestEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoPrintSetReceiveTestEventArgs"/> class.
        /// </summary>
        /// <param name="printerId">The id of the printer the test object is for.</param>
        public LantavoPrintSetReceiveTestEventArgs(long printerId)
        {
            this.PrinterId = printerId;
        }

        /// <summary>
        /// Gets the id of the printer the test object is for.
        /// </summary>
        public long PrinterId { get; }

        /// <summary>
        /// Gets or sets whether the test object is accepted; null while nobody answered.
        /// </summary>
        public bool? Accepted { get; set; }
    }
}
