namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// The basic data of a file or folder in a mailbox, as it crosses the wire.
    /// </summary>
    [DataContract]
    [KnownType(typeof(LantavoMailboxObject))]
    public class LantavoFileInfoBasic : ILantavoFileInfoBasic
    {
        #region Members

        /// <summary>
        /// The separator of the paths shown to the user. A name starting with it counts as rooted for
        /// <see cref="Path.Combine(string, string)"/>.
        /// </summary>
        public static readonly string DisplayPathSeparator = Path.DirectorySeparatorChar.ToString();

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoFileInfoBasic"/> class that only names a
        /// mailbox, e.g. to ask for its root.
        /// </summary>
        /// <param name="mailboxId">The mailbox id.</param>
        public LantavoFileInfoBasic(int mailboxId)
            : this(mailboxId, null, 0, null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoFileInfoBasic"/> class.
        /// </summary>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="fullPath">The full path.</param>
        /// <param name="size">The size in bytes.</param>
        /// <param name="timeStamp">The time of the last change.</param>
        /// <param name="displayName">The name shown to the user.</param>
        protected LantavoFileInfoBasic(int mailboxId, string fullPath, long size, DateTime? timeStamp, string displayName)
        {
            MailboxId = mailboxId;
            FullPath = fullPath;
            Size = size;
            TimeStamp = timeStamp;
            DisplayName = displayName;
        }

        #endregion // Constructor

        #region Properties

        /// <inheritdoc />
        [DataMember]
        public int MailboxId { get; private set; }

        /// <inheritdoc />
        [DataMember]
        public string FullPath { get; private set; }

        /// <inheritdoc />
        [DataMember]
        public long Size { get; private set; }

        /// <inheritdoc />
        [DataMember]
        public DateTime? TimeStamp { get; private set; }

        /// <inheritdoc />
        [DataMember]
        public string Fingerprint { get; protected set; }

        /// <summary>
        /// Gets the short name shown to the user.
        /// </summary>
        [DataMember]
        public string DisplayName { get; private set; }

        #endregion // Properties
    }
}
