namespace De.Lantavo.Client.Service {
    using System;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// A print set offered to the client; a handler answers by setting <see cref="Accepted"/>.
    /// </summary>
    public class LantavoPrintSetReceiveRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoPrintSetReceiveRequestEventArgs"/> class.
        /// </summary>
        /// <param name="printSet">The offered print set.</param>
        public LantavoPrintSetReceiveRequestEventArgs(LantavoPrintSet printSet)
        {
            this.PrintSet = printSet;
        }

        /// <summary>
        /// Gets the offered print set.
        /// </summary>
        public LantavoPrintSet PrintSet { get; }

        /// <summary>
        /// Gets or sets whether the print set is accepted; null while nobody answered.
        /// </summary>
        public bool? Accepted { get; set; }
    }
}
