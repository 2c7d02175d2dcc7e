namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Generic;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Keeps a backup of sent jobs and fetches their files from the server when they are gone
    /// locally.
    /// </summary>
    public interface ILantavoJobTransferManager
    {
        /// <summary>
        /// Gets a value indicating whether files of backed-up jobs are still being fetched.
        /// </summary>
        bool DownloadPending { get; }

        /// <summary>
        /// Backs up a job and requests the files that are gone locally from the server.
        /// </summary>
        /// <param name="jobKey">The key of the job.</param>
        /// <param name="jobItem">The job item.</param>
        void AddJobForTransfer(Guid jobKey, LantavoJobItem jobItem);

        /// <summary>
        /// Gets a backed-up job.
        /// </summary>
        /// <param name="jobKey">The key of the job.</param>
        /// <param name="jobItem">The job item, or null.</param>
        /// <returns>true if the job is backed up.</returns>
        bool TryGetJobForBackup(Guid jobKey, out LantavoJobItem jobItem);

        /// <summary>
        /// Removes a job from the backup and deletes the files fetched for it.
        /// </summary>
        /// <param name="jobKey">The key of the job.</param>
        /// <returns>true if the job was backed up.</returns>
        bool TryRemoveJobFromBackup(Guid jobKey);

        /// <summary>
        /// Removes all jobs from the backup and deletes the fetched files.
        /// </summary>
        void ClearBackupStorage();

        /// <summary>
        /// Gets all backed-up jobs.
        /// </summary>
        /// <returns>The jobs by key.</returns>
        IEnumerable<KeyValuePair<Guid, LantavoJobItem>> GetAllBackupJobs();

        /// <summary>
        /// Gets the paths to send the files of a backed-up job from, in file order.
        /// </summary>
        /// <param name="jobKey">The key of the job.</param>
        /// <returns>The paths.</returns>
        IEnumerable<string> GetFilesForUpload(Guid jobKey);

        /// <summary>
        /// Registers the controller that fetches files from the server.
        /// </summary>
        /// <param name="fileTransferController">The file transfer controller.</param>
        void RegisterFileTransferController(ILantavoFileTransferController fileTransferController);
    }
}
