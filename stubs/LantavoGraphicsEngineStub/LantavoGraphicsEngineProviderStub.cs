// Stand-in for the graphics engine's renderer; the real renderer is not rebuilt here. It draws page
// previews and tiles from the job file's source image (PNG or JPEG; a TIFF frame per page) with
// System.Drawing and writes them as PNG.
namespace De.Lantavo.GraphicsEngine.Stub {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using De.Lantavo.Common.Model;

    /// <summary>
    /// Stand-in renderer: previews of files whose source is on this machine.
    /// </summary>
    public class LantavoGraphicsEngineProviderStub : ILantavoGraphicsEngineProvider
    {
        #region Fields

        /// <summary>
        /// The requests being rendered; a cancel removes its id, and the request then writes nothing.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> _runningRequests = new ConcurrentDictionary<Guid, bool>();

        #endregion // Fields

        #region Methods

        /// <summary>
        /// Gets the longest edge in pixels of a preview of a standard size (as the stand-in server makes it).
        /// </summary>
        /// <param name="standardPreviewSize">The size.</param>
        /// <returns>The edge length.</returns>
        private static int GetLongestEdge(LantavoStandardPreviewSize standardPreviewSize)
        {
            switch (standardPreviewSize)
            {
                case LantavoStandardPreviewSize.Small:
                    return 128;
                case LantavoStandardPreviewSize.Middle:
                    return 256;
                case LantavoStandardPreviewSize.Large:
                    return 512;
                default:
                    throw new ArgumentOutOfRangeException(nameof(standardPreviewSize));
            }
        }

        /// <inheritdoc />
        public bool CanDoPreviewInClient(LantavoFileDetail fileDetail)
        {
            return fileDetail != null && fileDetail.FileType != LantavoFileType.Unknown && GetSourcePath(fileDetail) != null;
        }

        /// <inheritdoc />
        public void CreatePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, string previewPath, LantavoStandardPreviewSize standardPreviewSize, Action<bool> finished)
        {
            Render(customId, finished, () =>
            {
                using (Bitmap page = LoadPage(fileDetail, pageIndex))
                {
                    LantavoPixelSize size = new LantavoPixelSizeWithScaling(new LantavoPixelSize(page.Width, page.Height),
                        Math.Max(page.Width, page.Height) / (double)GetLongestEdge(standardPreviewSize)).TargetSize;
                    return new[] { Tuple.Create(Draw(page, new Rectangle(Point.Empty, page.Size), new Size(size.Width, size.Height)), previewPath) };
                }
            });
        }

        /// <inheritdoc />
        public void CreateTilePreview(Guid customId, LantavoFileDetail fileDetail, int pageIndex, IEnumerable<LantavoGffPreviewTile> tiles,
                                      LantavoPixelSizeWithScaling previewSizeWithScaling, LantavoTilePreviewFilterContainer filterContainer, Action<bool> finished)
        {
            if (!CanDoPreviewInClient(fileDetail))
            {
                throw new InvalidOperationException("The source of the file is not on this machine.");
            }

            List<LantavoGffPreviewTile> tileList = tiles.ToList();
            Render(customId, finished, () =>
            {
                using (Bitmap page = LoadPage(fileDetail, pageIndex))
                {
                    // A tile's rectangle is in pixels of the preview (the target size); the source
                    // area is that rectangle scaled up to the page image.
                    double scaleX = page.Width / (double)previewSizeWithScaling.TargetSize.Width;
                    double scaleY = page.Height / (double)previewSizeWithScaling.TargetSize.Height;
                    return tileList.Select(tile =>
                    {
                        Rectangle source = new Rectangle((int)(tile.Rectangle.X * scaleX), (int)(tile.Rectangle.Y * scaleY),
                                                         Math.Max(1, (int)(tile.Rectangle.Width * scaleX)), Math.Max(1, (int)(tile.Rectangle.Height * scaleY)));
                        Size size = new Size(tile.Rectangle.Width * Math.Max(1, tile.Scaling), tile.Rectangle.Height * Math.Max(1, tile.Scaling));
                        return Tuple.Create(Draw(page, source, size), tile.OutputFileName);
                    }).ToList();
                }
            });
        }

        /// <inheritdoc />
        public void CancelPreviewCreation(IEnumerable<Guid> requestIds)
        {
            bool ignored;
            foreach (Guid requestId in requestIds)
            {
                _runningRequests.TryRemove(requestId, out ignored);
            }
        }

        private void Render(Guid requestId, Action<bool> finished, Func<IEnumerable<Tuple<Bitmap, string>>> draw)
        {
            _runningRequests[requestId] = true;
            Task.Run(() =>
            {
                bool success = false;
                try
                {
                    foreach (Tuple<Bitmap, string> image in draw())
                    {
                        using (image.Item1)
                        {
                            if (_runningRequests.ContainsKey(requestId))
                            {
                                image.Item1.Save(image.Item2, ImageFormat.Png);
                            }
                        }
                    }

                    success = _runningRequests.ContainsKey(requestId);
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine("Graphics engine stand-in: {0}", exception.Message);
                }

                bool ignored;
                _runningRequests.TryRemove(requestId, out ignored);
                finished(success);
            });
        }

        private static string GetSourcePath(LantavoFileDetail fileDetail)
        {
            return new[] { fileDetail.DownloadFilePath, fileDetail.OriginalFileName }.FirstOrDefault(x => !string.IsNullOrEmpty(x) && File.Exists(x));
        }

        private static Bitmap LoadPage(LantavoFileDetail fileDetail, int pageIndex)
        {
            using (Image image = Image.FromFile(GetSourcePath(fileDetail)))
            {
                if (image.GetFrameCount(FrameDimension.Page) > 1)
                {
                    image.SelectActiveFrame(FrameDimension.Page, pageIndex);
                }
                else if (pageIndex != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(pageIndex));
                }

                return new Bitmap(image);
            }
        }

        private static Bitmap Draw(Bitmap page, Rectangle source, Size size)
        {
            Bitmap result = new Bitmap(size.Width, size.Height);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.DrawImage(page, new Rectangle(Point.Empty, size), source, GraphicsUnit.Pixel);
            }

            return result;
        }

        #endregion // Methods
    }
}
