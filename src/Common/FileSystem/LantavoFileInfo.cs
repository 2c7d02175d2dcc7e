namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// A file on the local file system, over <see cref="FileInfo"/>; file-system errors come as the
    /// library's exceptions.
    /// </summary>
    public class LantavoFileInfo : ILantavoFileInfo
    {
        #region Members

        private readonly FileInfo _fileInfo;

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoFileInfo"/> class.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="path"/> is null.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoAccessException">If access is denied.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoPathException">If the path is malformed.</exception>
        public LantavoFileInfo(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => path));
            }

            _fileInfo = LantavoFileSystemCall.Run(path, () => new FileInfo(path));
        }

        internal LantavoFileInfo(FileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Gets 0: a file of the local file system lies in no server mailbox.
        /// </summary>
        public int MailboxId
        {
            get { return 0; }
        }

        /// <inheritdoc />
        public string FullPath
        {
            get { return _fileInfo.FullName; }
        }

        /// <inheritdoc />
        /// <exception cref="De.Lantavo.Exceptions.LantavoIOException">If the file is missing.</exception>
        public long Size
        {
            get { return LantavoFileSystemCall.Run(FullPath, () => _fileInfo.Length); }
        }

        /// <summary>
        /// Gets the time of the last write; null when the file is missing.
        /// </summary>
        public DateTime? TimeStamp
        {
            get { return Exists ? _fileInfo.LastWriteTime : (DateTime?)null; }
        }

        /// <summary>
        /// Gets the fingerprint of the content, made by <see cref="CreateFingerprint"/>.
        /// </summary>
        /// <exception cref="De.Lantavo.Exceptions.LantavoIOException">If the file cannot be read.</exception>
        public string Fingerprint
        {
            get { return LantavoFileSystemCall.Run(FullPath, () => CreateFingerprint(File.ReadAllBytes(FullPath))); }
        }

        /// <inheritdoc />
        public string Name
        {
            get { return _fileInfo.Name; }
        }

        /// <inheritdoc />
        public string DirectoryName
        {
            get { return _fileInfo.DirectoryName; }
        }

        /// <inheritdoc />
        public string Extension
        {
            get { return _fileInfo.Extension; }
        }

        /// <summary>
        /// Gets a value indicating whether the file exists; read anew on each call.
        /// </summary>
        public bool Exists
        {
            get
            {
                _fileInfo.Refresh();
                return _fileInfo.Exists;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Creates the fingerprint of a content: its SHA-256 hash in lower-case hex digits.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns>The fingerprint.</returns>
        public static string CreateFingerprint(byte[] content)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(content).ByteArrayToHexString().ToLowerInvariant();
            }
        }

        #endregion // Methods
    }
}
