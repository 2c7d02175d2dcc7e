namespace De.Lantavo.Common {

    /// <summary>
    /// The kind of interaction a file transfer belongs to; it decides which download acceptor handles it.
    /// </summary>
    public enum LantavoInteractionCategory
    {
        /// <summary>The file of a print job.</summary>
        PrintJob,

        /// <summary>A file the client requested for download.</summary>
        RequestFileDownload,

        /// <summary>An update package to download and install.</summary>
        DownloadAndInstall,

        /// <summary>A page preview.</summary>
        Preview,

        /// <summary>A thumbnail of a mailbox object.</summary>
        Thumbnail
    }
}
