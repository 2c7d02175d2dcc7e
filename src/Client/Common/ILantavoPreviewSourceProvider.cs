namespace De.Lantavo.Client.Common {
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Fetches the source file of a job file from the server, for previews made on the client.
    /// </summary>
    public interface ILantavoPreviewSourceProvider
    {
        /// <summary>
        /// Fetches the source file of a job file; its detail reports the download through
        /// DownloadingSourceFile and DownloadFilePath.
        /// </summary>
        /// <param name="jobFile">The job file.</param>
        void DownloadSourceForJobFile(LantavoJobFile jobFile);
    }
}
