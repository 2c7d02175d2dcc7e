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
            return Directory.CreateDirectory(path);
        }

        #endregion // ILantavoCheckOrCreateDirectory Members
    }
}
