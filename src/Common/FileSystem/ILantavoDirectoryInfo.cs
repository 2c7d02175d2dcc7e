namespace De.Lantavo.Common.FileSystem {
    using System.Collections.Generic;

    /// <summary>
    /// A folder on the local file system.
    /// </summary>
    public interface ILantavoDirectoryInfo
    {
        /// <summary>
        /// Gets the folder name; for a root the root itself, e.g. "E:\".
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the full path.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Gets the parent folder; null for a root.
        /// </summary>
        ILantavoDirectoryInfo Parent { get; }

        /// <summary>
        /// Lists the subfolders at once.
        /// </summary>
        /// <returns>The subfolders.</returns>
        IEnumerable<ILantavoDirectoryInfo> GetDirectories();

        /// <summary>
        /// Lists the files at once.
        /// </summary>
        /// <returns>The files.</returns>
        IEnumerable<ILantavoFileInfo> GetFiles();
    }
}
