namespace De.Lantavo.Common.FileSystem {
    /// <summary>
    /// Creates the objects of the local file system over System.IO.
    /// </summary>
    public class LantavoFileSystemFactory : ILantavoFileSystemFactory
    {
        #region Methods

        /// <inheritdoc />
        /// <exception cref="System.ArgumentNullException">If <paramref name="path"/> is null.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoAccessException">If access is denied.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoPathException">If the path is malformed.</exception>
        public ILantavoFileInfo CreateFileInfo(string path)
        {
            return new LantavoFileInfo(path);
        }

        /// <inheritdoc />
        /// <exception cref="System.ArgumentNullException">If <paramref name="path"/> is null.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoAccessException">If access is denied.</exception>
        /// <exception cref="De.Lantavo.Exceptions.LantavoPathException">If the path is malformed.</exception>
        public ILantavoDirectoryInfo CreateDirectoryInfo(string path)
        {
            return new LantavoDirectoryInfo(path);
        }

        #endregion // Methods
    }
}
