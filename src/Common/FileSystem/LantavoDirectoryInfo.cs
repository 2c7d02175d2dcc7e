namespace De.Lantavo.Common.FileSystem {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// A folder on the local file system, over <see cref="DirectoryInfo"/>; file-system errors come as
    /// the library's exceptions.
    /// </summary>
    public class LantavoDirectoryInfo : ILantavoDirectoryInfo
    {
        #region Members

        private readonly DirectoryInfo _directoryInfo;

        #endregion // Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoDirectoryInfo"/> class.
        /// </summary>
        /// <param name="path">The path of the folder.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="path"/> is null.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoAccessException">If access is denied.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoPathException">If the path is empty or malformed.</exception>
        public LantavoDirectoryInfo(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => path));
            }

            _directoryInfo = LantavoFileSystemCall.Run(path, () => new DirectoryInfo(path));
        }

        private LantavoDirectoryInfo(DirectoryInfo directoryInfo)
        {
            _directoryInfo = directoryInfo;
        }

        #endregion // Constructor

        #region Properties

        /// <inheritdoc />
        public string Name
        {
            get { return _directoryInfo.Name; }
        }

        /// <inheritdoc />
        public string FullName
        {
            get { return _directoryInfo.FullName; }
        }

        /// <inheritdoc />
        public ILantavoDirectoryInfo Parent
        {
            get
            {
                var parent = _directoryInfo.Parent;
                return parent == null ? null : new LantavoDirectoryInfo(parent);
            }
        }

        #endregion // Properties

        #region Methods

        /// <inheritdoc />
        /// <exception cref="De.Lantavo.Exceptions.LantavoAccessException">If the folder can't be opened.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoIOException">If the folder is missing.</exception>
        public IEnumerable<ILantavoDirectoryInfo> GetDirectories()
        {
            return LantavoFileSystemCall.Run(FullName, () => _directoryInfo.GetDirectories())
                .Select(x => (ILantavoDirectoryInfo)new LantavoDirectoryInfo(x)).ToArray();
        }

        /// <inheritdoc />
        /// <exception cref="De.Lantavo.Exceptions.LantavoAccessException">If the folder can't be opened.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoIOException">If the folder is missing.</exception>
        public IEnumerable<ILantavoFileInfo> GetFiles()
        {
            return LantavoFileSystemCall.Run(FullName, () => _directoryInfo.GetFiles())
                .Select(x => (ILantavoFileInfo)new LantavoFileInfo(x)).ToArray();
        }

        #endregion // Methods
    }
}
