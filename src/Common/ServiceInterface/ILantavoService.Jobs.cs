namespace De.Lantavo.ServiceInterface {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// The operations for targets, media, job templates and jobs.
    /// </summary>
    public partial interface ILantavoService
    {
        /// <summary>
        /// Gets the targets (printers) of the server.
        /// </summary>
        /// <returns>The targets.</returns>
        [OperationContract]
        IEnumerable<LantavoTarget> ServiceGetTargets();

        /// <summary>
        /// Gets the media of a target with their print modes.
        /// </summary>
        /// <param name="targetId">The id of the target.</param>
        /// <returns>The media; empty for an unknown target.</returns>
        [OperationContract]
        IEnumerable<LantavoMediaInfoSubset> ServiceGetMediaInfoSubsets(long targetId);

        /// <summary>
        /// Gets the job templates of the server.
        /// </summary>
        /// <returns>The templates.</returns>
        [OperationContract]
        IEnumerable<LantavoJobTemplateSubset> ServiceGetJobTemplateSubsets();

        /// <summary>
        /// Appends a part of the content of a job file to what the server received of it.
        /// </summary>
        /// <param name="fileKey">The key of the job file.</param>
        /// <param name="data">The part, at most 16000 bytes (the default array quota of the bindings).</param>
        [OperationContract]
        void ServiceUploadJobFileData(Guid fileKey, byte[] data);

        /// <summary>
        /// Ends the upload of a job file: the server detects its pages from the received content and calls back
        /// OnServiceJobFilePrepared with the detail.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        /// <param name="fileKey">The key of the job file.</param>
        /// <param name="fileName">The path of the file on the client.</param>
        [OperationContract]
        void ServicePrepareJobFile(Guid jobKey, Guid fileKey, string fileName);

        /// <summary>
        /// Submits a job item whose files the server has prepared.
        /// </summary>
        /// <param name="jobItem">The job item.</param>
        /// <param name="submissionMode">How the server handles the job.</param>
        /// <param name="authenticationToken">The token of the authenticated user, or Guid.Empty.</param>
        /// <returns>true if the server took the job.</returns>
        [OperationContract]
        bool ServiceSubmitJobItem(LantavoJobItem jobItem, LantavoSubmissionMode submissionMode, Guid authenticationToken);
    }
}
