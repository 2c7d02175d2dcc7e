/*
 * Drives the software update path from start to finish. Each test builds a zip package on disk,
 * offers or triggers it through commands on the stub server, then checks the statuses the server
 * collected and the trace lines the controller wrote. Setup owns the server, a stub client whose
 * update handler is a LantavoSoftwareUpdateController, and the package folder. TraceCapture
 * records every Trace write while it is registered. The client answers on other threads, so tests
 * poll with LantavoServerStubFixture.WaitUntil before they assert.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml.Serialization;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common;
    using De.Lantavo.Installer;
    using Xunit;

    /// <summary>
    /// Verifying an update package, triggering the update and the shutdown through the stand-in server, the service
    /// callback and <see cref="LantavoSoftwareUpdateController"/>. The service stop, the process start without UAC prompt
    /// and the MSI's Process.Start fail here where the controller catches and traces them; the reboot throws inside the
    /// controller's task, where nothing catches it. The traces show how far it got.
    /// </summary>
    public class SoftwareUpdateTests {
        // The product name that LantavoSoftwareUpdateController.VerifyUpdate accepts.
        private const string ProductName = "KipSystemKSetup";
        /// <summary>
        /// Entry name of the MSI inside the zip and the file name written into PackageInfo.xml; the
        /// extracted file and the traces are checked against it.
        /// </summary>
        private const string MsiName = "Update.msi";

        [Fact]
        public void VerifyUpdate_ValidPackage_IsExtractedRememberedAndReported() {
            using (var setup = new Setup())
            using (var trace = new TraceCapture()) {
                var package = setup.BuildPackage();

                // Item1 is the update id paired with the status in the server's list, and Item2 is
                // the status the client sent back.
                var status = setup.Verify(package);

                Assert.True(status.Item2.Verified);
                Assert.Equal(setup.NewerVersion.ToString(), status.Item2.VersionNumber);
                // The descriptions and keys come from the Comment and LocalizationKey of the two
                // maintenance entries BuildPackage adds, folder first, then file; the execute
                // entries set neither, and no third item appears here.
                Assert.Equal(new[] { "Removes the old cache", "Removes the old log" }, status.Item2.ExtendedVersionDescriptions);
                Assert.Equal(new[] { "UpdateRemovesCache", "UpdateRemovesLog" }, status.Item2.ExtendedVersionDescriptionLocalizationKeys);
                Assert.Contains("update " + status.Item1 + ": verified True, version " + setup.NewerVersion, setup.Server.Output.ToString());
                // Verification extracts the zip into the folder that holds it, so the MSI, the
                // info file and the script end up beside Package.zip.
                foreach (var name in new[] { MsiName, "PackageInfo.xml", "prepare.cmd" }) {
                    Assert.True(File.Exists(Path.Combine(setup.PackageFolder, name)), name);
                }

                // Matched word for word against the controller's message, so changing that text
                // breaks this test.
                Assert.True(trace.Contains("An update to from path " + Path.Combine(setup.PackageFolder, MsiName) + " was added to the pending update dictionary."));
            }
        }

        /// <summary>
        /// Each row breaks one part of the package: the MSI hash, a version that is not newer, no
        /// PackageInfo.xml, another product name, or no MSI entry. The reason is a fragment of the
        /// trace written for that case.
        /// </summary>
        [Theory]
        [InlineData("hash", "does not match the expected hash")]
        [InlineData("not newer", "cannot be used to update from")]
        [InlineData("no info", "Could not read information file PackageInfo.xml")]
        [InlineData("product", "Could not read controller node")]
        [InlineData("no msi", "Could not read the package Update.msi")]
        public void VerifyUpdate_FaultyPackage_IsNotVerifiedAndTracesTheReason(string fault, string reason) {
            using (var setup = new Setup())
            using (var trace = new TraceCapture()) {
                var package = setup.BuildPackage(p => {
                    if (fault == "hash") {
                        p.File.MsiHash = Convert.ToBase64String(new byte[32]);
                    } else if (fault == "not newer") {
                        // An equal version is used, which shows that the same version is rejected
                        // as well as an older one.
                        p.File.Version = setup.Client.ConnectionController.ProgramVersion.Version.ToString();
                    } else if (fault == "product") {
                        p.ProductName = "OtherSetup";
                    }
                }, withInfo: fault != "no info", withMsi: fault != "no msi");

                var status = setup.Verify(package).Item2;

                Assert.False(status.Verified);
                Assert.True(trace.Contains(reason), reason);
                // With no prepare.cmd beside the zip, a rejected package leaves no extracted files
                // in the folder.
                Assert.False(File.Exists(Path.Combine(setup.PackageFolder, "prepare.cmd")));
            }
        }

        [Fact]
        public void VerifyUpdate_UnreadablePath_IsNotVerifiedAndTracesTheException() {
            using (var setup = new Setup())
            using (var trace = new TraceCapture()) {
                // The zip at this path is never created, so opening it fails.
                var path = Path.Combine(setup.PackageFolder, "missing.zip");

                var status = setup.Verify(path).Item2;

                Assert.False(status.Verified);
                // After an exception the status carries an empty version and an empty description
                // list, not null.
                Assert.Equal(string.Empty, status.VersionNumber);
                Assert.Empty(status.ExtendedVersionDescriptions);
                Assert.True(trace.Contains("FileNotFoundException"));
            }
        }

        [Fact]
        public void VerifyUpdate_SameIdTwice_ReportsTheExceptionMessage() {
            using (var setup = new Setup()) {
                var package = setup.BuildPackage();
                // Both calls use the same id, so the second verification collides with the first
                // one's entry in the pending update dictionary.
                var updateId = Guid.NewGuid();

                // Calling the service callback directly skips the server command, so the test
                // chooses the id itself.
                setup.Client.ServiceCallback.ServiceCallbackVerifyUpdate(updateId, package);
                Assert.True(LantavoServerStubFixture.WaitUntil(() => setup.Server.Service.UpdateStatuses.Count == 1));
                setup.Client.ServiceCallback.ServiceCallbackVerifyUpdate(updateId, package);
                // Waiting for the first status before the second call keeps the statuses in call
                // order.
                Assert.True(LantavoServerStubFixture.WaitUntil(() => setup.Server.Service.UpdateStatuses.Count == 2));

                var statuses = setup.Server.Service.UpdateStatuses.Select(x => x.Item2).ToList();
                Assert.True(statuses[0].Verified);
                Assert.False(statuses[1].Verified);
                Assert.Equal("0.0.0.0", statuses[1].VersionNumber);
                Assert.Equal(package, statuses[1].ExtendedVersionDescriptions[1]);
                Assert.Contains("same key", statuses[1].ExtendedVersionDescriptions[0]);
            }
        }

        [Fact]
        public void TriggerUpdate_VerifiedId_RunsTheMaintenanceAndTriesInstallAndReboot() {
            using (var setup = new Setup())
            using (var trace = new TraceCapture()) {
                // Targets for maintenance: a cache folder and a log file that the package lists,
                // plus a folder named only in _del.txt of the local file storage directory.
                var cache = CreateFolderWithFile(setup.Server.DataFolder, "cache");
                var log = Path.Combine(setup.Server.DataFolder, "old.log");
                File.WriteAllText(log, "log");
                var listed = CreateFolderWithFile(setup.Server.DataFolder, "listed");
                var storage = CreateFolderWithFile(setup.Server.DataFolder, "storage");
                // _del.txt names one path per line, and the folder it lists is expected to be
                // deleted.
                File.WriteAllText(Path.Combine(storage, "_del.txt"), listed + Environment.NewLine);
                setup.Controller.LocalFileStorageDirectory = storage;
                var restartRequired = new List<bool>();
                // Records each announced value of RestartRequired; the lock is needed because the
                // update runs on the controller's task, not on the test thread.
                setup.Controller.PropertyChanged += (sender, e) => {
                    if (e.PropertyName == LantavoSoftwareUpdateController.RestartRequiredPropertyName) {
                        lock (restartRequired) {
                            restartRequired.Add(setup.Controller.RestartRequired);
                        }
                    }
                };
                // The package's default entries point at paths that don't exist, so these added
                // entries aim at the real cache and log.
                var updateId = setup.Verify(setup.BuildPackage(p => {
                    p.Maintenance.FolderToDelete.Add(new LantavoPathEntry { Path = cache });
                    p.Maintenance.FileToDelete.Add(new LantavoPathEntry { Path = log });
                })).Item1;

                // The command only starts the update, and the result is judged by the traces that
                // follow.
                Assert.EndsWith(": done", setup.Server.Service.ExecuteCommand("update-trigger " + updateId));

                // Waits for the trace written when the reboot is attempted, then checks the files
                // and the earlier traces.
                Assert.True(LantavoServerStubFixture.WaitUntil(() => trace.Contains("System shutdown initiated to recover from incomplete update.")));
                Assert.False(Directory.Exists(cache));
                Assert.False(File.Exists(log));
                Assert.False(Directory.Exists(listed));
                Assert.True(trace.Contains("executing " + Path.Combine(setup.PackageFolder, "prepare.cmd") + " /quiet."));
                // missing.cmd is listed but not in the zip; it is traced and skipped, and the
                // install still starts.
                Assert.True(trace.Contains("Cannot execute missing.cmd"));
                Assert.True(trace.Contains("Start installing update from " + Path.Combine(setup.PackageFolder, MsiName)));
                // RestartRequired is first set to true during the update and then back to false.
                Assert.Equal(new[] { true, false }, restartRequired);
            }
        }

        [Fact]
        public void TriggerUpdate_UnknownId_StopsBeforeMaintenanceAndReboot() {
            using (var setup = new Setup())
            using (var trace = new TraceCapture()) {
                // An id that was never verified has no pending entry, so the lookup throws
                // KeyNotFoundException before any maintenance step or shutdown.
                setup.Controller.ServiceCallbackTriggerUpdate(Guid.NewGuid());

                Assert.True(LantavoServerStubFixture.WaitUntil(() => trace.Contains("KeyNotFoundException")));
                Assert.False(trace.Contains("folders to delete"));
                Assert.False(trace.Contains("System shutdown initiated"));
            }
        }

        /// <summary>
        /// With false, the client logs on with no pending restart and the server sends shutdown.
        /// With true, the controller finds RestartRequired at log-on and reboots by itself.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TriggerShutdown_ByServerOrPendingRestartAtLogOn_TriesTheReboot(bool pendingRestart) {
            // No log-on yet, so RestartRequired can be set before log-on checks it.
            using (var setup = new Setup(logOn: false))
            using (var trace = new TraceCapture()) {
                setup.Controller.RestartRequired = pendingRestart;
                setup.Client.LogOn();

                if (!pendingRestart) {
                    Assert.True(trace.Contains("No pending restart detected."));
                    Assert.EndsWith(": done", setup.Server.Service.ExecuteCommand("shutdown"));
                }

                Assert.True(LantavoServerStubFixture.WaitUntil(() => trace.Contains("System shutdown initiated.")));
                Assert.Equal(pendingRestart, trace.Contains("The monitor detected a pending restart."));
                // In both cases the reboot attempt leaves RestartRequired false.
                Assert.False(setup.Controller.RestartRequired);
            }
        }

        /// <summary>
        /// Creates parent/name containing content.txt, so deleting it means removing a folder that
        /// isn't empty.
        /// </summary>
        private static string CreateFolderWithFile(string parent, string name) {
            var folder = Path.Combine(parent, name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "content.txt"), name);
            return folder;
        }

        /// <summary> The stand-in server, a logged-on client with the update controller as its handler, and a package folder. </summary>
        private sealed class Setup : IDisposable {
            /// <summary>
            /// The controller becomes the client's software update handler before log-on, so the
            /// server's callbacks reach it.
            /// </summary>
            public Setup(bool logOn = true) {
                this.Server = new LantavoServerStubFixture();
                this.Client = this.Server.CreateClient();
                this.Controller = new LantavoSoftwareUpdateController(this.Client.CommunicationContext, this.Client.ChangesManager, this.Client.ConnectionController);
                this.Client.SetHandlers(softwareUpdateController: this.Controller);
                this.PackageFolder = Path.Combine(this.Server.DataFolder, "package");
                Directory.CreateDirectory(this.PackageFolder);
                var version = this.Client.ConnectionController.ProgramVersion.Version;
                this.NewerVersion = new Version(version.Major + 1, 0, 0, 0);
                if (logOn) {
                    this.Client.LogOn();
                }
            }

            public LantavoServerStubFixture Server { get; }

            public LantavoStubClient Client { get; }

            public LantavoSoftwareUpdateController Controller { get; }

            public string PackageFolder { get; }

            public Version NewerVersion { get; }

            /// <summary>
            /// Builds the zip file Package.zip: PackageInfo.xml for the MSI (hash and a newer version) with comments and
            /// localization keys, the MSI, a folder entry and prepare.cmd, to run with /quiet; missing.cmd is listed but not in
            /// the zip.
            /// </summary>
            public string BuildPackage(Action<LantavoPackage> change = null, bool withInfo = true, bool withMsi = true) {
                // A new Guid makes each MSI body, and so its hash, unique per call.
                var msi = Encoding.UTF8.GetBytes("MSI " + Guid.NewGuid());
                var package = new LantavoPackage { ProductName = ProductName, FormatVersion = "1" };
                package.File.FileType = LantavoPackageFileTypes.Msi;
                package.File.MsiFileName = MsiName;
                package.File.Version = this.NewerVersion.ToString();
                // The hash is the Base64 text of the SHA-256 of the MSI bytes, computed over
                // exactly the bytes written to the zip.
                using (var sha256 = SHA256.Create()) {
                    package.File.MsiHash = Convert.ToBase64String(sha256.ComputeHash(msi));
                }

                package.Maintenance.FolderToDelete.Add(new LantavoPathEntry { Path = Path.Combine(this.PackageFolder, "none"), Comment = "Removes the old cache", LocalizationKey = "UpdateRemovesCache" });
                package.Maintenance.FileToDelete.Add(new LantavoPathEntry { Path = Path.Combine(this.PackageFolder, "none.log"), Comment = "Removes the old log", LocalizationKey = "UpdateRemovesLog" });
                package.Maintenance.FileToExecute.Add(new LantavoExecutePathEntry { Path = "prepare.cmd", CommandLine = "/quiet", MaxWaitTime = 1000 });
                package.Maintenance.FileToExecute.Add(new LantavoExecutePathEntry { Path = "missing.cmd" });
                // The change runs after all defaults are set and before serialization, so it can
                // overwrite any of them and its edits reach PackageInfo.xml.
                change?.Invoke(package);

                // The path is always Package.zip; ZipArchiveMode.Create throws if the file already
                // exists, so one Setup can build only one package.
                var path = Path.Combine(this.PackageFolder, "Package.zip");
                using (var archive = ZipFile.Open(path, ZipArchiveMode.Create)) {
                    if (withInfo) {
                        using (var stream = archive.CreateEntry("PackageInfo.xml").Open()) {
                            new XmlSerializer(typeof(LantavoPackage)).Serialize(stream, package);
                        }
                    }

                    if (withMsi) {
                        using (var stream = archive.CreateEntry(MsiName).Open()) {
                            stream.Write(msi, 0, msi.Length);
                        }
                    }

                    // A directory entry with no content, which extraction has to accept alongside
                    // the files.
                    archive.CreateEntry("Docs/");
                    using (var writer = new StreamWriter(archive.CreateEntry("prepare.cmd").Open())) {
                        writer.Write("echo prepare");
                    }
                }

                return path;
            }

            /// <summary> Offers the package through the stand-in and waits for the status the client sends back. </summary>
            public Tuple<Guid, LantavoUpdatePackageStatus> Verify(string packagePath) {
                // The count is taken before the command, so the wait is for a new status and not
                // an earlier one.
                var count = this.Server.Service.UpdateStatuses.Count;
                Assert.EndsWith(": done", this.Server.Service.ExecuteCommand("update-verify " + packagePath));
                Assert.True(LantavoServerStubFixture.WaitUntil(() => this.Server.Service.UpdateStatuses.Count > count));
                // Last is the new status only while nothing else adds statuses during the wait.
                return this.Server.Service.UpdateStatuses.Last();
            }

            public void Dispose() {
                // The controller is stopped before the server it talks to is disposed.
                this.Controller.Stop();
                this.Server.Dispose();
            }
        }

        /// <summary> Collects the trace lines written while it is registered. </summary>
        private sealed class TraceCapture : TraceListener {
            /// <summary>
            /// Locked because the controller's threads write traces while the test thread reads
            /// them.
            /// </summary>
            private readonly StringBuilder _text = new StringBuilder();

            public TraceCapture() {
                // Trace.Listeners is process-wide, so this listener also sees traces from any
                // other code running while it is registered.
                Trace.Listeners.Add(this);
            }

            public bool Contains(string text) {
                lock (this._text) {
                    return this._text.ToString().Contains(text);
                }
            }

            public override void Write(string message) {
                lock (this._text) {
                    this._text.Append(message);
                }
            }

            public override void WriteLine(string message) {
                this.Write(message + Environment.NewLine);
            }

            protected override void Dispose(bool disposing) {
                // Unregistering ends the capture, so later tests don't keep writing into it.
                Trace.Listeners.Remove(this);
                base.Dispose(disposing);
            }
        }
    }
}
