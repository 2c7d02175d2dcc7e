/*
 * Keeps a catalog of job items for later upload and makes sure each job file has a local path to
 * upload from. AddJobForTransfer needs RegisterFileTransferController to have run first. It marks
 * every file with no local copy by its fingerprint with an empty path and asks the transfer
 * controller for those files. The controller then calls back GetDownloadPath, which records a temp
 * path, and InformDownloadFinished, which records the final path and recomputes DownloadPending.
 * GetFilesForUpload reads these paths. DownloadSourceForJobFile runs a separate download keyed by
 * a fresh Guid in _pendingUploads and writes its paths into the job file's FileDetail instead.
 */
using De.Lantavo.Common;
using De.Lantavo.Common.FileSystem;
using De.Lantavo.Common.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace De.Lantavo.Client.Common.Controllers
{
    public class LantavoJobTransferManager : ILantavoJobTransferManager, ILantavoDownloadAcceptor, INotifyPropertyChanged, ILantavoPreviewSourceProvider
    {
        #region fields

        /// <summary>
        /// Used only to check whether a job file's original path exists locally.
        /// </summary>
        private readonly ILantavoFileSystemFactory _fileSystemFactory;

        /// <summary>
        /// Null until RegisterFileTransferController is called; AddJobForTransfer throws while it
        /// is null.
        /// </summary>
        private ILantavoFileTransferController _fileTransferController;

        private bool _downloadPending;

        /// <summary>
        /// Raises PropertyChanged only on an actual change, so setting true twice in a row notifies
        /// once.
        /// </summary>
        public bool DownloadPending
        {
            get { return _downloadPending; }
            set
            {
                if (value != _downloadPending)
                {
                    _downloadPending = value;

                    OnPropertyChanged(DownloadPendingPropertyName);
                }
            }
        }

        /// <summary>
        /// Maps a file fingerprint to the local path of its downloaded copy. An empty string means
        /// the file was requested but has no path yet, and InformDownloadFinished counts that as
        /// pending. Entries are keyed by hash, not by job, so jobs holding the same file share one
        /// entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _backupNonLocalFiles = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Job items by job key; AddJobForTransfer overwrites an existing key.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, LantavoJobItem> _backupJobItemCatalog = new ConcurrentDictionary<Guid, LantavoJobItem>();
        
        /// <summary>
        /// Interaction id to fingerprint, filled by GetDownloadPath so InformDownloadFinished can
        /// tell which file a finished download belongs to.
        /// </summary>
        private ConcurrentDictionary<Guid, string> _activeDownloads = new ConcurrentDictionary<Guid, string>();

        /// <summary>
        /// Maps the upload id made in DownloadSourceForJobFile to its job file, for the
        /// DownloadAndInstall callbacks.
        /// </summary>
        private Dictionary<Guid, LantavoJobFile> _pendingUploads = new Dictionary<Guid, LantavoJobFile>();

        #endregion

        #region construction

        public LantavoJobTransferManager(ILantavoFileSystemFactory fileSystemFactory, ILantavoProviders providers)
        {
            if (fileSystemFactory == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => fileSystemFactory));
            }

            if (providers == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => providers));
            }

            _fileSystemFactory = fileSystemFactory;
            // Registers this instance as the preview source; the transfer controller is registered
            // separately.
            providers.PreviewSourceProvider = this;
        }

        #endregion

        #region public ILantavoJobTransferManager methods

        public void AddJobForTransfer(Guid jobKey, LantavoJobItem jobItem)
        {
            if (jobItem == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => jobItem));
            }

            if (_fileTransferController == null)
            {
                throw new InvalidOperationException("file transfer controller not registered yet");
            }

            // A file counts as non-local when its original path does not exist and it has no
            // download path. For example, of three files where one is missing and has no
            // DownloadFilePath, one fingerprint is selected. The query is deferred, so the
            // existence check runs again each time it is enumerated.
            var fingerPrints = jobItem.JobFiles
                .Where(x => !_fileSystemFactory.CreateFileInfo(x.OriginalFileName).Exists && string.IsNullOrEmpty(x.FileDetail.DownloadFilePath))
                .Select(x => x.FileDetail.HashCode);
           
            // Set before the request goes out, so observers already see the pending state if
            // callbacks arrive during the request.
            // Outstanding downloads of earlier jobs keep it set.
            DownloadPending = fingerPrints.Any() || DownloadPending;
            foreach (var fingerPrint in fingerPrints)
            {
                // Resets each entry to the pending marker, even one that already held a path from
                // an earlier download.
                _backupNonLocalFiles[fingerPrint] = string.Empty;
            }

            // The request is issued even when no fingerprint was selected. The null custom id
            // routes its callbacks into the RequestFileDownload branches below.
            _fileTransferController.RequestFileUpload(null, LantavoInteractionCategory.RequestFileDownload, fingerPrints, true, true);

            jobItem.AdjustOrderIndexes();
            // Stored after the order indexes are adjusted.
            _backupJobItemCatalog[jobKey] = jobItem;
        }

        /// <returns>true if job was found in the catalog otherwise false</returns>
        public bool TryGetJobForBackup(Guid jobKey, out LantavoJobItem jobItem)
        {
            return _backupJobItemCatalog.TryGetValue(jobKey, out jobItem);
        }

        public bool TryRemoveJobFromBackup(Guid jobKey)
        {
            LantavoJobItem jobItem;
            
            var removed = _backupJobItemCatalog.TryRemove(jobKey, out jobItem);
            if (removed)
            {
                // Clears the download entries for each of the removed job's files and deletes
                // their temp copies.
                ClearBackupDownloads(jobItem.JobFiles.Select(x => x.HashCode));
            }

            return removed;
        }

        /// <summary>
        /// Removes each fingerprint's entry. It deletes the file only when a path was recorded and
        /// that file sits directly in the temp directory, so a temp\ab12.pdf copy is deleted while
        /// a final path elsewhere is left alone.
        /// </summary>
        private void ClearBackupDownloads(IEnumerable<string> fingerPrints)
        {
            string backupFilePath;
            string tempPath = LantavoNewTools.GetTempPath();
            foreach (string fingerPrint in fingerPrints)
            {
                if (_backupNonLocalFiles.TryRemove(fingerPrint, out backupFilePath) && !string.IsNullOrEmpty(backupFilePath))
                {
                    if (Path.GetDirectoryName(backupFilePath) == tempPath)
                    {
                        LantavoNewTools.SecureOrNormalDeleteFile(backupFilePath, false); //don't throw errors, can be deleted by windows during power cycle.
                    }
                }
            }
        }

        public void ClearBackupStorage()
        {
            _backupJobItemCatalog.Clear();

            // Keys are copied to a list first because ClearBackupDownloads removes them while
            // iterating; pending entries are cleared too.
            ClearBackupDownloads(_backupNonLocalFiles.Keys.ToList());
        }

        public IEnumerable<KeyValuePair<Guid, LantavoJobItem>> GetAllBackupJobs()
        {
            // Returns a snapshot, so later catalog changes do not affect the caller.
            return _backupJobItemCatalog.ToList();
        }

        /// <summary>
        /// retrieves a list of files to be uploaded to the application host
        /// </summary>
        public IEnumerable<string> GetFilesForUpload(Guid jobKey)
        {
            // An unknown job key yields an empty list.
            var uploadFileList = new List<string>();

            LantavoJobItem jobItem;
            if (_backupJobItemCatalog.TryGetValue(jobKey, out jobItem))
            {
                // Sorted by FileIndex so list positions follow the file order.
                foreach (var jobFile in jobItem.JobFiles.OrderBy(jf=>jf.FileIndex))
                {
                    string pathForUpload = string.Empty;
                    // Priority is the recorded backup path, then DownloadFilePath, then the
                    // original name. An entry that is still pending holds "", so that file
                    // contributes an empty string to the list.
                    if (!_backupNonLocalFiles.TryGetValue(jobFile.HashCode, out pathForUpload))
                    {
                        if (!string.IsNullOrEmpty(jobFile.FileDetail.DownloadFilePath))
                        {
                            pathForUpload = jobFile.FileDetail.DownloadFilePath;
                        }
                        else
                        {
                            pathForUpload = jobFile.OriginalFileName;
                        }

                    }
                    uploadFileList.Add(pathForUpload);
                }
            }

            return uploadFileList;
        }

        public void RegisterFileTransferController(ILantavoFileTransferController fileTransferController)
        {
            // Replaces any earlier controller.
            _fileTransferController = fileTransferController;
        }

        #endregion

        #region event handlers

        /// <summary>
        /// this process wants to downloaded a file, so we have to provide the download path.
        /// </summary>
        public Tuple<string, bool> GetDownloadPath(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, ILantavoFileInfoBasic fileInfoBasic)
        {
            // Only these two categories are handled here; all others go to
            // GetDownloadPathUnhandled.
            switch (interactionCategory)
            {
                case LantavoInteractionCategory.RequestFileDownload:
                case LantavoInteractionCategory.DownloadAndInstall:
                    {
                        // Returns null without tracking the interaction.
                        if (fileInfoBasic == null)
                        {
                            return null;
                        }

                        // TryAdd keeps the first fingerprint if the same interaction id arrives
                        // again.
                        _activeDownloads.TryAdd(interactionId, fileInfoBasic.Fingerprint);

                        // The name is the fingerprint plus the remote file's extension, so "ab12"
                        // with "x/report.pdf" becomes ab12.pdf in the temp directory. Any stale
                        // copy is deleted first; File.Delete does not throw when the file is
                        // absent.
                        var tempFilePath = Path.Combine(LantavoNewTools.GetTempPath(), fileInfoBasic.Fingerprint + Path.GetExtension(fileInfoBasic.FullPath));
                        File.Delete(tempFilePath);

                        if (interactionCategory == LantavoInteractionCategory.RequestFileDownload)
                        {
                            // Replaces the empty marker. The file still counts as pending because
                            // the interaction stays in _activeDownloads until it finishes.
                            _backupNonLocalFiles[fileInfoBasic.Fingerprint] = tempFilePath;
                        }
                        else if (interactionCategory == LantavoInteractionCategory.DownloadAndInstall)
                        {
                            // The custom id is the upload id created in DownloadSourceForJobFile.
                            if (customId != null)
                            {
                                LantavoJobFile jobFile = null;
                                _pendingUploads.TryGetValue(customId.Value, out jobFile);//lookup the job file

                                if (jobFile != null)
                                {
                                    jobFile.FileDetail.DownloadFilePath = tempFilePath;
                                }
                                else
                                {
                                    LantavoTracer.TraceWarning("Can't set download file path, because the job file for the custom id {0} is null.", customId.Value);
                                }
                            }
                            else
                            {
                                LantavoTracer.TraceWarning("Can't set download file path, because the custom id is null.");
                            }
                        }

                        return new Tuple<string, bool>(tempFilePath, false);
                    }

            }
            return this.GetDownloadPathUnhandled(interactionCategory);
        }

        public bool InformDownloadFinished(Guid interactionId, Guid? customId, LantavoInteractionCategory interactionCategory, bool canceled, string finalFilePath)
        {
            switch (interactionCategory)
            {
                case LantavoInteractionCategory.RequestFileDownload:
                case LantavoInteractionCategory.DownloadAndInstall:
                    {
                        if (interactionCategory == LantavoInteractionCategory.RequestFileDownload)
                        {
                            // Throws if GetDownloadPath never registered this interaction id.
                            string fingerprint = GetFingerprint(interactionId);

                            if (finalFilePath != null)
                            {
                                // The final path supersedes the temp path recorded in
                                // GetDownloadPath.
                                _backupNonLocalFiles[fingerprint] = finalFilePath;
                            }

                            if (canceled)
                            {
                                string ignored;
                                // A canceled file loses its entry, so GetFilesForUpload falls back
                                // to DownloadFilePath or the original name.
                                _backupNonLocalFiles.TryRemove(fingerprint, out ignored);
                            }

                            RemoveFromActiveDownloads(interactionId);

                            // Stays true while any entry still has no path or any download is
                            // active. For example, if two files were requested and one has
                            // finished while the other is still "", the value stays true.
                            DownloadPending = _backupNonLocalFiles.Values.Any(x => string.IsNullOrEmpty(x)) || _activeDownloads.Any();
                        }
                        else
                        {
                            if (customId != null)
                            {
                                LantavoJobFile jobFile = null;
                                _pendingUploads.TryGetValue(customId.Value, out jobFile);//lookup the job file
                                // The upload id is used once; it is removed whether or not a job
                                // file was found.
                                _pendingUploads.Remove(customId.Value);

                                if (jobFile != null)
                                {
                                    // A blank final path keeps the temp path set in
                                    // GetDownloadPath.
                                    if (!string.IsNullOrWhiteSpace(finalFilePath))
                                    {
                                        jobFile.FileDetail.DownloadFilePath = finalFilePath;
                                    }
                                    jobFile.FileDetail.DownloadingSourceFile = false;
                                }
                                else
                                {
                                    LantavoTracer.TraceWarning("Can't set final file path, because there is no job file for the custom id {0}", customId.Value);
                                }
                            }
                            else
                            {
                                LantavoTracer.TraceWarning("Can't set final file path, because the custom id is null.");
                            }

                            RemoveFromActiveDownloads(interactionId);
                        }
                        // Returns true for both handled categories; other categories go to
                        // InformDownloadFinishedUnhandled.
                        return true;
                    }

            }
            return this.InformDownloadFinishedUnhandled(interactionCategory);
        }

        public void DownloadSourceForJobFile(LantavoJobFile jobFile)
        {
            if (jobFile == null)
            {
                throw new ArgumentNullException(LantavoNewToolsPortable.GetMemberName(() => jobFile));
            }

            //we need to track the hoc file download separately
            Guid uploadId = Guid.NewGuid();
            // The upload id goes into the dictionary before the request is sent, so the callbacks
            // can find the job file through the custom id.
            _pendingUploads.Add(uploadId, jobFile);
            jobFile.FileDetail.DownloadingSourceFile = true;

            // The request names only this file's hash and passes the upload id as the custom id.
            _fileTransferController.RequestFileUpload(uploadId, LantavoInteractionCategory.DownloadAndInstall, new List<string> { jobFile.FileDetail.HashCode }, true, true);
        }

        private string GetFingerprint(Guid interactionId)
        {
            string fingerprint;
            if (_activeDownloads.TryGetValue(interactionId, out fingerprint))
            {
                return fingerprint;
            }

            throw new InvalidOperationException("Upload Id not found in active downloads.");
        }

        [LantavoTraceEntryExit]
        private void RemoveFromActiveDownloads(Guid interactionId)
        {
            string ignored;
            // Missing ids are ignored.
            _activeDownloads.TryRemove(interactionId, out ignored);
        }

        #endregion

        #region event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region event raisers

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Raise is an extension method on the event handler.
            PropertyChanged.Raise(this, e);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region constant fields

        /// <summary>
        /// The name is computed once from the property expression and used by the DownloadPending
        /// setter.
        /// </summary>
        public static readonly string DownloadPendingPropertyName = LantavoNewToolsPortable.GetMemberName<LantavoJobTransferManager, bool>(x => x.DownloadPending);

        #endregion
    }
}
