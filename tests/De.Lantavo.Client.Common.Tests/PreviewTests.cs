/*
 * Exercises page and tile previews with a PreviewClient. That client joins a logged-on client to
 * the providers, the job transfer manager, the file transfer controller, the preview controller
 * and, optionally, a graphics engine controller. The page is a 400x200 PNG, red on the left and
 * blue on the right. The server holds it under its fingerprint with a file name from another
 * machine, so the client can't read it locally. Tests request previews through the provider's
 * callbacks. They read the server output to count server renders, cancellations and missing files,
 * and check the sizes and pixel colors of the saved PNGs.
 */
namespace De.Lantavo.Client.Common.Tests {
    using System;
    using System.Collections.Concurrent;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using De.Lantavo.Client.Common.Controllers;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;
    using De.Lantavo.GraphicsEngine.Stub;
    using De.Lantavo.ServerStub;
    using Xunit;

    /// <summary> Page previews from the stand-in server or the graphics engine stand-in, and tile previews. </summary>
    public class PreviewTests {
        /// <summary> A logged-on client joined as the module binds it: providers, job transfer manager, file transfer controller and preview controller. </summary>
        private sealed class PreviewClient : IDisposable {
            /// <summary>
            /// With false there is no graphics engine, and every preview comes from the server.
            /// </summary>
            public PreviewClient(bool withGraphicsEngine) {
                this.Server = new LantavoServerStubFixture();
                var client = this.Server.CreateClient();
                this.Providers = new LantavoProviders();
                var jobTransferManager = new LantavoJobTransferManager(new LantavoFileSystemFactory(), this.Providers);
                var fileTransferController = new LantavoFileTransferController(client.CommunicationContext, null, null, jobTransferManager);
                var graphicsEngineController = withGraphicsEngine ? new LantavoGraphicsEngineControllerStub() : null;
                // The preview controller isn't stored; tests reach it only through
                // Providers.PreviewProvider.
                new LantavoPreviewController(client.CommunicationContext, this.Providers, fileTransferController, graphicsEngineController,
                    Path.Combine(this.Server.DataFolder, "client"));
                // The graphics engine starts only after the preview controller has been made with
                // it.
                graphicsEngineController?.StartGraphicsEngineProvider();
                client.SetHandlers(fileTransferController: fileTransferController, providers: this.Providers);
                client.LogOn();

                // The page: 400x200, left half red, right half blue; the stand-in holds it as a file of another machine.
                using (var page = new Bitmap(400, 200))
                using (var graphics = Graphics.FromImage(page))
                using (var stream = new MemoryStream()) {
                    graphics.Clear(Color.Red);
                    // Blue covers x 200 to 399, so everything taken from the right half is blue.
                    graphics.FillRectangle(Brushes.Blue, 200, 0, 200, 200);
                    page.Save(stream, ImageFormat.Png);
                    this.Content = stream.ToArray();
                }

                // The content's fingerprint is the key of the server's file table, and the UNC
                // path names a file on another machine.
                this.RemoteFile = new LantavoFileDetail {
                    HashCode = LantavoFileInfo.CreateFingerprint(this.Content), FileType = LantavoFileType.Png, OriginalFileName = @"\\elsewhere\jobs\page.png"
                };
                this.Server.Service.Files[this.RemoteFile.HashCode] = new LantavoServerStubFile(this.RemoteFile.OriginalFileName, this.Content);
            }

            public LantavoServerStubFixture Server { get; }

            public LantavoProviders Providers { get; }

            /// <summary> The preview folder the preview controller makes below the application data folder. </summary>
            public string PreviewFolder => Path.Combine(this.Server.DataFolder, "client", "Previews");

            public byte[] Content { get; }

            public LantavoFileDetail RemoteFile { get; }

            public ILantavoPreviewProvider Previews => this.Providers.PreviewProvider;

            /// <summary>
            /// Counts the "rendered preview" lines in the server output, which tells server renders
            /// apart from client ones.
            /// </summary>
            public int Rendered => Regex.Matches(this.Server.Output.ToString(), "rendered preview").Count;

            /// <summary> Requests a page preview and waits for its path; null if none came. </summary>
            public string Request(Action<ILantavoPreviewProvider, Action<string>> request) {
                // The callback may arrive on another thread; the blocking collection hands the
                // path over to this waiting thread.
                var paths = new BlockingCollection<string>();
                request(this.Previews, paths.Add);
                // The wait is bounded at 15 seconds, so a callback that never comes yields null
                // instead of hanging the test.
                return paths.TryTake(out var path, TimeSpan.FromSeconds(15)) ? path : null;
            }

            public void Dispose() {
                this.Server.Dispose();
            }
        }

        private static Size SizeOf(string path) {
            // The image is disposed before returning, which releases the lock Image.FromFile keeps
            // on the file.
            using (var image = Image.FromFile(path)) {
                return image.Size;
            }
        }

        [Fact]
        public void RequestPreview_ServerRendersStandardAndPixelSizes_IntoThePreviewFolder_ThenAnswersFromTheFile() {
            using (var client = new PreviewClient(false)) {
                var file = client.RemoteFile;
                var small = client.Request((p, cb) => p.RequestPreview(file, 0, LantavoStandardPreviewSize.Small, cb));
                var pixel = client.Request((p, cb) => p.RequestPreview(file, 0, new LantavoPixelSize(100, 100), cb));

                // The file name is built from hash, page index and size, which lets a later
                // request find the file again.
                Assert.Equal(Path.Combine(client.PreviewFolder, file.HashCode + "_0_Small.png"), small);
                // Small fits the 2:1 page into 128 pixels wide, giving 128x64; the 100x100 pixel
                // request keeps the ratio, giving 100x50.
                Assert.Equal(new Size(128, 64), SizeOf(small));
                Assert.Equal(Path.Combine(client.PreviewFolder, file.HashCode + "_0_100x100.png"), pixel);
                Assert.Equal(new Size(100, 50), SizeOf(pixel));
                Assert.Equal(2, client.Rendered);

                // The repeated Small request is answered from the existing file, and the render
                // count stays at 2.
                Assert.Equal(small, client.Request((p, cb) => p.RequestPreview(file, 0, LantavoStandardPreviewSize.Small, cb)));
                Assert.Equal(2, client.Rendered);

                var placeholder = client.Previews.GetDefaultPreviewPath(LantavoStandardPreviewSize.Middle);
                var error = client.Previews.GetErrorPreviewPath(LantavoStandardPreviewSize.Large);
                Assert.Equal(Path.Combine(client.PreviewFolder, "DefaultPreview_Middle.png"), placeholder);
                // Placeholders are written into the preview folder at the shape of their standard
                // size, 150x212 for Middle; Undefined has none and returns null.
                Assert.Equal(new Size(150, 212), SizeOf(placeholder));
                Assert.Equal(Path.Combine(client.PreviewFolder, "ErrorPreview_Large.png"), error);
                Assert.True(File.Exists(error));
                Assert.Null(client.Previews.GetDefaultPreviewPath(LantavoStandardPreviewSize.Undefined));
            }
        }

        [Fact]
        public void CancelPreviewRequest_StopsTheServerFromSending_AndReleasesThePreview() {
            using (var client = new PreviewClient(false)) {
                var file = client.RemoteFile;
                var called = 0;
                // The 3-second delay holds the finished render on the server long enough for the
                // cancel to arrive before sending.
                client.Server.Service.PreviewDelay = TimeSpan.FromSeconds(3);
                client.Previews.RequestPreview(file, 0, LantavoStandardPreviewSize.Middle, path => Interlocked.Increment(ref called));
                Assert.True(LantavoServerStubFixture.WaitUntil(() => client.Rendered == 1));

                // The cancel names the file's hash code, not a single request.
                client.Previews.CancelPreviewRequest(new[] { file.HashCode });

                Assert.True(LantavoServerStubFixture.WaitUntil(() => client.Server.Output.ToString().Contains("canceled, not sent")));
                Assert.Contains("canceled preview", client.Server.Output.ToString());
                Assert.Equal(0, called);
                client.Server.Service.PreviewDelay = TimeSpan.Zero;
                // After the cancel, the same preview can be requested again and arrives.
                Assert.NotNull(client.Request((p, cb) => p.RequestPreview(file, 0, LantavoStandardPreviewSize.Middle, cb)));
            }
        }

        [Fact]
        public void RequestPreview_OfAFileTheServerLacks_CallsNothingBack() {
            using (var client = new PreviewClient(false)) {
                var file = new LantavoFileDetail { HashCode = "unknown", FileType = LantavoFileType.Png };
                var called = 0;
                client.Previews.RequestPreview(file, 0, LantavoStandardPreviewSize.Small, path => Interlocked.Increment(ref called));

                Assert.True(LantavoServerStubFixture.WaitUntil(() => client.Server.Output.ToString().Contains("no preview: file unknown")));
                // The short sleep gives a late callback time to show up before the test asserts
                // that none came.
                Thread.Sleep(300);
                Assert.Equal(0, called);
                Assert.Equal(0, client.Rendered);
            }
        }

        [Fact]
        public void RequestPreview_WithGraphicsEngine_RendersLocalSourcesInTheClient_OthersOnTheServer() {
            using (var client = new PreviewClient(true)) {
                var localPath = Path.Combine(client.Server.DataFolder, "local.png");
                File.WriteAllBytes(localPath, client.Content);
                var local = new LantavoFileDetail { HashCode = "local", FileType = LantavoFileType.Png, OriginalFileName = localPath };

                var path = client.Request((p, cb) => p.RequestPreview(local, 0, LantavoStandardPreviewSize.Large, cb));
                // Large is 512 wide, so the 2:1 page becomes 512x256, rendered in the client with
                // no server render.
                Assert.Equal(new Size(512, 256), SizeOf(path));
                Assert.Equal(0, client.Rendered);

                var remote = client.RemoteFile;
                Assert.NotNull(client.Request((p, cb) => p.RequestPreview(remote, 0, LantavoStandardPreviewSize.Large, cb)));
                // The UNC source isn't on this machine, so even with a graphics engine it is
                // rendered by the server.
                Assert.Equal(1, client.Rendered);
            }
        }

        [Fact]
        public void RequestTilePreview_DownloadsTheSource_SendsTheQueuedTilesTogether_AndCallsEachBackOnce() {
            using (var client = new PreviewClient(true)) {
                var jobFile = new LantavoJobFile(null, client.RemoteFile.OriginalFileName) { PreparationStatus = LantavoPreparationStatuses.FinishedDetection };
                // The job file takes the remote page's name, hash and type, so the manager has to
                // download the source before it can cut tiles.
                jobFile.FileDetail.HashCode = client.RemoteFile.HashCode;
                jobFile.FileDetail.FileType = LantavoFileType.Png;
                var manager = new LantavoTilePreviewRequestManager(client.Providers);
                var view = Guid.NewGuid();
                var busy = new ConcurrentQueue<bool>();
                manager.IsBusyChanged += (sender, e) => busy.Enqueue(e.IsBusy);
                var results = new ConcurrentDictionary<string, string>();
                var calls = 0;
                // Left tiles start at x 0 and right tiles at x 50, each 50x50 with factor 2. The
                // callback counts each call and stores the path, or null on failure, under the
                // tile's name.
                Func<string, LantavoGffPreviewTileWithCallback> tile = name => new LantavoGffPreviewTileWithCallback(
                    new LantavoGffPreviewTile(new Rectangle(name == "left.png" ? 0 : 50, 0, 50, 50), 2, name),
                    (path, success) => { Interlocked.Increment(ref calls); results[name] = success ? path : null; });
                // Read with the assertions below: at scaling 4 the 400x200 page spans 100x50, so x
                // 0 to 50 is the red half and x 50 to 100 the blue one, and factor 2 turns a 50x50
                // tile into a 100x100 image.
                var size = new LantavoPixelSizeWithScaling(new LantavoPixelSize(400, 200), 4);

                Assert.True(manager.InitializeManagerFor(view, new LantavoTilePreviewFilterContainer(jobFile)));
                Assert.True(manager.RequestTilePreview(jobFile.FileDetail, 0, view, tile("left.png"), size));
                Assert.True(manager.RequestTilePreview(jobFile.FileDetail, 0, view, tile("right.png"), size));
                // The repeated left tile doesn't add a third callback; calls stays at 2.
                Assert.True(manager.RequestTilePreview(jobFile.FileDetail, 0, view, tile("left.png"), size));

                Assert.True(LantavoServerStubFixture.WaitUntil(() => results.Count == 2 && manager.IsBusy(view) == false));
                Thread.Sleep(300);
                Assert.Equal(2, calls);
                // Apart from placeholders, exactly the two tile images land in the preview folder.
                Assert.Equal(2, Directory.GetFiles(client.PreviewFolder).Count(x => !Path.GetFileName(x).StartsWith("DefaultPreview")));
                Assert.True(File.Exists(jobFile.FileDetail.DownloadFilePath));
                File.Delete(jobFile.FileDetail.DownloadFilePath);
                // Busy turns false on initialize, true while tiles are worked on, and false again
                // when they are done.
                Assert.Equal(new[] { false, true, false }, busy.ToArray());
                // The client engine cuts the tiles from the downloaded source; the server renders
                // nothing.
                Assert.Equal(0, client.Rendered);
                foreach (var result in results) {
                    Assert.Equal(client.PreviewFolder, Path.GetDirectoryName(result.Value));
                    using (var image = new Bitmap(result.Value)) {
                        Assert.Equal(new Size(100, 100), image.Size);
                        // Pixel 50,50 is the center of the 100x100 tile, well inside one color
                        // half.
                        Assert.Equal(result.Key == "left.png" ? Color.Red.ToArgb() : Color.Blue.ToArgb(), image.GetPixel(50, 50).ToArgb());
                    }
                }
            }
        }

        [Fact]
        public void TilePreviewRequestManager_RefusesUnknownTypesAndIds_AndInvalidatePreviewsForDropsTheView() {
            using (var client = new PreviewClient(true)) {
                var manager = new LantavoTilePreviewRequestManager(client.Providers);
                var localPath = Path.Combine(client.Server.DataFolder, "local.png");
                File.WriteAllBytes(localPath, client.Content);
                var jobFile = new LantavoJobFile(null, localPath);
                jobFile.FileDetail.FileType = LantavoFileType.Png;
                var unknown = new LantavoJobFile(null, localPath);
                var view = Guid.NewGuid();
                var tile = new LantavoGffPreviewTileWithCallback(new LantavoGffPreviewTile(new Rectangle(0, 0, 10, 10), 1, "a.png"), (path, success) => { });
                var size = new LantavoPixelSizeWithScaling(new LantavoPixelSize(400, 200), 4);

                // A job file without a FileType is refused.
                Assert.False(manager.InitializeManagerFor(Guid.NewGuid(), new LantavoTilePreviewFilterContainer(unknown)));
                // Requests for a view that was never initialized are refused, and IsBusy answers
                // null for that view.
                Assert.False(manager.RequestTilePreview(jobFile.FileDetail, 0, view, tile, size));
                Assert.Null(manager.IsBusy(view));
                Assert.True(manager.InitializeManagerFor(view, new LantavoTilePreviewFilterContainer(jobFile)));
                // A local source needs no download.
                Assert.False(jobFile.FileDetail.DownloadingSourceFile);
                Assert.False(manager.IsBusy(view) ?? true);
                // Initializing the same view twice throws.
                Assert.Throws<InvalidOperationException>(() => manager.InitializeManagerFor(view, new LantavoTilePreviewFilterContainer(jobFile)));

                manager.InvalidatePreviewsFor(view);

                Assert.Null(manager.IsBusy(view));
                // After InvalidatePreviewsFor the view is unknown again, so IsBusy is null and
                // requests are refused.
                Assert.False(manager.RequestTilePreview(jobFile.FileDetail, 0, view, tile, size));
            }
        }
    }
}
