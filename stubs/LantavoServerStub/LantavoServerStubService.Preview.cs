namespace De.Lantavo.ServerStub {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Threading.Tasks;
    using De.Lantavo.Common;
    using De.Lantavo.Common.FileSystem;
    using De.Lantavo.Common.Model;
    using De.Lantavo.GraphicsEngine;

    public partial class LantavoServerStubService
    {
        /// <summary>The preview requests rendered but not yet sent; a cancel removes its id.</summary>
        private readonly ConcurrentDictionary<Guid, bool> _previewRequests = new ConcurrentDictionary<Guid, bool>();

        /// <summary>Gets or sets how long a rendered preview waits before it is sent (0 by default).</summary>
        public TimeSpan PreviewDelay { get; set; }

        /// <summary>
        /// Renders the page of a file the stand-in holds, scaled so that its longest edge is 128, 256 or 512 pixels
        /// (Small, Middle, Large) or so that it fits into the pixel size, and sends it as PNG through the file-transfer
        /// callbacks as a Preview download with the request id.
        /// </summary>
        public bool ServiceRequestPreview(string fileHashCode, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, LantavoPixelSize previewSize, Guid requestId)
        {
            var callback = GetCallingClient();
            var sizeName = standardPreviewSize != LantavoStandardPreviewSize.Undefined ? standardPreviewSize.ToString() : previewSize.Width + "x" + previewSize.Height;
            byte[] png;
            try
            {
                png = this.Files.TryGetValue(fileHashCode ?? string.Empty, out var file) ? RenderPreview(file.Content, pageIndex, standardPreviewSize, previewSize) : null;
            }
            catch (Exception ex)
            {
                this.Log("preview of page {0} of {1} failed: {2}", pageIndex, fileHashCode, ex.Message);
                return false;
            }

            if (png == null)
            {
                this.Log("no preview: file {0} unknown", fileHashCode);
                return false;
            }

            this._previewRequests[requestId] = true;
            this.Log("rendered preview {0} of page {1} of {2}", sizeName, pageIndex, fileHashCode);
            Task.Delay(this.PreviewDelay).ContinueWith(task =>
            {
                if (!this._previewRequests.TryRemove(requestId, out _))
                {
                    this.Log("preview {0} canceled, not sent", requestId);
                    return;
                }

                var fileName = string.Format("{0}_{1}_{2}.png", fileHashCode, pageIndex, sizeName);
                this.SendContent(callback, requestId, LantavoInteractionCategory.Preview,
                    new LantavoTransferFileInfo(fileName, png.Length, DateTime.Now, LantavoFileInfo.CreateFingerprint(png)), png, fileName);
            });
            return true;
        }

        public void ServiceCancelPreviewCreation(List<Guid> requestIds)
        {
            foreach (var requestId in requestIds)
            {
                if (this._previewRequests.TryRemove(requestId, out _))
                {
                    this.Log("canceled preview {0}", requestId);
                }
            }
        }

        private static byte[] RenderPreview(byte[] content, int pageIndex, LantavoStandardPreviewSize standardPreviewSize, LantavoPixelSize previewSize)
        {
            using (var stream = new MemoryStream(content))
            using (var image = new Bitmap(stream))
            {
                if (image.GetFrameCount(FrameDimension.Page) > 1)
                {
                    image.SelectActiveFrame(FrameDimension.Page, pageIndex);
                }
                else if (pageIndex != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(pageIndex), "The file has one page.");
                }

                var edge = standardPreviewSize == LantavoStandardPreviewSize.Small ? 128 : standardPreviewSize == LantavoStandardPreviewSize.Middle ? 256 : 512;
                var ratio = standardPreviewSize != LantavoStandardPreviewSize.Undefined ? Math.Max(image.Width, image.Height) / (double)edge
                    : Math.Max(image.Width / (double)previewSize.Width, image.Height / (double)previewSize.Height);
                var size = new LantavoPixelSizeWithScaling(new LantavoPixelSize(image.Width, image.Height), ratio).TargetSize;
                using (var preview = new Bitmap(size.Width, size.Height))
                using (var output = new MemoryStream())
                {
                    using (var graphics = Graphics.FromImage(preview))
                    {
                        graphics.DrawImage(image, 0, 0, preview.Width, preview.Height);
                    }

                    preview.Save(output, ImageFormat.Png);
                    return output.ToArray();
                }
            }
        }
    }
}
