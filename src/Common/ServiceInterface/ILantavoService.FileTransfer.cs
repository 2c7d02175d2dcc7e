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
        /// Asks the server for the files it keeps under the given fingerprints; it offers each through
        /// OnServiceFileTransferOffered.
        /// </summary>
        /// <param name="customId">The id the callbacks carry back; may be null.</param>
        /// <param name="interactionCategory">The category the callbacks carry back.</param>
        /// <param name="fingerprints">The fingerprints of the files.</param>
        /// <param name="reportMissingFiles">true to offer a file the server does not keep as missing; false to skip it.</param>
        [OperationContract(IsOneWay = true)]
        void ServiceRequestFileTransfer(Guid? customId, LantavoInteractionCategory interactionCategory, IEnumerable<string> fingerprints, bool reportMissingFiles);

        /// <summary>
        /// Gets a part of the content of a file the server keeps.
        /// </summary>
        /// <param name="fingerprint">The fingerprint of the file.</param>
        /// <param name="offset">The position of the part.</param>
        /// <param name="count">The size of the part, at most 16000 bytes (the default array quota of the bindings).</param>
        /// <returns>The part, shorter at the end of the file; null for a file the server does not keep.</returns>
        [OperationContract]
        byte[] ServiceGetFileData(string fingerprint, long offset, int count);
    }
}
