namespace De.Lantavo.Common.Model {
    using System;

    /// <summary>
    /// The errors a scanner reports; several can be set at once.
    /// </summary>
    [Flags]
    public enum LantavoScannerError
    {
        /// <summary>Scan document jam.</summary>
        ScanDocumentJam = 1 << 0,

        /// <summary>Scan document door opened.</summary>
        ScanDocumentDoorOpened = 1 << 1,

        /// <summary>Scan out of documents.</summary>
        ScanOutOfDocuments = 1 << 2,

        /// <summary>Several documents were fed at once.</summary>
        ScanDocumentMultiFeeded = 1 << 3
    }
}
