namespace De.Lantavo.ServiceInterface {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using De.Lantavo.Common;

    /// <summary>
    /// The operations for sending files of the server to the client.
    /// </summary>
    public partial interface ILantavoService
    {
        /// <summary>
        /// Asks the server for the files it keeps under the given fingerprints; each comes back through
        /// OnServiceFileTransferStarted, OnServiceFileTransferData and OnServiceFileTransferFinished. One-way, so the
        /// callbacks never meet a client waiting for the answer of this call.
        /// </summary>
        /// <param name="customId">The id the callbacks carry back; may be null.</param>
        /// <param name="interactionCategory">The category the callbacks carry back.</param>
        /// <param name="fingerprints">The fingerprints of the files.</param>
        /// <param name="reportMissingFiles">true to report a file the server does not keep as a canceled transfer; false to skip it.</param>
        [OperationContract(IsOneWay = true)]
        void ServiceRequestFileTransfer(Guid? customId, LantavoInteractionCategory interactionCategory, IEnumerable<string> fingerprints, bool reportMissingFiles);
    }
}
