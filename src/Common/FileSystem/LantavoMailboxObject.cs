namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// A file or folder in a mailbox, as the mailbox module or the server lists it.
    /// </summary>
    [DataContract]
    public class LantavoMailboxObject : LantavoFileInfoBasic
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoMailboxObject"/> class.
        /// </summary>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="fullPath">The path in the mailbox's storage.</param>
        /// <param name="size">The size in bytes; 0 for a folder.</param>
        /// <param name="displayFullPath">The path shown to the user.</param>
        /// <param name="isFile">True for a file, false for a folder.</param>
        /// <param name="isRoot">True for the mailbox's root.</param>
        /// <param name="timeStamp">The time of the last change; null for a folder.</param>
        /// <param name="displayName">The short name shown to the user.</param>
        public LantavoMailboxObject(int mailboxId, string fullPath, long size, string displayFullPath, bool isFile, bool isRoot, DateTime? timeStamp, string displayName)
            : base(mailboxId, fullPath, size, timeStamp, displayName)
        {
            DisplayFullPath = displayFullPath;
            IsFile = isFile;
            IsRoot = isRoot;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets the path shown to the user.
        /// </summary>
        [DataMember]
        public string DisplayFullPath { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the object is a file.
        /// </summary>
        [DataMember]
        public bool IsFile { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the object is the mailbox's root.
        /// </summary>
        [DataMember]
        public bool IsRoot { get; private set; }

        #endregion // Properties
    }
}
