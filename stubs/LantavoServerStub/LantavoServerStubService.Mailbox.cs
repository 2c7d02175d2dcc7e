namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.ServiceInterface;

    /// <summary>
    /// The mailboxes: kept in memory, each one a folder below Mailboxes in the data folder. Requests are
    /// answered through the mailbox callbacks after the call has returned.
    /// </summary>
    public partial class LantavoServerStubService
    {
        private readonly object _mailboxLock = new object();

        private readonly Dictionary<int, LantavoMailboxInfo> _mailboxes = new Dictionary<int, LantavoMailboxInfo>();

        /// <summary>The mailboxes that ask for a sign-in, with the address of their sign-in page.</summary>
        private readonly ConcurrentDictionary<int, Uri> _mailboxSignIns = new ConcurrentDictionary<int, Uri>();

        /// <summary>The requests waiting for a sign-in, with the client that sent them.</summary>
        private readonly ConcurrentDictionary<Guid, Tuple<LantavoMailboxRequest, ILantavoServiceCallback>> _requestsWaitingForSignIn = new ConcurrentDictionary<Guid, Tuple<LantavoMailboxRequest, ILantavoServiceCallback>>();

        /// <summary>Gets the mailbox types the stand-in offers.</summary>
        public List<LantavoMailboxType> MailboxModules { get; } = new List<LantavoMailboxType>
        {
            new LantavoMailboxType { Id = 1, Name = "Folder", RequiredFields = LantavoMailboxSetupFields.NamingScheme },
            new LantavoMailboxType { Id = 2, Name = "Archive", RequiredFields = LantavoMailboxSetupFields.None },
        };

        /// <summary>Gets the folder of a mailbox.</summary>
        public string GetMailboxFolder(int mailboxId)
        {
            return Path.Combine(this.DataFolder, "Mailboxes", mailboxId.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public IEnumerable<LantavoMailboxInfo> ServiceGetMailboxes()
        {
            lock (this._mailboxLock)
            {
                return this._mailboxes.Values.OrderBy(x => x.Id).ToList();
            }
        }

        public IEnumerable<LantavoMailboxType> ServiceGetAvailableMailboxModules()
        {
            return this.MailboxModules;
        }

        public LantavoMailboxInfo ServiceCreateMailbox(LantavoMailboxType mailboxType)
        {
            var module = this.MailboxModules.FirstOrDefault(x => x.Id == mailboxType?.Id);
            if (module == null)
            {
                return null;
            }

            var mailbox = new LantavoMailboxInfo(module.Id, module.Name, false, LantavoMailboxGroup.DeviceAccount, null);
            lock (this._mailboxLock)
            {
                mailbox.Id = this._mailboxes.Keys.DefaultIfEmpty(0).Max() + 1;
                Directory.CreateDirectory(this.GetMailboxFolder(mailbox.Id));
                this._mailboxes[mailbox.Id] = mailbox;
            }

            this.Log("mailbox {0} created of type {1}", mailbox.Id, module.Name);
            return mailbox;
        }

        public void ServiceAddUpdateMailboxes(LantavoMailboxInfo[] mailboxes)
        {
            lock (this._mailboxLock)
            {
                foreach (var mailbox in mailboxes ?? new LantavoMailboxInfo[0])
                {
                    if (this._mailboxes.TryGetValue(mailbox.Id, out var existing))
                    {
                        existing.CopyContentFrom(mailbox, false);
                    }
                    else
                    {
                        mailbox.Id = this._mailboxes.Keys.DefaultIfEmpty(0).Max() + 1;
                        this._mailboxes[mailbox.Id] = mailbox;
                    }

                    Directory.CreateDirectory(this.GetMailboxFolder(mailbox.Id));
                    this.Log("mailbox {0} stored: {1}, visible {2}, active {3}", mailbox.Id, mailbox.DisplayName, mailbox.IsVisible, mailbox.IsActive);
                }
            }

            this.ReportMailboxChanges();
        }

        public void ServiceEmptyMailbox(int mailboxId)
        {
            var folder = new DirectoryInfo(this.GetMailboxFolder(mailboxId));
            if (folder.Exists)
            {
                foreach (var entry in folder.GetFileSystemInfos())
                {
                    if (entry is DirectoryInfo directory)
                    {
                        directory.Delete(true);
                    }
                    else
                    {
                        entry.Delete();
                    }
                }
            }

            this.Log("mailbox {0} emptied", mailboxId);
        }

        public void ServiceTransferMailbox(int mailboxId, Guid transferId)
        {
            var callback = GetCallingClient();
            var key = "mailbox-transfer-" + transferId.ToString("N");
            if (this.GetMailbox(mailboxId) != null)
            {
                var zipFile = Path.Combine(this.DataFolder, "Transfers", transferId.ToString("N") + ".zip");
                Directory.CreateDirectory(Path.GetDirectoryName(zipFile));
                ZipFile.CreateFromDirectory(this.GetMailboxFolder(mailboxId), zipFile);
                this.Files[key] = new LantavoServerStubFile(zipFile, File.ReadAllBytes(zipFile));
                File.Delete(zipFile);
                this.Log("mailbox {0} packed for transfer {1}", mailboxId, transferId);
            }

            // The zip file goes out through the file transfer after this call has returned; without one the transfer
            // is reported as canceled.
            Task.Run(() =>
            {
                this.SendFile(callback, transferId, LantavoInteractionCategory.Thumbnail, key, true);
                this.Files.TryRemove(key, out _);
            });
        }

        public void ServiceCustomFilesToMailbox(Guid requestId, LantavoCustomUploadCategory requestedFileType, int mailboxId, string path)
        {
            var callback = GetCallingClient();
            var successful = false;
            try
            {
                var folder = this.GetMailboxFolder(mailboxId);
                if (this.GetMailbox(mailboxId) != null)
                {
                    foreach (var file in Directory.Exists(path) ? Directory.GetFiles(path) : new[] { path })
                    {
                        File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
                    }

                    successful = true;
                }
            }
            catch (IOException ex)
            {
                this.Log("custom files {0} failed: {1}", path, ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                this.Log("custom files {0} failed: {1}", path, ex.Message);
            }

            this.Log("custom files ({0}) {1} to mailbox {2}: {3}", requestedFileType, path, mailboxId, successful);
            Task.Run(() => callback.ServiceCallbackHandleServerFileUpload(requestId, successful));
        }

        public void ServiceMailboxRequest(LantavoMailboxRequest request)
        {
            var callback = GetCallingClient();
            var mailboxId = request.SourceMailboxObject?.MailboxId ?? request.TestPathObject.MailboxId;
            this.Log("mailbox request {0} {1} for mailbox {2} by {3}", request.RequestType, request.RequestId, mailboxId, request.UserEmailAddress ?? "nobody");
            if (this._mailboxSignIns.TryGetValue(mailboxId, out var signInUrl))
            {
                this._requestsWaitingForSignIn[request.RequestId] = Tuple.Create(request, callback);
                Task.Run(() => callback.ServiceCallbackHandleMailboxAuthenticationNeeded(request, signInUrl));
                return;
            }

            Task.Run(() => this.AnswerMailboxRequest(request, mailboxId, callback));
        }

        public void ServiceMailboxAuthentication(LantavoMailboxRequest request, bool canceled)
        {
            this.Log("mailbox sign-in for request {0}: {1}", request.RequestId, canceled ? "canceled" : "completed");
            if (!this._requestsWaitingForSignIn.TryRemove(request.RequestId, out var waiting))
            {
                return;
            }

            var mailboxId = waiting.Item1.SourceMailboxObject?.MailboxId ?? waiting.Item1.TestPathObject.MailboxId;
            if (canceled)
            {
                var error = new LantavoMailboxException(LantavoMailboxExceptionType.AuthenticationNeeded, mailboxId, "The sign-in was canceled.");
                Task.Run(() => waiting.Item2.ServiceCallbackHandleMailboxResponseError(request.RequestId, error));
                return;
            }

            this._mailboxSignIns.TryRemove(mailboxId, out _);
            Task.Run(() => this.AnswerMailboxRequest(waiting.Item1, mailboxId, waiting.Item2));
        }

        public void ServiceDispatchAuthorizationCode(Guid requestId, string authorizationCode)
        {
            this.Log("authorization code for request {0}: {1}", requestId, authorizationCode);
        }

        [LantavoServerStubCommand("mailbox-signin", "<mailbox id> <url>: the mailbox asks for a sign-in on its next request")]
        public string RequireMailboxSignIn(string[] args)
        {
            var mailboxId = int.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture);
            this._mailboxSignIns[mailboxId] = new Uri(args[1]);
            return "mailbox " + mailboxId + " asks for a sign-in";
        }

        [LantavoServerStubCommand("mailboxes", "lists the mailboxes")]
        public string ListMailboxes(string[] args)
        {
            return string.Join(Environment.NewLine, this.ServiceGetMailboxes().Select(x => x.Id + " " + x.DisplayName + " " + this.GetMailboxFolder(x.Id)));
        }

        /// <summary>Gets the callback of the client whose call is running.</summary>
        private static ILantavoServiceCallback GetCallingClient()
        {
            return LantavoServerStubCallbackProxy.Create(OperationContext.Current.GetCallbackChannel<ILantavoServerStubCallback>());
        }

        private LantavoMailboxInfo GetMailbox(int mailboxId)
        {
            lock (this._mailboxLock)
            {
                return this._mailboxes.TryGetValue(mailboxId, out var mailbox) ? mailbox : null;
            }
        }

        private void ReportMailboxChanges()
        {
            Task.Run(() => this.Log("mailboxes changed: {0}", this.CallClients(client => client.OnServiceChanges(LantavoChanges.Mailboxes))));
        }

        private void AnswerMailboxRequest(LantavoMailboxRequest request, int mailboxId, ILantavoServiceCallback callback)
        {
            try
            {
                var mailbox = this.GetMailbox(mailboxId);
                var root = Path.GetFullPath(this.GetMailboxFolder(mailboxId));
                var source = request.SourceMailboxObject?.FullPath;
                var folder = string.IsNullOrEmpty(source) ? root : Path.GetFullPath(source);
                if (mailbox == null || !Directory.Exists(root) || (folder != root && !folder.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal)))
                {
                    throw new DirectoryNotFoundException("Mailbox " + mailboxId + " has no folder " + folder + ".");
                }

                var response = new LantavoMailboxResponse { RequestType = request.RequestType, MailboxId = mailboxId };
                switch (request.RequestType)
                {
                    case LantavoMailboxRequestType.GetRoot:
                        response.MailboxObject = CreateFolderObject(mailbox, root, root);
                        break;
                    case LantavoMailboxRequestType.GetParent:
                        response.MailboxObject = CreateFolderObject(mailbox, root, folder == root ? root : Path.GetDirectoryName(folder));
                        break;
                    case LantavoMailboxRequestType.GetChildren:
                        var directory = new DirectoryInfo(folder);
                        response.MailboxObjects = directory.GetDirectories().Select(x => CreateFolderObject(mailbox, root, x.FullName))
                            .Concat(directory.GetFiles().Select(x => new LantavoMailboxObject(mailboxId, x.FullName, x.Length, GetDisplayPath(mailbox, root, x.FullName), true, false, x.LastWriteTime, x.Name)))
                            .ToList();
                        break;
                    case LantavoMailboxRequestType.TestPath:
                        this.TestPath(mailbox, root, request.TestPathObject, response);
                        break;
                }

                callback.ServiceCallbackHandleMailboxResponseMailboxObjects(request.RequestId, response);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                var type = ex is PathTooLongException ? LantavoMailboxExceptionType.PathTooLong
                    : ex is DirectoryNotFoundException ? LantavoMailboxExceptionType.FolderNotFound
                    : ex is UnauthorizedAccessException ? LantavoMailboxExceptionType.AccessDenied
                    : LantavoMailboxExceptionType.Unknown;
                this.Log("mailbox request {0} failed: {1} {2}", request.RequestId, type, ex.Message);
                callback.ServiceCallbackHandleMailboxResponseError(request.RequestId, new LantavoMailboxException(type, mailboxId, ex.Message));
            }
        }

        /// <summary>
        /// Tests whether the file name is taken in the destination folder; a taken name gives the next
        /// free name by the naming schema, counting from the given counter.
        /// </summary>
        private void TestPath(LantavoMailboxInfo mailbox, string root, LantavoMailboxTestPathObject testPath, LantavoMailboxResponse response)
        {
            var folder = Path.Combine(root, (testPath.FileDestinationFolder ?? string.Empty).TrimStart(LantavoFileInfoBasic.DisplayPathSeparator.ToCharArray()));
            var extension = "." + testPath.OutputFileTypeExtension;
            var path = Path.Combine(folder, testPath.FileName + extension);
            response.NewNamingSchemaCounter = testPath.NamingSchemaCounter;
            if (!File.Exists(path))
            {
                return;
            }

            response.PathExists = true;
            response.OriginalFilePath = GetDisplayPath(mailbox, root, path);
            if (!testPath.DoIncrementFileName)
            {
                return;
            }

            var schema = LantavoMailboxInfo.CheckOrCreateValidNamingSchema(testPath.NamingSchema);
            var counter = string.Equals(schema, testPath.NamingSchema) ? testPath.NamingSchemaCounter : 1;
            string candidate;
            while (true)
            {
                var expanded = LantavoMailboxInfo.ExpandNamingSchema(schema, counter);
                schema = expanded.Item2 ?? schema;
                candidate = Path.Combine(folder, expanded.Item1 + extension);
                if (!File.Exists(candidate))
                {
                    break;
                }

                counter++;
            }

            response.SuggestedUniqueName = GetDisplayPath(mailbox, root, candidate);
            response.NewNamingSchema = schema;
            response.NewNamingSchemaCounter = counter;
        }

        private static LantavoMailboxObject CreateFolderObject(LantavoMailboxInfo mailbox, string root, string folder)
        {
            var isRoot = folder == root;
            return new LantavoMailboxObject(mailbox.Id, folder, 0, GetDisplayPath(mailbox, root, folder), false, isRoot, null, isRoot ? mailbox.DisplayName : Path.GetFileName(folder));
        }

        /// <summary>Gets the path shown to the user: the mailbox name, then the path inside the mailbox.</summary>
        private static string GetDisplayPath(LantavoMailboxInfo mailbox, string root, string path)
        {
            return mailbox.DisplayName + path.Substring(root.Length);
        }
    }
}
