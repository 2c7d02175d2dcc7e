/*
 * Drives the host printer job handlers and LantavoJobTransferManager against
 * LantavoServerStubFixture and inspects what its service received. LogOn and LogOnWithTransfer
 * build a client with a LantavoJobItemsController registered on it before logging on; the transfer
 * tests also register a file transfer controller and providers. Each handler is given target, job
 * items, accounting and media controllers plus its file and print values. RunToEnd starts the
 * handler and blocks until JobSubmitFinished or JobNotAuthenticated. The test then checks the
 * submitted job, the controller's remaining job items and the files on disk.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using Xunit;

    /// <summary> Job submission to the host printer, job backup and transfer, against the stand-in server. </summary>
    public class JobTests {
        /// <summary>
        /// The id the service is expected to give for the template named Half size.
        /// </summary>
        private static readonly Guid HalfSizeTemplateId = new Guid("0f6a3c52-7d1e-4b8a-9c21-5e4f3a2b1c0d");

        [Fact]
        public void SingleFileHandler_SubmitsThePreparedFileWithTemplateTargetColourMediaAndPrintMode() {
            using (var server = new LantavoServerStubFixture()) {
                var (client, jobs) = LogOn(server);
                var path = CreateImage(server, "poster.png", ImageFormat.Png, Color.Red);
                // The medium is chosen here by type and subtype parameters instead of MediaId. The
                // test expects them to lead to medium 11 on target 1.
                var handler = new LantavoSingleFileJobHandlerForHostPrinter(new LantavoTargetController(client.CommunicationContext), jobs,
                    new LantavoUserAccountingController(), new LantavoMediaInfoController(client.CommunicationContext)) {
                    FileName = path, JobName = "Poster", MediaTypeParameter = "Paper", MediaSubTypeParameter = "Photo", PrintModeTags = new List<int> { 3, 2 },
                    TemplateName = "Half size", User = new LantavoUser { Id = 7, DisplayName = "Ann" }, DeleteFileAfterUpload = true
                };

                // StartFileUpload returns bool, so the Func<bool> overload of RunToEnd is used.
                Assert.True(RunToEnd(handler.StartFileUpload, h => handler.JobSubmitFinished += h, h => handler.JobNotAuthenticated += h));

                var job = server.Service.SubmittedJobs.Single();
                // With an accounting controller that holds no authentication, the job is expected
                // to go in as SubmitOnly with an empty token.
                Assert.Equal(LantavoSubmissionMode.SubmitOnly, job.SubmissionMode);
                Assert.Equal(Guid.Empty, job.AuthenticationToken);
                Assert.Equal(("Poster", "Ann", 7, HalfSizeTemplateId, LantavoSecurePrintingMode.NormalPrint),
                    (job.JobItem.JobTitle, job.JobItem.JobOwner, job.JobItem.AccountingSetting.UserId, job.JobItem.TemplateId, job.JobItem.SecurePrintingMode));
                var file = job.JobItem.JobFiles.Single();
                Assert.Equal(1, file.UnitaryTarget.Id);
                Assert.Equal(11, file.UnitaryMediaInfoSubset.Identifier.MediaId);
                // Tag 3 is a print mode without tag, so the next tag in priority order decides.
                Assert.Equal(2, file.UnitaryPrintModeSubset.Identifier.TagId);
                Assert.Equal((LantavoColorMode.Color, LantavoColorManagementColorSpace.RGB),
                    (file.UnitaryPrintQualitySetting.ColorMode, file.UnitaryPrintQualitySetting.ColorManagementColorSpace));
                // The Half size template is expected to halve the scaling of the single file.
                Assert.Equal(0.5, file.UnitaryScalingSetting.Factor);
                Assert.Equal(LantavoFileType.Png, file.FileDetail.FileType);
                // After submission, no job item is expected to stay in the controller.
                Assert.Empty(jobs.JobItems);
                // The file is deleted after the event.
                Assert.True(LantavoServerStubFixture.WaitUntil(() => !File.Exists(path)));
            }
        }

        [Theory]
        [InlineData("broken.png", true)]
        [InlineData("notes.txt", false)]
        public void SingleFileHandler_FileWithoutValidPagesOrExcluded_CancelsAndDeletesTheFile(string name, bool pngSignature) {
            using (var server = new LantavoServerStubFixture()) {
                var (client, jobs) = LogOn(server);
                var path = Path.Combine(server.DataFolder, name);
                // The file holds three bytes, preceded by the signature bytes when pngSignature is
                // set. The test expects the first to be reported as Png and the second as Unknown,
                // both with no pages, and either way the job is dropped.
                File.WriteAllBytes(path, (pngSignature ? new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A } : new byte[0]).Concat(new byte[] { 1, 2, 3 }).ToArray());
                var handler = new LantavoSingleFileJobHandlerForHostPrinter(new LantavoTargetController(client.CommunicationContext), jobs,
                    new LantavoUserAccountingController(), new LantavoMediaInfoController(client.CommunicationContext)) {
                    FileName = path, MediaId = 10, PrintModeTags = new List<int> { 1 }, DeleteFileAfterUpload = true
                };

                Assert.False(RunToEnd(handler.StartFileUpload, h => handler.JobSubmitFinished += h, h => handler.JobNotAuthenticated += h));

                Assert.Empty(server.Service.SubmittedJobs);
                Assert.Empty(jobs.JobItems);
                // The file is deleted after the event.
                Assert.True(LantavoServerStubFixture.WaitUntil(() => !File.Exists(path)));
                // The detected type and page count appear in the fixture's output.
                Assert.Contains(pngSignature ? "Png, 0 page(s)" : "Unknown, 0 page(s)", server.Output.ToString());
            }
        }

        [Fact]
        public void SingleFileHandler_WithoutHostPrinter_SubmitsTheFileWithoutTargetAndMedium() {
            using (var server = new LantavoServerStubFixture()) {
                // Colour detection still runs when no host printer target is found, so ColorMode
                // is checked beside the two nulls.
                server.Service.Targets.RemoveAll(x => x.IsHostPrinter);
                var (client, jobs) = LogOn(server);
                var handler = new LantavoSingleFileJobHandlerForHostPrinter(new LantavoTargetController(client.CommunicationContext), jobs,
                    new LantavoUserAccountingController(), new LantavoMediaInfoController(client.CommunicationContext)) {
                    FileName = CreateImage(server, "poster.png", ImageFormat.Png, Color.Red), MediaId = 10, PrintModeTags = new List<int> { 1 }
                };

                Assert.True(RunToEnd(handler.StartFileUpload, h => handler.JobSubmitFinished += h, h => handler.JobNotAuthenticated += h));

                var file = server.Service.SubmittedJobs.Single().JobItem.JobFiles.Single();
                Assert.Equal((null, null, LantavoColorMode.Color), (file.UnitaryTarget, file.UnitaryMediaInfoSubset, file.UnitaryPrintQualitySetting.ColorMode));
            }
        }

        [Theory]
        [InlineData(false, "not logged on")]
        [InlineData(true, "not logged on")]
        [InlineData(false, "no print mode tags")]
        [InlineData(true, "no print mode tags")]
        [InlineData(true, "missing file")]
        public void Handlers_AddingTheFileOrApplyingTheSettingsFails_CancelAndDeleteTheFile(bool multiFile, string failure) {
            using (var server = new LantavoServerStubFixture()) {
                // For not logged on, the client never logs on. For no print mode tags,
                // PrintModeTags is simply left unset. For missing file, the path is never created,
                // and that case runs only for the multi-file handler.
                var (client, jobs) = LogOn(server, failure != "not logged on");

                var path = failure == "missing file" ? Path.Combine(server.DataFolder, "missing.png") : CreateImage(server, "poster.png", ImageFormat.Png, Color.Red);
                var targets = new LantavoTargetController(client.CommunicationContext);
                var media = new LantavoMediaInfoController(client.CommunicationContext);
                if (multiFile) {
                    // This handler takes its files through the FileNames list instead of a single
                    // FileName.
                    var handler = new LantavoMultiFileJobHandlerForHostPrinter(targets, jobs, new LantavoUserAccountingController(), media) { MediaId = 10, DeleteFileAfterUpload = true };
                    handler.FileNames.Add(path);
                    Assert.False(RunToEnd(handler.StartFileUpload, h => handler.JobSubmitFinished += h, h => handler.JobNotAuthenticated += h));
                } else {
                    var handler = new LantavoSingleFileJobHandlerForHostPrinter(targets, jobs, new LantavoUserAccountingController(), media) { FileName = path, MediaId = 10, DeleteFileAfterUpload = true };
                    Assert.False(RunToEnd(handler.StartFileUpload, h => handler.JobSubmitFinished += h, h => handler.JobNotAuthenticated += h));
                }

                Assert.Empty(server.Service.SubmittedJobs);
                Assert.Empty(jobs.JobItems);
                // Even on failure, DeleteFileAfterUpload is expected to remove the file; for the
                // missing file this holds from the start.
                Assert.True(LantavoServerStubFixture.WaitUntil(() => !File.Exists(path)));
            }
        }

        [Fact]
        public void SingleFileHandler_MissingFile_ReturnsFalseWithoutJobItem() {
            // No server is involved: the contexts are new or null. The missing file makes
            // StartFileUpload fail at once without creating a job item, so nothing here needs to
            // wait.
            var jobs = new LantavoJobItemsController(new LantavoStandardCommunicationContext(), true);
            var handler = new LantavoSingleFileJobHandlerForHostPrinter(new LantavoTargetController(null), jobs, new LantavoUserAccountingController(),
                new LantavoMediaInfoController(null)) { FileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png") };

            Assert.False(handler.StartFileUpload());
            Assert.Empty(jobs.JobItems);
        }

        [Theory]
        [InlineData(LantavoJobTypes.SendJob, false)]
        [InlineData(LantavoJobTypes.FastCopyJob, true)]
        public void MultiFileHandler_SubmitsAllFilesImmediatelyAndResetsAuthenticationUnlessFastCopy(LantavoJobTypes jobType, bool authenticationKept) {
            using (var server = new LantavoServerStubFixture()) {
                var (client, jobs) = LogOn(server);
                var token = Guid.NewGuid();
                // The accounting controller starts with a token, which is expected to be passed on
                // with the immediate submission.
                var accounting = new LantavoUserAccountingController { Authentication = new LantavoAuthenticationContainer { AuthenticationToken = token } };
                var handler = new LantavoMultiFileJobHandlerForHostPrinter(new LantavoTargetController(client.CommunicationContext), jobs, accounting,
                    new LantavoMediaInfoController(client.CommunicationContext)) {
                    JobName = "Set", JobType = jobType, MediaId = 10, PrintModeTags = new List<int> { 1 }, TemplateName = "Half size"
                };
                handler.FileNames.Add(CreateImage(server, "grey.jpg", ImageFormat.Jpeg, Color.Gray));
                // The second picture is 8-bit indexed, so CreateImage colours it through its
                // palette instead of drawing on it.
                handler.FileNames.Add(CreateImage(server, "red.png", ImageFormat.Png, Color.Red, PixelFormat.Format8bppIndexed));

                Assert.True(RunToEnd(handler.StartFileUpload, h => handler.JobSubmitFinished += h, h => handler.JobNotAuthenticated += h));

                var job = server.Service.SubmittedJobs.Single();
                Assert.Equal((LantavoSubmissionMode.SubmitImmediate, token, "Set", HalfSizeTemplateId), (job.SubmissionMode, job.AuthenticationToken, job.JobItem.JobTitle, job.JobItem.TemplateId));
                Assert.Equal(new[] { "grey.jpg", "red.png" }, job.JobItem.JobFiles.OrderBy(x => x.FileIndex).Select(x => Path.GetFileName(x.OriginalFileName)));
                // The grey JPEG is expected to be detected as monochrome and the red indexed PNG
                // as colour.
                Assert.Equal(new[] { (LantavoColorMode.Monochrome, LantavoColorManagementColorSpace.Monochrome), (LantavoColorMode.Color, LantavoColorManagementColorSpace.Color) },
                    job.JobItem.JobFiles.OrderBy(x => x.FileIndex).Select(x => (x.UnitaryPrintQualitySetting.ColorMode, x.UnitaryPrintQualitySetting.ColorManagementColorSpace)).ToArray());
                // The template was applied once, so the files' own scaling is kept.
                Assert.All(job.JobItem.JobFiles, file => {
                    Assert.Equal((1L, 10L, 1), (file.UnitaryTarget.Id, file.UnitaryMediaInfoSubset.Identifier.MediaId, file.UnitaryPrintModeSubset.Identifier.TagId));
                    Assert.Equal((LantavoScaleBy.ScaleByPercent, 1.0, LantavoPlacementMode.Fid), (file.UnitaryScalingSetting.ScaleBy, file.UnitaryScalingSetting.Factor, file.UnitaryPlacementSetting.PlacementMode));
                });
                // A send job drops the authentication after submitting; a fast copy job keeps it.
                Assert.Equal(authenticationKept, accounting.Authentication != null);
            }
        }

        [Fact]
        public void JobTransferManager_FetchesGoneFilesFromTheServerAndDownloadsSources() {
            using (var server = new LantavoServerStubFixture()) {
                var (client, jobs, transfer) = LogOnWithTransfer(server);
                var gone = CreateImage(server, "gone.png", ImageFormat.Png, Color.Blue);
                var kept = CreateImage(server, "kept.jpg", ImageFormat.Jpeg, Color.Green);
                var goneContent = File.ReadAllBytes(gone);
                var key = Guid.NewGuid();
                // The job item is built and filled directly through the controller. The test waits
                // until detection has finished for every file before submitting it.
                var jobItem = jobs.ConstructNewJobItem(key, LantavoJobTypes.SendJob);
                jobs.TriggerAddFilesToJobItemAsync(key, LantavoJobTypes.None, jobs.CreateFileInfosFromFilePaths(new[] { gone, kept }), null).WaitSync();
                Assert.True(LantavoServerStubFixture.WaitUntil(() => jobItem.JobFiles.All(x => x.PreparationStatus == LantavoPreparationStatuses.FinishedDetection)));
                Assert.True(jobs.SubmitJobItem(key, LantavoSubmissionMode.Queued, Guid.Empty));
                // Deleting one source after submission means the transfer manager must get that
                // file back from the server.
                File.Delete(gone);
                var pending = new List<bool>();
                // pending records DownloadPending at each property change, so the expected
                // sequence is one switch on and one switch off.
                transfer.PropertyChanged += (sender, e) => pending.Add(transfer.DownloadPending);

                transfer.AddJobForTransfer(key, jobItem);

                Assert.True(LantavoServerStubFixture.WaitUntil(() => pending.Count == 2));
                Assert.Equal(new[] { true, false }, pending);
                var files = transfer.GetFilesForUpload(key).ToList();
                // The fetched file is stored in the temp folder under its hash code with its
                // extension, while the file still on disk keeps its original path.
                Assert.Equal(Path.Combine(LantavoNewTools.GetTempPath(), jobItem.JobFiles[0].HashCode + ".png"), files[0]);
                Assert.Equal(goneContent, File.ReadAllBytes(files[0]));
                Assert.Equal(kept, files[1]);
                Assert.True(transfer.TryGetJobForBackup(key, out var backup) && backup == jobItem);
                Assert.Equal(key, transfer.GetAllBackupJobs().Single().Key);

                var source = jobItem.JobFiles[1].FileDetail;
                var downloading = new List<bool>();
                source.PropertyChanged += (sender, e) => { if (e.PropertyName == "DownloadingSourceFile") downloading.Add(source.DownloadingSourceFile); };
                ((ILantavoPreviewSourceProvider)transfer).DownloadSourceForJobFile(jobItem.JobFiles[1]);
                Assert.True(LantavoServerStubFixture.WaitUntil(() => downloading.Count == 2));
                Assert.Equal(new[] { true, false }, downloading);
                Assert.Equal(File.ReadAllBytes(kept), File.ReadAllBytes(source.DownloadFilePath));

                // Removing the job from backup also deletes the fetched temp file; the test
                // deletes the source download itself.
                Assert.True(transfer.TryRemoveJobFromBackup(key));
                Assert.False(File.Exists(files[0]));
                Assert.Empty(transfer.GetAllBackupJobs());
                File.Delete(source.DownloadFilePath);
            }
        }

        [Fact]
        public void JobTransferManager_FileTheServerDoesNotHave_EndsPendingAndFallsBackToTheOriginalPath() {
            using (var server = new LantavoServerStubFixture()) {
                var (client, jobs, transfer) = LogOnWithTransfer(server);
                var key = Guid.NewGuid();
                // The job is made by hand with a hash code the service doesn't know, so the
                // transfer ends as canceled instead of supplying a file.
                var jobItem = new LantavoJobItem(key, LantavoJobTypes.SendJob);
                var jobFile = new LantavoJobFile(jobItem, Path.Combine(server.DataFolder, "never-there.png"));
                jobFile.FileDetail.HashCode = "0000";
                jobItem.JobFiles.Add(jobFile);

                transfer.AddJobForTransfer(key, jobItem);

                // The wait ends only when the pending flag is off and the service has logged the
                // cancel.
                Assert.True(LantavoServerStubFixture.WaitUntil(() => !transfer.DownloadPending && server.Output.ToString().Contains("reported as canceled")));
                // Without a fetched copy, the upload list falls back to the original path.
                Assert.Equal(new[] { jobFile.OriginalFileName }, transfer.GetFilesForUpload(key));
                transfer.ClearBackupStorage();
                Assert.Empty(transfer.GetAllBackupJobs());
            }
        }

        private static (LantavoStubClient Client, LantavoJobItemsController Jobs) LogOn(LantavoServerStubFixture server, bool logOn = true) {
            var client = server.CreateClient();
            var jobs = new LantavoJobItemsController(client.CommunicationContext, true);
            // The handlers are set before LogOn, so the client has them in place when the logon
            // happens.
            client.SetHandlers(jobItemsController: jobs);
            if (logOn) {
                client.LogOn();
            }

            return (client, jobs);
        }

        private static (LantavoStubClient Client, LantavoJobItemsController Jobs, LantavoJobTransferManager Transfer) LogOnWithTransfer(LantavoServerStubFixture server) {
            var client = server.CreateClient();
            var jobs = new LantavoJobItemsController(client.CommunicationContext, true);
            var providers = new LantavoProviders();
            var transfer = new LantavoJobTransferManager(new LantavoFileSystemFactory(), providers);
            var fileTransfer = new LantavoFileTransferController(client.CommunicationContext, null, null, transfer);
            client.SetHandlers(jobItemsController: jobs, fileTransferController: fileTransfer, providers: providers);
            client.LogOn();
            // The transfer manager is expected to have registered itself as the preview source
            // provider by the time logon is done.
            Assert.Same(transfer, providers.PreviewSourceProvider);
            return (client, jobs, transfer);
        }

        /// <summary> Starts a handler and waits for its end: true for JobSubmitFinished, false for JobNotAuthenticated or a false start. </summary>
        private static bool RunToEnd(Func<bool> start, Action<EventHandler<EventArgs>> onSubmitted, Action<EventHandler<EventArgs>> onCanceled) {
            bool? submitted = null;
            using (var done = new ManualResetEventSlim()) {
                // Both handlers are attached before start, so an event raised during start is
                // still seen.
                onSubmitted((sender, e) => { submitted = true; done.Set(); });
                onCanceled((sender, e) => { submitted = false; done.Set(); });
                if (!start()) {
                    // A false start means the job never began, so there is nothing to wait for.
                    return false;
                }

                // The 15 second limit turns a hang into a test failure. submitted is always set
                // before done, so it has a value here.
                Assert.True(done.Wait(TimeSpan.FromSeconds(15)), "The job neither finished nor was canceled.");
                return submitted.Value;
            }
        }

        private static bool RunToEnd(Action start, Action<EventHandler<EventArgs>> onSubmitted, Action<EventHandler<EventArgs>> onCanceled) {
            // A void start is treated as having begun.
            return RunToEnd(() => { start(); return true; }, onSubmitted, onCanceled);
        }

        /// <summary> Writes an 80 x 40 image of one colour; an indexed one gets the colour as its palette's first entry. </summary>
        private static string CreateImage(LantavoServerStubFixture server, string name, ImageFormat format, Color color, PixelFormat pixelFormat = PixelFormat.Format24bppRgb) {
            var path = Path.Combine(server.DataFolder, name);
            using (var bitmap = new Bitmap(80, 40, pixelFormat)) {
                if (pixelFormat == PixelFormat.Format8bppIndexed) {
                    // Graphics.FromImage doesn't accept indexed formats, which is why they take
                    // this path instead. Palette returns a copy, so the changed copy must be
                    // assigned back.
                    var palette = bitmap.Palette;
                    palette.Entries[0] = color;
                    bitmap.Palette = palette;
                } else {
                    using (var graphics = Graphics.FromImage(bitmap)) {
                        graphics.Clear(color);
                    }
                }

                bitmap.Save(path, format);
            }

            return path;
        }
    }
}
