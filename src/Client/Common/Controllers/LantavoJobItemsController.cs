namespace De.Lantavo.Client.Common.Controllers {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Builds the job items, has the server prepare their files and submits them. A job file passes
    /// NotPrepared, Uploading, Prepared, Ready and FinishedDetection, so handlers waiting for Prepared, for
    /// Ready and for the end of the detection each see their state; a file the client cannot read or the server
    /// cannot identify is Excluded instead and leaves the item.
    /// </summary>
    public class LantavoJobItemsController : LantavoController, ILantavoJobItemsController, ILantavoJobTemplateSubsetProvider
    {
        #region Fields

        /// <summary>
        /// The size of the parts a file is uploaded in; below the default array quota (16384) of the bindings.
        /// </summary>
        private const int UploadChunkSize = 16000;

        private readonly bool _addPagesSuccessively;

        private readonly ConcurrentDictionary<Guid, LantavoJobItem> _jobItems = new ConcurrentDictionary<Guid, LantavoJobItem>();

        /// <summary>
        /// Serialises the handling of prepared files, so files detected at the same time get their pages once.
        /// </summary>
        private readonly object _preparationLock = new object();

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LantavoJobItemsController"/> class.
        /// </summary>
        /// <param name="communicationContext">The communication context.</param>
        /// <param name="addPagesSuccessively">true to give each file its pages as soon as it is detected; false to give
        /// the files of a job item their pages together, once the last file is detected.</param>
        public LantavoJobItemsController(ILantavoCommunicationContext communicationContext, bool addPagesSuccessively)
            : base(communicationContext)
        {
            _addPagesSuccessively = addPagesSuccessively;
            FinalizeConstructor(null);
        }

        #endregion // Constructor

        #region ILantavoJobItemsController

        /// <inheritdoc />
        public event EventHandler<LantavoJobItemChangedEventArgs> JobItemChanged;

        /// <inheritdoc />
        public IReadOnlyDictionary<Guid, LantavoJobItem> JobItems
        {
            get { return _jobItems; }
        }

        /// <inheritdoc />
        public IEnumerable<LantavoJobTemplateSubset> JobTemplateSubsets
        {
            get { return CommunicationContext.Execute(service => service.ServiceGetJobTemplateSubsets().ToList(), "service.ServiceGetJobTemplateSubsets()"); }
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public LantavoJobItem ConstructNewJobItem(Guid jobKey, LantavoJobTypes jobType)
        {
            var jobItem = new LantavoJobItem(jobKey, jobType);
            _jobItems[jobKey] = jobItem;
            OnJobItemChanged(jobKey);
            return jobItem;
        }

        /// <inheritdoc />
        public IEnumerable<ILantavoFileInfoBasic> CreateFileInfosFromFilePaths(IEnumerable<string> filePaths)
        {
            return filePaths.Select(x => (ILantavoFileInfoBasic)new LantavoFileInfo(x)).ToList();
        }

        /// <inheritdoc />
        public Task TriggerAddFilesToJobItemAsync(Guid jobKey, LantavoJobTypes jobType, IEnumerable<ILantavoFileInfoBasic> fileInfos, int? insertIndex)
        {
            var files = fileInfos.ToList();
            return Task.Run(() => AddFilesToJobItem(jobKey, jobType, files, insertIndex));
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public bool ApplyTemplate(Guid jobKey, Guid templateId, bool applyToJobFiles, bool applyTemplateNameAsTitle)
        {
            LantavoJobItem jobItem;
            var template = JobTemplateSubsets.FirstOrDefault(x => x.Id == templateId);
            if (template == null || !_jobItems.TryGetValue(jobKey, out jobItem))
            {
                LantavoTracer.TraceWarning("Template {0} or job item {1} not found.", templateId, jobKey);
                return false;
            }

            jobItem.TemplateId = template.Id;
            jobItem.SecurePrintingMode = template.SecurePrintingMode;
            if (applyTemplateNameAsTitle)
            {
                jobItem.JobTitle = template.DisplayName;
            }

            if (applyToJobFiles && template.ScalingSetting != null)
            {
                foreach (var jobFile in jobItem.JobFiles.ToList())
                {
                    jobFile.UnitaryScalingSetting.ScaleBy = template.ScalingSetting.ScaleBy;
                    jobFile.UnitaryScalingSetting.Factor = template.ScalingSetting.Factor;
                }
            }

            return true;
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public bool SubmitJobItem(Guid jobKey, LantavoSubmissionMode submissionMode, Guid authenticationToken)
        {
            LantavoJobItem jobItem;
            if (!_jobItems.TryGetValue(jobKey, out jobItem))
            {
                LantavoTracer.TraceWarning("Job item {0} not found.", jobKey);
                return false;
            }

            var accepted = CommunicationContext.Execute(service => service.ServiceSubmitJobItem(jobItem, submissionMode, authenticationToken),
                "service.ServiceSubmitJobItem(jobItem, submissionMode, authenticationToken)");
            if (accepted)
            {
                RemoveJobItemByKey(jobKey);
            }

            return accepted;
        }

        /// <inheritdoc />
        [LantavoTraceEntryExit]
        public bool RemoveJobItemByKey(Guid jobKey)
        {
            LantavoJobItem jobItem;
            if (!_jobItems.TryRemove(jobKey, out jobItem))
            {
                return false;
            }

            OnJobItemChanged(jobKey);
            return true;
        }

        /// <inheritdoc />
        public void OnServiceJobFilePrepared(Guid jobKey, Guid fileKey, LantavoFileDetail fileDetail)
        {
            // The handlers of the status changes call the server, which they cannot do on the thread of a callback
            // (the channel would wait for this callback to end), so the callback returns at once.
            Task.Run(() => HandlePreparedJobFile(jobKey, fileKey, fileDetail));
        }

        #endregion // ILantavoJobItemsController

        #region Methods

        [LantavoTraceEntryExit]
        private void HandlePreparedJobFile(Guid jobKey, Guid fileKey, LantavoFileDetail fileDetail)
        {
            lock (_preparationLock)
            {
                LantavoJobItem jobItem;
                var jobFile = _jobItems.TryGetValue(jobKey, out jobItem) ? jobItem.JobFiles.FirstOrDefault(x => x.FileKey == fileKey) : null;
                if (jobFile == null)
                {
                    LantavoTracer.TraceWarning("The prepared file {0} belongs to no job item {1}.", fileKey, jobKey);
                    return;
                }

                jobFile.FileDetail.HashCode = fileDetail.HashCode;
                jobFile.FileDetail.FileType = fileDetail.FileType;
                jobFile.FileDetail.PageDetails = fileDetail.PageDetails ?? new List<LantavoPageDetail>();
                if (fileDetail.FileType == LantavoFileType.Unknown)
                {
                    ExcludeJobFile(jobItem, jobFile);
                }

                PrepareDetectedFiles(jobItem);
            }
        }

        private void AddFilesToJobItem(Guid jobKey, LantavoJobTypes jobType, List<ILantavoFileInfoBasic> files, int? insertIndex)
        {
            LantavoJobItem jobItem;
            if (!_jobItems.TryGetValue(jobKey, out jobItem))
            {
                throw new InvalidOperationException(LantavoNewToolsPortable.ExceptionFormat("No job item {0}.", jobKey));
            }

            jobItem.JobType |= jobType;
            var jobFiles = files.Select(x => new LantavoJobFile(jobItem, x.FullPath)).ToList();

            // All files are in the item before the first is sent, so no file is prepared while others are still missing.
            int index = insertIndex ?? jobItem.JobFiles.Count;
            foreach (var jobFile in jobFiles)
            {
                jobFile.JobPages.Add(new LantavoJobPage(null));
                jobItem.JobFiles.Insert(index++, jobFile);
            }

            jobItem.AdjustOrderIndexes();
            foreach (var jobFile in jobFiles)
            {
                UploadJobFile(jobItem, jobFile);
            }
        }

        private void UploadJobFile(LantavoJobItem jobItem, LantavoJobFile jobFile)
        {
            byte[] content;
            try
            {
                content = File.ReadAllBytes(jobFile.OriginalFileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                LantavoTracer.TraceException(ex, "Cannot read {0}.", jobFile.OriginalFileName);
                lock (_preparationLock)
                {
                    ExcludeJobFile(jobItem, jobFile);
                    PrepareDetectedFiles(jobItem);
                }

                return;
            }

            jobFile.PreparationStatus = LantavoPreparationStatuses.Uploading;
            for (int offset = 0; offset < content.Length; offset += UploadChunkSize)
            {
                var data = new byte[Math.Min(UploadChunkSize, content.Length - offset)];
                Buffer.BlockCopy(content, offset, data, 0, data.Length);
                CommunicationContext.Execute(service => service.ServiceUploadJobFileData(jobFile.FileKey, data), "service.ServiceUploadJobFileData(jobFile.FileKey, data)");
            }

            CommunicationContext.Execute(service => service.ServicePrepareJobFile(jobItem.JobKey, jobFile.FileKey, jobFile.OriginalFileName),
                "service.ServicePrepareJobFile(jobItem.JobKey, jobFile.FileKey, jobFile.OriginalFileName)");
        }

        /// <summary>
        /// Gives the detected files their pages and makes them Prepared and Ready: each at once when pages are added
        /// successively, else all together once every file of the item is detected. The files of the item move on to
        /// FinishedDetection once all of them are Ready. Runs under the preparation lock.
        /// </summary>
        private void PrepareDetectedFiles(LantavoJobItem jobItem)
        {
            // A file whose detail has arrived has page details (maybe none).
            if (_addPagesSuccessively || jobItem.JobFiles.All(x => x.FileDetail.PageDetails != null))
            {
                var detected = jobItem.JobFiles.Where(x => x.PreparationStatus == LantavoPreparationStatuses.Uploading && x.FileDetail.PageDetails != null).ToList();
                foreach (var detectedFile in detected)
                {
                    // The pages replace the placeholder; a file without valid pages keeps none.
                    detectedFile.JobPages.Clear();
                    foreach (var pageDetail in detectedFile.FileDetail.PageDetails)
                    {
                        detectedFile.JobPages.Add(new LantavoJobPage(pageDetail));
                    }

                    detectedFile.PreparationStatus = LantavoPreparationStatuses.Prepared;
                }

                foreach (var detectedFile in detected)
                {
                    detectedFile.PreparationStatus = LantavoPreparationStatuses.Ready;
                }
            }

            // Only when every file is Ready does the detection of the item end, so the multi-file handlers see all files Ready.
            if (jobItem.JobFiles.All(x => x.PreparationStatus >= LantavoPreparationStatuses.Ready))
            {
                foreach (var readyFile in jobItem.JobFiles.Where(x => x.PreparationStatus == LantavoPreparationStatuses.Ready).ToList())
                {
                    readyFile.PreparationStatus = LantavoPreparationStatuses.FinishedDetection;
                }
            }
        }

        private static void ExcludeJobFile(LantavoJobItem jobItem, LantavoJobFile jobFile)
        {
            LantavoTracer.TraceWarning("{0} is left out of job {1}.", jobFile.OriginalFileName, jobItem.JobKey);
            jobFile.PreparationStatus = LantavoPreparationStatuses.Excluded;
            jobItem.JobFiles.Remove(jobFile);
            jobItem.ExcludedCount++;
        }

        private void OnJobItemChanged(Guid jobKey)
        {
            JobItemChanged.Raise(this, new LantavoJobItemChangedEventArgs(jobKey));
        }

        #endregion // Methods
    }
}
