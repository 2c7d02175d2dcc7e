namespace De.Lantavo.Common.FileSystem {
    /// <summary>
    /// A file on the local file system.
    /// </summary>
    public interface ILantavoFileInfo : ILantavoFileInfoBasic
    {
        /// <summary>
        /// Gets the file name with its extension.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the full path of the folder holding the file.
        /// </summary>
        string DirectoryName { get; }

        /// <summary>
        /// Gets the extension including the dot, e.g. ".pdf"; empty when there is none.
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// Gets a value indicating whether the file exists.
        /// </summary>
        bool Exists { get; }
    }
}
