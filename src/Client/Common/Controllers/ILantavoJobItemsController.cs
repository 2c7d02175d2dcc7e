namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Controller for the job items of the client: it builds them, has the server prepare their files and
    /// submits them.
    /// </summary>
    public interface ILantavoJobItemsController
    {
        /// <summary>
        /// Raised when a job item is constructed or removed.
        /// </summary>
        event EventHandler<LantavoJobItemChangedEventArgs> JobItemChanged;

        /// <summary>
        /// Gets the job items by key.
        /// </summary>
        IReadOnlyDictionary<Guid, LantavoJobItem> JobItems { get; }

        /// <summary>
        /// Gets the job templates of the server.
        /// </summary>
        IEnumerable<LantavoJobTemplateSubset> JobTemplateSubsets { get; }

        /// <summary>
        /// Constructs a job item under the key, replacing one with that key, and raises JobItemChanged.
        /// </summary>
        /// <param name="jobKey">The key.</param>
        /// <param name="jobType">The type of the job.</param>
        /// <returns>The job item.</returns>
        LantavoJobItem ConstructNewJobItem(Guid jobKey, LantavoJobTypes jobType);

        /// <summary>
        /// Creates the file infos of local files.
        /// </summary>
        /// <param name="filePaths">The paths.</param>
        /// <returns>The file infos.</returns>
        IEnumerable<ILantavoFileInfoBasic> CreateFileInfosFromFilePaths(IEnumerable<string> filePaths);

        /// <summary>
        /// Adds a job file per file to a job item and sends each to the server for preparation; the task
        /// ends when all are added and sent. Each file then reports its PreparationStatus.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        /// <param name="jobType">Job types the files add to the item; None adds none.</param>
        /// <param name="fileInfos">The files.</param>
        /// <param name="insertIndex">The position of the first new file; null appends.</param>
        /// <returns>The task.</returns>
        Task TriggerAddFilesToJobItemAsync(Guid jobKey, LantavoJobTypes jobType, IEnumerable<ILantavoFileInfoBasic> fileInfos, int? insertIndex);

        /// <summary>
        /// Applies a job template of the server to a job item.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        /// <param name="templateId">The id of the template.</param>
        /// <param name="applyToJobFiles">true to apply the template's file settings to the item's files.</param>
        /// <param name="applyTemplateNameAsTitle">true to make the template's name the job title.</param>
        /// <returns>true if item and template were found.</returns>
        bool ApplyTemplate(Guid jobKey, Guid templateId, bool applyToJobFiles, bool applyTemplateNameAsTitle);

        /// <summary>
        /// Sends a job item to the server; an item the server takes is removed.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        /// <param name="submissionMode">How the server handles the job.</param>
        /// <param name="authenticationToken">The token of the authenticated user, or Guid.Empty.</param>
        /// <returns>The server's answer; false for an unknown key.</returns>
        bool SubmitJobItem(Guid jobKey, LantavoSubmissionMode submissionMode, Guid authenticationToken);

        /// <summary>
        /// Removes a job item and raises JobItemChanged.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        /// <returns>true if it was there.</returns>
        bool RemoveJobItemByKey(Guid jobKey);

        /// <summary>
        /// Server callback: the server detected what a job file holds.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        /// <param name="fileKey">The key of the job file.</param>
        /// <param name="fileDetail">The detail.</param>
        void OnServiceJobFilePrepared(Guid jobKey, Guid fileKey, LantavoFileDetail fileDetail);
    }
}
