namespace De.Lantavo.Common.FileSystem {
    /// <summary>
    /// Creates the objects of the local file system.
    /// </summary>
    public interface ILantavoFileSystemFactory
    {
        /// <summary>
        /// Creates the file info of a path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The file info.</returns>
        ILantavoFileInfo CreateFileInfo(string path);

        /// <summary>
        /// Creates the folder info of a path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The folder info.</returns>
        ILantavoDirectoryInfo CreateDirectoryInfo(string path);
    }
}
