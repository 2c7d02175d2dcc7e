namespace De.Lantavo.Common {
    using System;
    using System.ServiceModel;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// The callbacks for jobs.
    /// </summary>
    public partial interface ILantavoServiceCallback
    {
        /// <summary>
        /// Tells the client what the server detected of a file handed to ServicePrepareJobFile.
        /// </summary>
        /// <param name="jobKey">The key of the job item.</param>
        /// <param name="fileKey">The key of the job file.</param>
        /// <param name="fileDetail">The detail; its file type is Unknown for a file the server cannot read.</param>
        [OperationContract(IsOneWay = true)]
        void OnServiceJobFilePrepared(Guid jobKey, Guid fileKey, LantavoFileDetail fileDetail);
    }
}
