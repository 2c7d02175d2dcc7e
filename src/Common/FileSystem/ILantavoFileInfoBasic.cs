namespace De.Lantavo.Common.FileSystem {
    using System;

    /// <summary>
    /// The basic data of a file or folder: where it lies, its size and time.
    /// </summary>
    public interface ILantavoFileInfoBasic
    {
        /// <summary>
        /// Gets the id of the mailbox the object belongs to; 0 for an object outside any mailbox.
        /// </summary>
        int MailboxId { get; }

        /// <summary>
        /// Gets the full path.
        /// </summary>
        string FullPath { get; }

        /// <summary>
        /// Gets the size in bytes; 0 for a folder.
        /// </summary>
        long Size { get; }

        /// <summary>
        /// Gets the time of the last change; null when unknown, for example for a folder.
        /// </summary>
        DateTime? TimeStamp { get; }

        /// <summary>
        /// Gets the fingerprint of the content, by which the server keeps a file.
        /// </summary>
        string Fingerprint { get; }
    }
}
