namespace De.Lantavo.Client.Common.Controllers {
    using System.IO;

    /// <summary>
    /// Checks a folder and creates it when it is missing.
    /// </summary>
    public class LantavoCheckOrCreateDirectory : ILantavoCheckOrCreateDirectory
    {
        #region ILantavoCheckOrCreateDirectory Members

        /// <inheritdoc />
        public DirectoryInfo CheckOrCreateDirectory(string path)
        {
            var directory = new DirectoryInfo(path);
            if (!directory.Exists)
            {
                directory.Create();
                directory.Refresh();
            }

            return directory;
        }

        #endregion // ILantavoCheckOrCreateDirectory Members
    }
}
