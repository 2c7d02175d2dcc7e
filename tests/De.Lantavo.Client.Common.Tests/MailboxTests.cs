/*
 * Drives LantavoMailboxController against the server fixture. The constructor logs a client on
 * with this controller as its mailbox handler and as part of its file transfer handler, then waits
 * until the server's two mailbox modules have arrived. Tests create mailboxes through the
 * controller, seed their server folders with files, and wait for the asynchronous answers to reach
 * the lists, helpers, callbacks or events. The shared user accounting controller lets a test
 * change the user the controller sees. The SignInMailboxController subclass records sign-in
 * requests, so a test can finish or cancel them itself.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using Xunit;

    /// <summary>
    /// Mailboxes: LantavoMailboxController against the stand-in server.
    /// </summary>
    public sealed class MailboxTests : IDisposable
    {
        /// <summary>
        /// Each test instance owns its own server, and Dispose tears it down, so mailboxes and
        /// folders don't carry over between tests.
        /// </summary>
        private readonly LantavoServerStubFixture _server = new LantavoServerStubFixture();
        private readonly LantavoMailboxController _controller;
        /// <summary>
        /// Passed to the controller as its authentication provider; tests set or reset its
        /// Authentication to change the user the controller sees.
        /// </summary>
        private readonly LantavoUserAccountingController _userAccounting = new LantavoUserAccountingController();

        public MailboxTests()
        {
            var client = _server.CreateClient();
            _controller = CreateController(client);
            // The file transfer controller is built around this mailbox controller, and both are
            // registered before LogOn, so the first answers after log-on already find their
            // handlers.
            client.SetHandlers(fileTransferController: new LantavoFileTransferController(client.CommunicationContext, null, _controller, null), mailboxController: _controller);
            client.LogOn();
            // The setup fails at once if the Folder and Archive modules never arrive.
            Assert.True(LantavoServerStubFixture.WaitUntil(() => _controller.AvailableMailboxModules.Count == 2));
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private static bool WaitUntil(Func<bool> condition)
        {
            return LantavoServerStubFixture.WaitUntil(condition);
        }

        /// <summary>Creates a mailbox through the controller, stored on the server with a name.</summary>
        private LantavoMailboxInfo CreateMailbox(string name, params string[] entries)
        {
            // The first module is Folder, whose new mailboxes get the scan### schema. The name is
            // set before AddOrUpdateListEntry so the server stores it under that name.
            var mailbox = _controller.CreateNewMailbox(_controller.AvailableMailboxModules.First());
            mailbox.DisplayName = name;
            _controller.AddOrUpdateListEntry(mailbox);
            var folder = _server.Service.GetMailboxFolder(mailbox.Id);
            foreach (var entry in entries)
            {
                var path = Path.Combine(folder, entry);
                // A trailing slash marks an entry as a folder. Any other entry becomes a file
                // whose content is its own name, so a nested entry such as sub2/inner.pdf needs
                // its folder listed earlier.
                if (entry.EndsWith("/", StringComparison.Ordinal))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    File.WriteAllText(path, entry);
                }
            }

            return mailbox;
        }

        private LantavoMailboxController CreateController(LantavoStubClient client)
        {
            // Always the recording subclass, so tests can cast to it to read SignIns.
            return new SignInMailboxController(client, _userAccounting);
        }

        [Fact]
        public void MailboxListsFollowTheServer()
        {
            // Module order follows the server: Folder first, Archive second.
            Assert.Equal(new[] { "Folder", "Archive" }, _controller.AvailableMailboxModules.Select(x => x.Name));

            var mailbox = _controller.CreateNewMailbox(_controller.AvailableMailboxModules[0]);
            Assert.Equal("New mailbox", mailbox.DisplayName);
            Assert.Equal("scan###", mailbox.NamingSchema);
            // A new mailbox appears in AvailableMailboxes at once, as the same instance.
            Assert.Same(mailbox, _controller.AvailableMailboxes.Single());

            var hidden = _controller.CreateNewMailbox(_controller.AvailableMailboxModules[1]);
            // A mailbox of the Archive module gets no naming schema.
            Assert.Null(hidden.NamingSchema);
            hidden.IsVisible = false;
            mailbox.DisplayName = "Scans";
            _controller.AddOrUpdateListEntry(hidden);
            _controller.AddOrUpdateListEntry(mailbox);
            // The server lists Scans first, although the hidden mailbox was stored first; the
            // hidden one keeps the default name.
            Assert.Equal(new[] { "Scans", "New mailbox" }, _server.Service.ServiceGetMailboxes().Select(x => x.DisplayName));

            // A mailbox added and one renamed on the server reach the lists, in order and as the same instances.
            var serverMailboxes = _server.Service.ServiceGetMailboxes().ToList();
            serverMailboxes[0].DisplayName = "Archive";
            var added = new LantavoMailboxInfo(1, "Letters", false, LantavoMailboxGroup.DeviceAccount, "letter###") { IsActive = true };
            _server.Service.ServiceAddUpdateMailboxes(new[] { serverMailboxes[0], added });
            // The server renames its copy to Archive and adds Letters with Id 1. The wait on
            // mailbox.DisplayName checks that the controller updates its own object in place
            // rather than replacing it.
            Assert.True(WaitUntil(() => _controller.AllMailboxes.Count == 3 && mailbox.DisplayName == "Archive"));
            Assert.Equal(new[] { "Archive", "Letters", "New mailbox" }, _controller.AllMailboxes.Select(x => x.DisplayName));
            // AllMailboxes still holds the hidden mailbox, while AvailableMailboxes leaves it out.
            Assert.Equal(new[] { "Archive", "Letters" }, _controller.AvailableMailboxes.Select(x => x.DisplayName));
            Assert.Contains(mailbox, _controller.AvailableMailboxes);

            var folder = _server.Service.GetMailboxFolder(mailbox.Id);
            File.WriteAllText(Path.Combine(folder, "old.pdf"), "old");
            // The assert right after the call, with no wait, means the folder is already empty
            // when EmptyMailbox returns.
            _controller.EmptyMailbox(mailbox.Id);
            Assert.Empty(Directory.GetFileSystemEntries(folder));

            var upload = Path.Combine(_server.DataFolder, "upload.pdf");
            File.WriteAllText(upload, "upload");
            var finished = new List<LantavoServerFileUploadFinishedEventArgs>();
            // The handler is attached before the upload starts, so the finished event can't be
            // missed.
            _controller.ServerFileUploadFinished += (sender, e) => finished.Add(e);
            var requestId = Guid.NewGuid();
            // The request id comes back in the event args, which is how a caller matches an answer
            // to its request.
            _controller.CustomFilesToMailbox(requestId, LantavoCustomUploadCategory.Document, mailbox.Id, upload);
            Assert.True(WaitUntil(() => finished.Count == 1));
            Assert.Equal(requestId, finished[0].RequestId);
            Assert.True(finished[0].Success);
            Assert.True(File.Exists(Path.Combine(folder, "upload.pdf")));

            // The transfer replaces a file at the target with the mailbox as one zip file.
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "sub", "b.pdf"), "b");
            var target = Path.Combine(_server.DataFolder, "scans.zip");
            File.WriteAllText(target, "old");
            _controller.TransferMailbox(mailbox.Id, new LantavoFileInfo(target));
            // The wait needs both conditions: no .partial file left beside the target, and the old
            // content replaced.
            Assert.True(WaitUntil(() => !File.Exists(target + ".partial") && File.ReadAllText(target) != "old"));
            using (var zip = ZipFile.OpenRead(target))
            {
                // Entry names are relative to the mailbox folder, with backslashes normalized.
                // upload.pdf remains from the earlier upload, and sub/b.pdf keeps its subfolder.
                Assert.Equal(new[] { "sub/b.pdf", "upload.pdf" }, zip.Entries.Select(x => x.FullName.Replace('\\', '/')).OrderBy(x => x));
            }
        }

        [Fact]
        public void ServerMailboxIsBrowsed()
        {
            // The names check the ordering: folders come before files, and numeric parts compare
            // as numbers, so sub2 precedes sub10 and a2 precedes a10.
            var mailbox = CreateMailbox("Scans", "sub10/", "sub2/", "b.pdf", "a10.pdf", "a2.pdf", "sub2/inner.pdf");
            var key = Guid.NewGuid();
            // Helpers are keyed by a Guid, so each view keeps its own current directory and
            // children.
            var helper = _controller.GetMailboxHelper(key);

            _controller.SetCurrentDirectoryToRoot(key, mailbox);
            var expected = new[] { "sub2", "sub10", "a2.pdf", "a10.pdf", "b.pdf" };
            Assert.True(WaitUntil(() => helper.Children.Select(x => x.DisplayName).SequenceEqual(expected)));
            Assert.True(helper.CurrentDirectory.IsRoot);

            var sub2 = helper.Children[0];
            _controller.SetCurrentDirectory(key, sub2);
            Assert.True(WaitUntil(() => helper.Children.Count == 1 && helper.Children[0].DisplayName == "inner.pdf"));
            Assert.Same(sub2, helper.CurrentDirectory);
            // A successful listing sets the mailbox's state to Connected.
            Assert.True(WaitUntil(() => mailbox.LastValidState == LantavoMailboxConnectionStatus.Connected));

            _controller.SetCurrentDirectoryToParent(key, sub2);
            // Going to the parent of sub2 leads back to the root with all five entries.
            Assert.True(WaitUntil(() => helper.Children.Count == 5 && helper.CurrentDirectory.IsRoot));

            IEnumerable<LantavoMailboxObject> root = null;
            IEnumerable<LantavoMailboxObject> children = null;
            // The callback API answers with either objects or an error. The root comes back as a
            // single object, whose children are then requested.
            _controller.GetRootObjectForMailboxRoot(mailbox.Id, (objects, error) => root = objects);
            Assert.True(WaitUntil(() => root != null));
            _controller.GetChildrenForMailboxObject(root.Single(), (objects, error) => children = objects);
            Assert.True(WaitUntil(() => children != null));
            // Both sides are sorted, because this API's order isn't what is checked here.
            Assert.Equal(expected.OrderBy(x => x), children.Select(x => x.DisplayName).OrderBy(x => x));

            // A folder the server can't find marks the mailbox as not connected, and the file picker gets the error.
            var gone = new LantavoMailboxObject(mailbox.Id, Path.Combine(_server.Service.GetMailboxFolder(mailbox.Id), "gone"), 0, "gone", false, false, null, "gone");
            _controller.SetCurrentDirectory(key, gone);
            Assert.True(WaitUntil(() => mailbox.LastValidState == LantavoMailboxConnectionStatus.NotConnected));
            LantavoMailboxException failure = null;
            _controller.GetChildrenForMailboxObject(gone, (objects, error) => failure = error);
            Assert.True(WaitUntil(() => failure != null));
            // The error carries both its kind and the mailbox, so a picker can tell which mailbox
            // lost its folder.
            Assert.Equal(LantavoMailboxExceptionType.FolderNotFound, failure.ExceptionType);
            Assert.Equal(mailbox.Id, failure.MailboxId);
        }

        [Fact]
        public void SignInOfAMailboxReachesTheServer()
        {
            var mailbox = CreateMailbox("Cloud", "file.pdf");
            var controller = (SignInMailboxController)_controller;
            var key = Guid.NewGuid();
            var helper = _controller.GetMailboxHelper(key);
            // The command makes the server demand a sign-in at the given URL for this mailbox's
            // next request.
            _server.Service.ExecuteCommand("mailbox-signin " + mailbox.Id + " http://localhost/signin");

            // Canceled: the request fails and the helper's wait for the sign-in ends.
            _controller.SetCurrentDirectoryToRoot(key, mailbox);
            Assert.True(WaitUntil(() => controller.SignIns.Count == 1));
            // The recorded URL is the one the server command named.
            Assert.Equal(new Uri("http://localhost/signin"), controller.SignIns[0].Item2);
            // Passing true for the recorded request id ends the sign-in as canceled, which the
            // helper then reports through AuthenticationCanceled.
            _controller.FinishMailboxAuthenticationNeeded(controller.SignIns[0].Item1.RequestId, true);
            Assert.True(WaitUntil(() => helper.AuthenticationCanceled && mailbox.LastValidState == LantavoMailboxConnectionStatus.NotConnected));

            // Completed: the code reaches the server, and the waiting request is answered.
            _controller.SetCurrentDirectoryToRoot(key, mailbox);
            Assert.True(WaitUntil(() => controller.SignIns.Count == 2));
            var requestId = controller.SignIns[1].Item1.RequestId;
            // The code goes to the server under the same request id, and the server output shows
            // it as given.
            _controller.DispatchAuthorizationCode(requestId, "code-42");
            Assert.Contains("authorization code for request " + requestId + ": code-42", _server.Output.ToString());
            // The listing goes through and shows file.pdf only after completion is reported.
            _controller.DispatchAuthorizationCompleted(requestId);
            Assert.True(WaitUntil(() => helper.Children.Count == 1 && helper.Children[0].DisplayName == "file.pdf"));
        }

        [Fact]
        public void SignedInUserReachesWebsiteMailboxesAndRequests()
        {
            var website = new LantavoMailboxInfo(2, "Mail", false, LantavoMailboxGroup.Website, null) { IsActive = true, UseUserEmailAsRecipient = true };
            // Both mailboxes send to the user's e-mail, but only the website mailbox is expected
            // to be reset by a new sign-in.
            var folder = new LantavoMailboxInfo(1, "Folder", false, LantavoMailboxGroup.DeviceAccount, null) { IsActive = true, UseUserEmailAsRecipient = true };
            _server.Service.ServiceAddUpdateMailboxes(new[] { website, folder });
            Assert.True(WaitUntil(() => _controller.AvailableMailboxes.Count == 2));
            foreach (var mailbox in _controller.AllMailboxes)
            {
                // Forcing Connected on every mailbox gives a known state, which shows which
                // mailbox a sign-in resets.
                mailbox.LastValidState = LantavoMailboxConnectionStatus.Connected;
            }

            // A new sign-in makes the website mailbox that sends to the user's e-mail be checked again.
            _userAccounting.Authentication = new LantavoAuthenticationContainer { User = new LantavoUser { Id = 7, Email = "user@example.org" } };
            // AllMailboxes holds the folder mailbox (Id 1) first and the website mailbox (Id 2)
            // second, so only the second turns NotChecked.
            Assert.Equal("Connected NotChecked", string.Join(" ", _controller.AllMailboxes.Select(x => x.LastValidState)));

            var key = Guid.NewGuid();
            _controller.TestMailboxConnection(key, website.Id);
            Assert.True(WaitUntil(() => _controller.AllMailboxes[1].LastValidState == LantavoMailboxConnectionStatus.Connected));
            // After Reset no user is signed in, so the second test reaches the server as by
            // nobody.
            _userAccounting.Reset();
            _controller.TestMailboxConnection(key, website.Id);
            Assert.True(WaitUntil(() => _server.Output.ToString().Contains("for mailbox " + website.Id + " by nobody")));
            Assert.Contains("TestMailboxConnection", _server.Output.ToString());
            // Both tests show in the server output; the first one was made with the signed-in
            // user's e-mail.
            Assert.Contains("for mailbox " + website.Id + " by user@example.org", _server.Output.ToString());
        }

        [Fact]
        public void ScanDestinationIsTested()
        {
            var mailbox = CreateMailbox("Scans", "scan.pdf", "scan001.pdf");
            var key = Guid.NewGuid();
            var helper = _controller.GetMailboxHelper(key);
            var results = 0;
            // Counts only changes of NewNamingSchemaCounter, which mark a finished test result.
            helper.PropertyChanged += (sender, e) => results += e.PropertyName == nameof(helper.NewNamingSchemaCounter) ? 1 : 0;
            // An empty FileDestinationFolder means the mailbox root. DoIncrementFileName makes the
            // test search for a free numbered name.
            var setting = new LantavoScanSetting { FileMailboxId = mailbox.Id, FileDestinationFolder = string.Empty, FileName = "scan", DoIncrementFileName = true, FileFormatOutputSetting = new LantavoFileFormatOutputSetting { DefaultExtension = "pdf" } };

            // scan.pdf and scan001.pdf are taken, so counter 1 moves on to scan002.pdf and counter
            // 2.
            _controller.TestScanToFileDestinationPath(key, setting, "scan###", 1);

            Assert.True(WaitUntil(() => results == 1));
            Assert.True(helper.PathExists);
            // The suggested name is a display path: the mailbox name, the display separator, then
            // the file name.
            Assert.Equal("Scans" + LantavoFileInfoBasic.DisplayPathSeparator + "scan002.pdf", helper.SuggestedUniqueName);
            Assert.Equal("scan###", helper.NewNamingSchema);
            Assert.Equal(2, helper.NewNamingSchemaCounter);
            Assert.True(WaitUntil(() => mailbox.LastValidState == LantavoMailboxConnectionStatus.Connected));
        }

        /// <summary>
        /// The mailbox controller as a sign-in view derives it: it keeps each sign-in request instead of
        /// canceling it at once.
        /// </summary>
        private sealed class SignInMailboxController : LantavoMailboxController
        {
            /// <summary>
            /// Wires the base controller to the client's context, changes manager and connection
            /// controller.
            /// </summary>
            public SignInMailboxController(LantavoStubClient client, ILantavoAuthenticationProvider authenticationProvider)
                : base(client.CommunicationContext, client.ChangesManager, client.ConnectionController, authenticationProvider)
            {
            }

            public List<Tuple<LantavoMailboxRequest, Uri>> SignIns { get; } = new List<Tuple<LantavoMailboxRequest, Uri>>();

            /// <summary>
            /// The request stays pending until a test answers it, through
            /// FinishMailboxAuthenticationNeeded or the authorization calls.
            /// </summary>
            protected override void HandleMailboxAuthenticationNeeded(LantavoMailboxRequest request, Uri url)
            {
                SignIns.Add(Tuple.Create(request, url));
            }
        }
    }
}
